/*
 * The cache a SingleIndex entry holds in field 102, repeating a ChunkHeader's values under
 * different field numbers.
 */
using ProtoBuf;

namespace apollo.cyber.proto
{
    [ProtoContract(Name = "ChunkHeaderCache")]
    public class ChunkHeaderCache
    {
        /// <summary>
        /// MessageNumber is field 1 here but field 3 in ChunkHeader.
        /// </summary>
        [ProtoMember(1, Name = "message_number")]
        public ulong MessageNumber { get; set; }

        [ProtoMember(2, Name = "begin_time")]
        public ulong BeginTime { get; set; }

        [ProtoMember(3, Name = "end_time")]
        public ulong EndTime { get; set; }

        [ProtoMember(4, Name = "raw_size")]
        public ulong RawSize { get; set; }
    }
}
