using System.Collections.Generic;
using ProtoBuf;

// Messages of the zalvitix LiDAR driver as they appear in Apollo cyber records. Their .proto
// definitions are not public: the members are the ones the record reader uses, numbered 1, 2, 3 ...
// in the order listed here.
namespace zalvitix.drivers.galrania
{
    /// <summary>The detected boxes of one frame: frame index, timestamp (ns) and boxes.</summary>
    [ProtoContract(Name = "Boxes")]
    public class Boxes
    {
        [ProtoMember(1, Name = "idx")]
        public ulong Idx { get; set; }

        [ProtoMember(2, Name = "timestamp")]
        public ulong Timestamp { get; set; }

        [ProtoMember(3, Name = "boxs")]
        public List<Box> Boxs { get; set; } = new List<Box>();
    }
}
