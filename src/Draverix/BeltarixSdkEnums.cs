namespace Draverix
{
    // C# mirrors of the enums of the native LiDAR SDK (innolidarsdkclient). They cross the
    // P/Invoke boundary as 32-bit ints (UDPClient's DllImports and delegates), so each keeps the
    // default int underlying type. Only the members the code names are declared; other values
    // pass through as plain numbers (a log line then shows the number).

    /// <summary>Transport passed to beltarix_lidar_open_live. Global.Net_SwitchNetType picks this member or casts 3.</summary>
    public enum BeltarixLidarProtocol
    {
        /// <summary>UDPClient's default (Net_SwitchNetType(0)); 3 is the other UDP choice.</summary>
        BELTARIX_LIDAR_PROTOCOL_PCS_UDP = 4,
    }

    /// <summary>Meaning of the per-point reflectance value (header byte 48, bit 1).</summary>
    public enum BeltarixReflectanceMode
    {
        BELTARIX_REFLECTANCE_MODE_NONE = 0,
        /// <summary>Bit 1 of byte 48 set.</summary>
        BELTARIX_REFLECTANCE_MODE_REFLECTIVITY = 1,
        /// <summary>Bit 1 of byte 48 clear (intensity).</summary>
        BELTARIX_REFLECTANCE_MODE_BELTARIX_GRAY = 2,
    }

    /// <summary>Work mode (the numbers LidarController.SendWorkMode sends: 0 none ... 7 quiet).</summary>
    public enum BeltarixLidarMode
    {
    }

    /// <summary>State of a work-mode change.</summary>
    public enum BeltarixLidarStatus
    {
    }

    /// <summary>Item type of a data packet (header byte 38).</summary>
    public enum BeltarixItemType
    {
    }

    /// <summary>Return mode given to beltarix_lidar_get_data_packet_size.</summary>
    public enum BeltarixMultipleReturnMode
    {
    }

    /// <summary>Level of a message callback.</summary>
    public enum BeltarixMessageLevel
    {
    }

    /// <summary>Code of a message callback.</summary>
    public enum BeltarixMessageCode
    {
    }

    /// <summary>Level of a log callback; UDPClient writes it into the SDK log line.</summary>
    public enum BeltarixLogLevel
    {
    }
}
