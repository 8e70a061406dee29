using ProtoBuf;

namespace apollo.cyber.proto
{
    /// <summary>
    /// record.proto SingleIndex: one entry of the Index section, and what Utils.ParseSectionByIn
    /// returns for a section head (Type and the section's file position).
    /// </summary>
    [ProtoContract(Name = "SingleIndex")]
    public class SingleIndex
    {
        [ProtoMember(1, Name = "type")]
        public SectionType Type { get; set; }

        [ProtoMember(2, Name = "position")]
        public ulong Position { get; set; }

        // oneof cache
        [ProtoMember(101, Name = "channel_cache")]
        public ChannelCache ChannelCache { get; set; }

        [ProtoMember(102, Name = "chunk_header_cache")]
        public ChunkHeaderCache ChunkHeaderCache { get; set; }

        [ProtoMember(103, Name = "chunk_body_cache")]
        public ChunkBodyCache ChunkBodyCache { get; set; }
    }
}
