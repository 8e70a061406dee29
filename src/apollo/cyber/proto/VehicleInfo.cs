/*
 * Vehicle details that a record Header may carry in field 17.
 */
using ProtoBuf;

namespace apollo.cyber.proto
{
    [ProtoContract(Name = "VehicleInfo")]
    public class VehicleInfo
    {
        [ProtoMember(1, Name = "name")]
        public string Name { get; set; } = "";
    }
}
