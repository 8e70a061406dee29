using System.Collections.Generic;
using ProtoBuf;

// Messages of the zalvitix LiDAR driver as they appear in Apollo cyber records. Their .proto
// definitions are not public: the members are the ones the record reader uses, numbered 1, 2, 3 ...
// in the order listed here.
namespace zalvitix.drivers.galrania
{
    /// <summary>A cartesian cloud in the older point type: frame index, frame end time (ns) and points.</summary>
    [ProtoContract(Name = "PointCloud")]
    public class PointCloud
    {
        [ProtoMember(1, Name = "idx")]
        public ulong Idx { get; set; }

        [ProtoMember(2, Name = "frame_ns_end")]
        public ulong FrameNsEnd { get; set; }

        [ProtoMember(3, Name = "points")]
        public List<PointXYZIT> Points { get; set; } = new List<PointXYZIT>();
    }
}
