namespace Draverix
{
    /// <summary>
    /// Item types that start a point-cloud datagram in a pcap capture (header byte 38). The
    /// numbers are the frame-start codes the pcap readers test: 1, 5, 7, 9, 11, 13, 16.
    /// </summary>
    public enum ItemType : byte
    {
        /// <summary>Raw spherical items.</summary>
        Cframe_Item = 1,
        Cframe_ColorStream_Item = 5,
        Cframe_GrayStream_Item = 7,
        Cframe_ColorStream_ZW_Item = 9,
        Cframe_GrayStream_DW_Item = 11,
        Cframe_ColorStream_DW_Item = 13,
        Cframe_GrayStream_ZW_Item = 16,
    }

    /// <summary>
    /// Item types of the XYZ packets the SDK conversion writes (header byte 38): the cartesian
    /// 40-byte records 6/8/10/12/15, and 4 for the bit-packed 26-byte records.
    /// </summary>
    public enum PointItemType : byte
    {
        beltarix_pc_item_type_spherical = 4,
        beltarix_pc_item_type_cartesian = 6,
        beltarix_pc_item_type_cartesian_ex = 8,
        beltarix_pc_item_type_cartesian_extend = 10,
        beltarix_pc_item_type_cartesian_extend_xyz = 12,
        beltarix_pc_item_type_cartesian_extend_xyz_color = 15,
    }

    /// <summary>ROI mark of a spherical item (bits 57-58 of the item's bit field).</summary>
    public enum BeltarixGroundMarkType
    {
        roi_ground_and_wall = 3,
    }

    /// <summary>Bits of beltarix_cpoint.flags above the channel bits.</summary>
    public enum BeltarixFlags
    {
        /// <summary>Bit 3: set on points whose ROI mark is roi_ground_and_wall.</summary>
        FLAG_MULTI_ECHO = 1 << 3,
    }

    /// <summary>IPv4 protocol numbers looked for in pcap captures.</summary>
    public enum BeltarixPacketProtocol
    {
        UDP = 17,
    }

    /// <summary>Constants of the Ethernet/IPv4 framing parsed by the pcap probe.</summary>
    public static class Ethernet
    {
        /// <summary>IPv4 protocol number of UDP (IP header byte 9).</summary>
        public const byte UDP = 17;
    }
}
