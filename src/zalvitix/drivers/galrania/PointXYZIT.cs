using ProtoBuf;

// Messages of the zalvitix LiDAR driver as they appear in Apollo cyber records. Their .proto
// definitions are not public: the members are the ones the record reader uses, numbered 1, 2, 3 ...
// in the order listed here.
namespace zalvitix.drivers.galrania
{
    /// <summary>A cartesian point of PointCloud (flags: bits 0-1 channel, bit 2 ROI, bits 3-5 facet).</summary>
    [ProtoContract(Name = "PointXYZIT")]
    public class PointXYZIT
    {
        [ProtoMember(1, Name = "x")]
        public float X { get; set; }

        [ProtoMember(2, Name = "y")]
        public float Y { get; set; }

        [ProtoMember(3, Name = "z")]
        public float Z { get; set; }

        [ProtoMember(4, Name = "intensity")]
        public uint Intensity { get; set; }

        [ProtoMember(5, Name = "flags")]
        public uint Flags { get; set; }

        [ProtoMember(6, Name = "scan_id")]
        public uint ScanId { get; set; }

        [ProtoMember(7, Name = "scan_idx")]
        public uint ScanIdx { get; set; }

        [ProtoMember(8, Name = "elongation")]
        public uint Elongation { get; set; }
    }
}
