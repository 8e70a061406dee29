namespace Draverix
{
    /// <summary>
    /// Header of a decoded frame (what the reader knows of the frame as a whole).
    /// </summary>
    public struct beltarix_cframe_header
    {
        public ushort version;
        public ushort flags;
        public uint checksum;
        /// <summary>Frame index from packet offset 26.</summary>
        public ulong idx;
        public uint sub_idx;
        public uint sub_seq;
        /// <summary>Start and end of the frame in microseconds (packet offset 16).</summary>
        public double ts_us_start;
        public double ts_us_end;
        public byte type;
        public byte topic;
        /// <summary>Number of points stored for the frame.</summary>
        public uint item_number;
        /// <summary>Confidence level from status bits 5-6 (0xff = unset).</summary>
        public byte conf_level;
        public ushort source_id;
    }

    /// <summary>
    /// A decoded point-cloud frame: item_number points of pcd_cpoints belong to it (the array
    /// may be a longer shared buffer). ts_us_start is in seconds.
    /// </summary>
    public struct beltarix_cframe_pcd
    {
        public uint item_number;
        public uint frame_id;
        public double ts_us_start;
        /// <summary>Sum of the packet lengths that made the frame, in bytes.</summary>
        public uint size;
        public beltarix_point_pcd[] pcd_cpoints;
    }

    /// <summary>
    /// A spherical frame of a beltarix_pc / pcap file (the header's item_number points of
    /// cpoints belong to it).
    /// </summary>
    public struct beltarix_cframe
    {
        public beltarix_cframe_header innocframeheaer;
        public beltarix_cpoint[] cpoints;
    }

    /// <summary>
    /// A spherical frame of the raw "bin" stream (GetCframeFromLocalDataFile_bin).
    /// </summary>
    public struct Cframe
    {
        public beltarix_cframe_header innocframeheaer;
        public beltarix_cpoint[] cpoints;
    }

    /// <summary>
    /// A cartesian frame of a beltarix_pc_xyz file.
    /// </summary>
    public struct CframeXyz
    {
        public beltarix_cframe_header innocframeheaer;
        public beltarix_point[] points;
    }
}
