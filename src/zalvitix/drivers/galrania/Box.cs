using ProtoBuf;

// Messages of the zalvitix LiDAR driver as they appear in Apollo cyber records. Their .proto
// definitions are not public: the members are the ones the record reader uses, numbered 1, 2, 3 ...
// in the order listed here.
namespace zalvitix.drivers.galrania
{
    /// <summary>
    /// One detected object: class, track id, centre position, orientation quaternion and size
    /// (width, height, length).
    /// </summary>
    [ProtoContract(Name = "Box")]
    public class Box
    {
        [ProtoMember(1, Name = "object_type")]
        public int ObjectType { get; set; }

        [ProtoMember(2, Name = "track_id")]
        public uint TrackId { get; set; }

        [ProtoMember(3, Name = "position_x")]
        public float PositionX { get; set; }

        [ProtoMember(4, Name = "position_y")]
        public float PositionY { get; set; }

        [ProtoMember(5, Name = "position_z")]
        public float PositionZ { get; set; }

        [ProtoMember(6, Name = "pose_x")]
        public float PoseX { get; set; }

        [ProtoMember(7, Name = "pose_y")]
        public float PoseY { get; set; }

        [ProtoMember(8, Name = "pose_z")]
        public float PoseZ { get; set; }

        [ProtoMember(9, Name = "pose_w")]
        public float PoseW { get; set; }

        [ProtoMember(10, Name = "width")]
        public float Width { get; set; }

        [ProtoMember(11, Name = "height")]
        public float Height { get; set; }

        [ProtoMember(12, Name = "length")]
        public float Length { get; set; }
    }
}
