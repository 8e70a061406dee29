using System.IO;

namespace Draverix
{
    /// <summary>State of a pcap playback: the open capture file.</summary>
    public struct PcapPlayerStruct
    {
        public FileStream fs_ReadPcap;
    }

    /// <summary>What the pcap global header says: the link type (1 Ethernet, 113 Linux cooked).</summary>
    public struct ReadPcapStruct
    {
        public int linkType;
    }
}
