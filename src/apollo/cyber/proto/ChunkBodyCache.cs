/*
 * The cache a SingleIndex entry holds in field 103: the message count of one chunk body.
 */
using ProtoBuf;

namespace apollo.cyber.proto
{
    [ProtoContract(Name = "ChunkBodyCache")]
    public class ChunkBodyCache
    {
        [ProtoMember(1, Name = "message_number")]
        public ulong MessageNumber { get; set; }
    }
}
