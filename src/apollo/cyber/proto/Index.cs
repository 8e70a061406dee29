using System.Collections.Generic;
using ProtoBuf;

namespace apollo.cyber.proto
{
    /// <summary>The Index section: one entry per section of the file.</summary>
    [ProtoContract(Name = "Index")]
    public class Index
    {
        [ProtoMember(1, Name = "indexes")]
        public List<SingleIndex> Indexes { get; set; } = new List<SingleIndex>();
    }
}
