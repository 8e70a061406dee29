/*
 * Protobuf-net contract for the record file's header message: version numbers, a CompressType,
 * intervals, an index position, chunk, channel and message counts, a time span, sizes, a
 * completeness flag and optional map and vehicle details.
 */
using ProtoBuf;

namespace apollo.cyber.proto
{
    /// <summary>The record's Header section (its 2048-byte block holds this message, padded).</summary>
    [ProtoContract(Name = "Header")]
    public class Header
    {
        /// <summary>
        /// The versions are 32-bit, while the intervals, counts, times and sizes below are 64-bit.
        /// </summary>
        [ProtoMember(1, Name = "major_version")]
        public uint MajorVersion { get; set; }

        [ProtoMember(2, Name = "minor_version")]
        public uint MinorVersion { get; set; }

        /// <summary>
        /// When the field is absent, this reads as CompressNone, the enum's zero value.
        /// </summary>
        [ProtoMember(3, Name = "compress")]
        public CompressType Compress { get; set; }

        [ProtoMember(4, Name = "chunk_interval")]
        public ulong ChunkInterval { get; set; }

        [ProtoMember(5, Name = "segment_interval")]
        public ulong SegmentInterval { get; set; }

        [ProtoMember(6, Name = "index_position")]
        public ulong IndexPosition { get; set; }

        [ProtoMember(7, Name = "chunk_number")]
        public ulong ChunkNumber { get; set; }

        [ProtoMember(8, Name = "channel_number")]
        public ulong ChannelNumber { get; set; }

        [ProtoMember(9, Name = "begin_time")]
        public ulong BeginTime { get; set; }

        [ProtoMember(10, Name = "end_time")]
        public ulong EndTime { get; set; }

        [ProtoMember(11, Name = "message_number")]
        public ulong MessageNumber { get; set; }

        [ProtoMember(12, Name = "size")]
        public ulong Size { get; set; }

        /// <summary>
        /// Reads false both when written false and when absent.
        /// </summary>
        [ProtoMember(13, Name = "is_complete")]
        public bool IsComplete { get; set; }

        [ProtoMember(14, Name = "chunk_raw_size")]
        public ulong ChunkRawSize { get; set; }

        [ProtoMember(15, Name = "segment_raw_size")]
        public ulong SegmentRawSize { get; set; }

        /// <summary>
        /// Null unless the message carries field 16; VehicleInfo at field 17 works the same way.
        /// </summary>
        [ProtoMember(16, Name = "map_info")]
        public MapInfo MapInfo { get; set; }

        [ProtoMember(17, Name = "vehicle_info")]
        public VehicleInfo VehicleInfo { get; set; }
    }
}
