using ProtoBuf;

namespace apollo.cyber.proto
{
    // Enums of Apollo Cyber RT's record format (cyber/proto/record.proto, package
    // apollo.cyber.proto), for protobuf-net.

    /// <summary>Kind of a record section. In the file it is the 4-byte type of a 16-byte section head.</summary>
    [ProtoContract(Name = "SectionType")]
    public enum SectionType
    {
        [ProtoEnum(Name = "SECTION_HEADER")]
        SectionHeader = 0,
        [ProtoEnum(Name = "SECTION_CHUNK_HEADER")]
        SectionChunkHeader = 1,
        [ProtoEnum(Name = "SECTION_CHUNK_BODY")]
        SectionChunkBody = 2,
        [ProtoEnum(Name = "SECTION_INDEX")]
        SectionIndex = 3,
        [ProtoEnum(Name = "SECTION_CHANNEL")]
        SectionChannel = 4,
    }

    [ProtoContract(Name = "CompressType")]
    public enum CompressType
    {
        [ProtoEnum(Name = "COMPRESS_NONE")]
        CompressNone = 0,
        [ProtoEnum(Name = "COMPRESS_BZ2")]
        CompressBz2 = 1,
        [ProtoEnum(Name = "COMPRESS_LZ4")]
        CompressLz4 = 2,
    }
}
