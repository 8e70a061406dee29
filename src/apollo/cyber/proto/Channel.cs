using ProtoBuf;

namespace apollo.cyber.proto
{
    /// <summary>A Channel section: channel name, message type and its proto descriptor.</summary>
    [ProtoContract(Name = "Channel")]
    public class Channel
    {
        [ProtoMember(1, Name = "name")]
        public string Name { get; set; } = "";

        [ProtoMember(2, Name = "message_type")]
        public string MessageType { get; set; } = "";

        [ProtoMember(3, Name = "proto_desc")]
        public byte[] ProtoDesc { get; set; }
    }
}
