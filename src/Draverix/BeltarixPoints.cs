namespace Draverix
{
    /// <summary>
    /// One decoded point as the player and the live path hand it to the renderer (also the row
    /// of a PCD/CSV file). Coordinates and radius in metres; ts_us_start in seconds.
    /// </summary>
    public struct beltarix_point_pcd
    {
        public float x;
        public float y;
        public float z;
        public float radius;
        public ushort refl;
        public ushort intensity;
        public ushort scan_id;
        public ushort scan_idx;
        public ushort ring_id;
        public byte channel;
        public byte roi;
        public byte facet;
        public byte is_2nd_return;
        public byte multi_return;
        public byte confid_level;
        public byte flag;
        public byte elongation;
        public byte type;
        public double ts_us_start;
        public uint frame_id;
    }

    /// <summary>
    /// One spherical point of a raw beltarix_pc / pcap frame: radius in 1/100 of the output unit,
    /// angles in steps of 2*pi/16384 (after the >>2 of the stored values).
    /// </summary>
    public struct beltarix_cpoint
    {
        public uint radius;
        public short h_angle;
        public short v_angle;
        /// <summary>Time inside the frame in 100 us units.</summary>
        public ushort ts_100us;
        public ushort scan_id;
        public ushort scan_idx;
        public ushort refl;
        public ushort intensity;
        /// <summary>Bits 0-1 channel, bit 3 ROI mark (FLAG_MULTI_ECHO).</summary>
        public byte flags;
        public byte in_roi;
        public byte facet;
        public byte is_2nd_return;
        public byte multi_return;
        public byte confid_level;
        public byte elongation;
        public byte type;
        /// <summary>1 when the packet carries channels 4-7.</summary>
        public byte isLastFourChannel;
        /// <summary>Point time in seconds.</summary>
        public double ts_us_start;
    }

    /// <summary>
    /// One cartesian point of a beltarix_pc_xyz frame (GetcframeXYZ).
    /// </summary>
    public struct beltarix_point
    {
        public float x;
        public float y;
        public float z;
        public float radius;
        /// <summary>Time inside the frame in 100 us units.</summary>
        public uint ts_100us;
        /// <summary>Point time in seconds.</summary>
        public double ts_us_start;
        public ushort scan_id;
        public uint scan_idx;
        /// <summary>Bits 0-2 channel, bit 3 ROI mark.</summary>
        public uint flags;
        public byte channel;
        public byte facet;
        public byte in_roi;
        public byte is_2nd_return;
        public byte multi_return;
        public byte elongation;
        public ushort refl;
        public ushort intensity;
    }

    /// <summary>
    /// One record of a beltarix_pc_xyz packet as read from the file, before it is stored as a
    /// beltarix_point (type 4: 26 bytes, bit-packed; types 6/8/10/12/15: 30 bytes).
    /// </summary>
    public struct BeltarixXyzPoint
    {
        public float x;
        public float y;
        public float z;
        public float radius;
        /// <summary>Time inside the packet in 10 us units.</summary>
        public ushort ts_10us;
        public ushort scan_id;
        public uint scan_idx;
        public byte in_roi;
        public byte facet;
        public uint is_2nd_return;
        public byte multi_return;
        public ushort refl;
        public ushort intensity;
        public byte type;
        public byte elongation;
        public byte channel;
        public ushort ring_id;
    }
}
