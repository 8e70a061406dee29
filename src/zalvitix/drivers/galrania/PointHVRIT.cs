using ProtoBuf;

// Messages of the zalvitix LiDAR driver as they appear in Apollo cyber records. Their .proto
// definitions are not public: the members are the ones the record reader uses, numbered 1, 2, 3 ...
// in the order listed here.
namespace zalvitix.drivers.galrania
{
    /// <summary>
    /// A spherical point: angles in steps of 2*pi/16384 rad, radius in 1/100 of the output unit,
    /// intensity, flags (bits 0-1 channel, bit 2 ROI, bits 3-5 facet), scan line and index,
    /// elongation.
    /// </summary>
    [ProtoContract(Name = "PointHVRIT")]
    public class PointHVRIT
    {
        [ProtoMember(1, Name = "h_angle")]
        public int HAngle { get; set; }

        [ProtoMember(2, Name = "v_angle")]
        public int VAngle { get; set; }

        [ProtoMember(3, Name = "radius")]
        public uint Radius { get; set; }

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
