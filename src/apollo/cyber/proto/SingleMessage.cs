using ProtoBuf;

namespace apollo.cyber.proto
{
    /// <summary>One message of a chunk body: its channel, time (ns) and serialized content.</summary>
    [ProtoContract(Name = "SingleMessage")]
    public class SingleMessage
    {
        [ProtoMember(1, Name = "channel_name")]
        public string ChannelName { get; set; } = "";

        [ProtoMember(2, Name = "time")]
        public ulong Time { get; set; }

        [ProtoMember(3, Name = "content")]
        public byte[] Content { get; set; } = new byte[0];
    }
}
