using System.Runtime.InteropServices;

namespace Draverix
{
    // Little-endian wire layouts of the packet header that the SDK delivers and the recordings
    // store (notes/udpclient.md §6). Fields marked "reserved" are bytes no code reads; their
    // split is a guess.

    /// <summary>Bytes 0-3 of every packet.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BeltarixCommonVersion
    {
        /// <summary>0x176A (bytes 6A 17); 6251 marks another packet kind.</summary>
        public ushort magic_number;
        public byte major_version;
        public byte minor_version;
    }

    /// <summary>Bytes 0-25 of every packet.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BeltarixCommonHeader
    {
        public BeltarixCommonVersion version;   // 0
        public uint checksum;                   // 4
        public ushort reserved;                 // 8
        /// <summary>Packet length including this header.</summary>
        public uint size;                       // 10
        public byte source_id;                  // 14
        /// <summary>0 EMX, 1 W1, 2 W1C, 3 EMX2, 4 EMX2V.</summary>
        public byte lidar_type;                 // 15
        /// <summary>Start time of the packet in microseconds.</summary>
        public double ts_start_us;              // 16
        public byte lidar_mode;                 // 24
        public byte lidar_status;               // 25
    }

    /// <summary>The 70-byte header of a data packet (items follow at byte 70).</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BeltarixDataPacket
    {
        public BeltarixCommonHeader common;     // 0
        /// <summary>Frame index.</summary>
        public ulong idx;                       // 26
        public uint sub_idx;                    // 34
        /// <summary>Low byte: item type; upper 24 bits: item count.</summary>
        public uint item_type_number;           // 38
        /// <summary>Bytes per item.</summary>
        public ushort item_size;                // 42
        public ushort topic;                    // 44
        public ushort reserved0;                // 46
        /// <summary>Bit 1 reflectance (else intensity), bits 5-6 confidence, bit 12 channels 4-7, bit 13 radius not halved.</summary>
        public ushort status;                   // 48
        public ulong reserved1;                 // 50
        public ulong reserved2;                 // 58
        public uint reserved3;                  // 66
    }

    /// <summary>
    /// The packet given to the (unused) status callback; it has the same 70-byte header layout
    /// as a data packet.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct En_BeltarixDataPacket
    {
        public BeltarixCommonHeader common;     // 0
        public ulong idx;                       // 26
        public uint sub_idx;                    // 34
        public uint item_type_number;           // 38
        public ushort item_size;                // 42
        public ushort topic;                    // 44
        public ushort reserved0;                // 46
        public ushort status;                   // 48
        public ulong reserved1;                 // 50
        public ulong reserved2;                 // 58
        public uint reserved3;                  // 66
    }
}
