/*
 * Optional map details of a record Header, in field 16: a name and a version string.
 */
using ProtoBuf;

namespace apollo.cyber.proto
{
    [ProtoContract(Name = "MapInfo")]
    public class MapInfo
    {
        [ProtoMember(1, Name = "name")]
        public string Name { get; set; } = "";

        [ProtoMember(2, Name = "version")]
        public string Version { get; set; } = "";
    }
}
