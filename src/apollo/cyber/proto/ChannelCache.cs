/*
 * Protobuf-net contract for the cache that a SingleIndex entry holds in field 101, describing one
 * channel.
 */
using ProtoBuf;

namespace apollo.cyber.proto
{
    [ProtoContract(Name = "ChannelCache")]
    public class ChannelCache
    {
        [ProtoMember(1, Name = "message_number")]
        public ulong MessageNumber { get; set; }

        [ProtoMember(2, Name = "name")]
        public string Name { get; set; } = "";

        [ProtoMember(3, Name = "message_type")]
        public string MessageType { get; set; } = "";

        /// <summary>
        /// Left null by default, unlike the string fields, which start empty.
        /// </summary>
        [ProtoMember(4, Name = "proto_desc")]
        public byte[] ProtoDesc { get; set; }
    }
}
