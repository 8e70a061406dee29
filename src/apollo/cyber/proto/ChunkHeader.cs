using ProtoBuf;

namespace apollo.cyber.proto
{
    /// <summary>A ChunkHeader section: time span (ns), message count and raw size of the next chunk body.</summary>
    [ProtoContract(Name = "ChunkHeader")]
    public class ChunkHeader
    {
        [ProtoMember(1, Name = "begin_time")]
        public ulong BeginTime { get; set; }

        [ProtoMember(2, Name = "end_time")]
        public ulong EndTime { get; set; }

        [ProtoMember(3, Name = "message_number")]
        public ulong MessageNumber { get; set; }

        [ProtoMember(4, Name = "raw_size")]
        public ulong RawSize { get; set; }
    }
}
