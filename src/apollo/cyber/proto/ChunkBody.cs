using System.Collections.Generic;
using ProtoBuf;

namespace apollo.cyber.proto
{
    /// <summary>A ChunkBody section: the messages of one chunk.</summary>
    [ProtoContract(Name = "ChunkBody")]
    public class ChunkBody
    {
        [ProtoMember(1, Name = "messages")]
        public List<SingleMessage> Messages { get; set; } = new List<SingleMessage>();
    }
}
