// J02 for ROS bag v2.0 files (points and a camera picture) and Apollo cyber records (points and
// boxes): files written here from the formats' layouts, picked in the open dialog and played as a
// user would. Point 0 of frame n lies n metres from the sensor, as in PlaybackTests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using apollo.cyber.proto;
using lordalio;
using UnityEngine;
using Xunit;

/// <summary>
/// Writes small ROS bag and Apollo record files into a per-process temp folder and opens them
/// through the file-browser pick queue and UI_OpenLocalFile. It then drives the singleton player as
/// the UI would (play, pause, seek, previous frame, speed, topic change) and checks the progress
/// label, the point mesh, the video texture and the active boxes. Every test calls Scene.Start
/// first, and playback checks poll with Until because the shown frame changes over later frames
/// rather than at once. Shown reads the frame back from point 0's distance, so frame 2 of the cloud
/// 10 further gives 12.
/// </summary>
public class BagRecordTests : IDisposable
{
    /// <summary>
    /// The process id in the name keeps concurrent runs apart; xUnit makes and disposes one
    /// instance per test, so Dispose removes the whole folder after each test.
    /// </summary>
    static readonly string Dir = Path.Combine(Path.GetTempPath(), "viewer-bagrecord-" + Environment.ProcessId);

    public void Dispose()
    {
        if (Directory.Exists(Dir))
        {
            Directory.Delete(Dir, true);
        }
    }

    static LocalDataPlayer Player => LocalDataPlayer.Instance;
    static LocalDataController Controller => LocalDataController.Instance;
    static string Progress => Controller.Tip_PlayProgress.text;
    /// <summary>
    /// Mesh (0, 0) holds the shown point cloud; it may be null, which Points turns into 0.
    /// </summary>
    static Mesh PointMesh => MeshesManager.Instance.GetMesh(0, 0);
    static int Points => PointMesh == null ? 0 : PointMesh.vertexCount;
    /// <summary>
    /// Point 0 of frame n is (n, 0, 0), so its rounded length gives n: 3 for frame 3 of /points, 13
    /// for frame 3 of /points_far. A frame with no points reads as 0.
    /// </summary>
    static int Shown => Points == 0 ? 0 : (int)Math.Round(PointMesh.vertices[0].magnitude);

    const int Frames = 5, PointsPerFrame = 20;

    static void Open(string path)
    {
        // Queues the path for the next pick, so UI_OpenLocalFile opens this file as if the user
        // had chosen it.
        Crosstales.FB.FileBrowser.EnqueuePick(path);
        Controller.UI_OpenLocalFile();
        Scene.Frames(1);
    }

    static void Click(Transform parent, string button)
    {
        // Fires the named child's click listeners directly; a missing child or Button ends in an
        // exception rather than a failed assert.
        parent.Find(button).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
    }

    static void Seek(int frame)
    {
        // Start, in-drag and end are called in the order a slider drag raises them, with the value
        // set after the start, so the player handles the seek as a user drag to that frame.
        Player.Function_StartDragSlider();
        Player.Slider_DataPlayer.mainSlider.value = frame;
        Player.Function_InDragSlider();
        Player.Function_EndDragSlider();
    }

    static bool Until(Func<bool> done) => Scene.Until(done, 10);

    // ---- ROS bag v2.0 --------------------------------------------------------------------

    sealed class Bag
    {
        readonly MemoryStream body = new MemoryStream();

        /// <summary>
        /// BitConverter uses the machine's byte order; the bag format is little-endian, which is
        /// what x86 and ARM hosts give.
        /// </summary>
        static byte[] U32(uint v) => BitConverter.GetBytes(v);
        static byte[] Str(string s) => Encoding.ASCII.GetBytes(s);
        static byte[] Cat(params byte[][] parts) => parts.SelectMany(p => p).ToArray();
        /// <summary>
        /// Each header field is a u32 length, then name=value, the length counting the name, the
        /// '=' and the value: op with one byte gives 2 + 1 + 1 = 4.
        /// </summary>
        static byte[] Field(string name, byte[] value) => Cat(U32((uint)(name.Length + 1 + value.Length)), Str(name + "="), value);
        static byte[] Sized(byte[] b) => Cat(U32((uint)b.Length), b);
        /// <summary>
        /// Seconds, then nanoseconds: frame 3 is stamped 1700000000 s plus 300000000 ns, so frames
        /// lie 0.1 s apart.
        /// </summary>
        static byte[] Time(int frame) => Cat(U32(1700000000), U32((uint)(frame * 100000000)));

        /// <summary>A record: header fields and data, each behind its u32 length.</summary>
        public static byte[] Record(byte[] data, params byte[][] fields) => Cat(Sized(Cat(fields)), Sized(data));

        /// <summary>
        /// std_msgs/Header: seq (the frame number), stamp and frame_id as a length-prefixed string.
        /// </summary>
        static byte[] RosHeader(int frame, string frameId) => Cat(U32((uint)frame), Time(frame), Sized(Str(frameId)));

        /// <summary>sensor_msgs/PointCloud2: points (d + n, p, 0) with float32 x, y, z, intensity.</summary>
        public static byte[] Cloud(int frame, int d = 0)
        {
            // Name, byte offset, datatype 7 (FLOAT32 in sensor_msgs/PointField) and count 1.
            byte[] PointField(string name, uint offset) => Cat(Sized(Str(name)), U32(offset), new byte[] { 7 }, U32(1));
            // 16 bytes per point: frame 2 with d = 10 gives points (12, p, 0) with intensity 10 +
            // p.
            byte[] data = Enumerable.Range(0, PointsPerFrame)
                .SelectMany(p => Cat(BitConverter.GetBytes((float)(d + frame)), BitConverter.GetBytes((float)p), BitConverter.GetBytes(0f), BitConverter.GetBytes(10f + p))).ToArray();
            // In PointCloud2's field order: height 1, width 20, the four fields, is_bigendian
            // false, point_step 16, row_step 16 * 20 = 320, the data and is_dense true.
            return Cat(RosHeader(frame, "lidar"), U32(1), U32(PointsPerFrame), U32(4),
                PointField("x", 0), PointField("y", 4), PointField("z", 8), PointField("intensity", 12),
                new byte[] { 0 }, U32(16), U32(16 * PointsPerFrame), Sized(data), new byte[] { 1 });
        }

        /// <summary>sensor_msgs/CompressedImage.</summary>
        public static byte[] Picture(int frame, byte[] png) => Cat(RosHeader(frame, "camera"), Sized(Str("png")), Sized(png));

        /// <summary>
        /// The bag: one chunk per frame holding the frame's messages (connection 0 the cloud,
        /// connection 1 the picture, connection 2 a second cloud 10 m further in frames 1 to 3),
        /// each chunk followed by its index records; then the connection records and the chunk
        /// infos, where the file header's index_pos points.
        /// </summary>
        public static byte[] Write(Func<int, byte[]> picture, string cloudTopic = "/points")
        {
            string[] topics = { cloudTopic, "/camera/image", "/points_far" };
            string[] types = { "sensor_msgs/PointCloud2", "sensor_msgs/CompressedImage", "sensor_msgs/PointCloud2" };
            // Length of the bag header record, checked below: 13 for the magic line, 4 for the
            // header length, op (4 + 4), index_pos with 8 bytes (4 + 18), conn_count (4 + 15),
            // chunk_count (4 + 16) and 4 for the empty data's length, 90 bytes in all.
            const int headerRecord = 13 + 4 + (4 + 4) + (4 + 18) + (4 + 15) + (4 + 16) + 4;
            MemoryStream chunks = new MemoryStream();
            List<byte[]> chunkInfos = new List<byte[]>();
            for (int f = 1; f <= Frames; f++)
            {
                // Frame 1 with a picture holds connections 0, 1 and 2; frame 4 without one holds
                // only connection 0.
                List<(uint conn, byte[] data)> messages = new List<(uint, byte[])> { (0, Cloud(f)) };
                // picture is called twice for each frame, so it has to give the same answer both
                // times.
                if (picture(f) != null)
                {
                    messages.Add((1, picture(f)));
                }
                if (f <= 3)
                {
                    messages.Add((2, Cloud(f, 10)));
                }
                MemoryStream chunkData = new MemoryStream();
                List<uint> offsets = new List<uint>();
                foreach ((uint conn, byte[] data) in messages)
                {
                    // Taken before each write, so each offset is where that message data record
                    // starts inside the chunk's uncompressed data, as the index records give it.
                    offsets.Add((uint)chunkData.Length);
                    chunkData.Write(Record(data, Field("op", new byte[] { 2 }), Field("conn", U32(conn)), Field("time", Time(f))));
                }
                // Absolute file position of this chunk record: the bag header plus everything
                // already in chunks, which includes earlier chunks and their index records.
                long chunkPos = headerRecord + chunks.Length;
                // Chunk record (op 5): size is the uncompressed data length, the same as the
                // stored length since compression is none.
                chunks.Write(Record(chunkData.ToArray(), Field("compression", Str("none")), Field("op", new byte[] { 5 }), Field("size", U32((uint)chunkData.Length))));
                for (int m = 0; m < messages.Count; m++)
                {
                    // One index data record (op 4) per message right after its chunk: count 1,
                    // then the message time and its offset within the chunk.
                    chunks.Write(Record(Cat(Time(f), U32(offsets[m])), Field("op", new byte[] { 4 }), Field("ver", U32(1)), Field("conn", U32(messages[m].conn)), Field("count", U32(1))));
                }
                // Chunk info (op 6): its data pairs each connection with one message, so count is
                // the number of connections in the chunk, which equals messages.Count because no
                // connection repeats within a frame.
                chunkInfos.Add(Record(messages.SelectMany(m => Cat(U32(m.conn), U32(1))).ToArray(),
                    Field("op", new byte[] { 6 }), Field("ver", U32(1)), Field("chunk_pos", BitConverter.GetBytes(chunkPos)),
                    Field("start_time", Time(f)), Field("end_time", Time(f)), Field("count", U32((uint)messages.Count))));
            }
            MemoryStream file = new MemoryStream();
            file.Write(Str("#ROSBAG V2.0\n"));
            // The index starts right after the last chunk's index records, where the connection
            // records and chunk infos follow.
            ulong indexPos = (ulong)(headerRecord + chunks.Length);
            file.Write(Record(new byte[0], Field("op", new byte[] { 3 }), Field("index_pos", BitConverter.GetBytes(indexPos)),
                Field("conn_count", U32(3)), Field("chunk_count", U32(Frames))));
            // A wrong headerRecord would shift every chunk_pos and index_pos.
            Assert.Equal(headerRecord, file.Length);
            file.Write(chunks.ToArray());
            for (uint c = 0; c < 3; c++)
            {
                // Connection record (op 7): conn and topic in the header, and in the data the
                // connection header fields topic, type, md5sum and message_definition.
                file.Write(Record(Cat(Field("topic", Str(topics[c])), Field("type", Str(types[c])), Field("md5sum", Str("0123456789abcdef")),
                    Field("message_definition", Str("# " + types[c]))), Field("op", new byte[] { 7 }), Field("conn", U32(c)), Field("topic", Str(topics[c]))));
            }
            foreach (byte[] info in chunkInfos)
            {
                file.Write(info);
            }
            return file.ToArray();
        }
    }

    /// <summary>A 32 x 24 picture with a pattern, so the encoded PNG is a few kilobytes.</summary>
    static byte[] Png()
    {
        Texture2D texture = new Texture2D(32, 24);
        Color32[] pixels = new Color32[32 * 24];
        for (int i = 0; i < pixels.Length; i++)
        {
            // The byte casts keep the low 8 bits, so each channel cycles at its own rate across
            // the 768 pixels.
            pixels[i] = new Color32((byte)(i * 37), (byte)(i * 91), (byte)(i * 13), 255);
        }
        texture.SetPixels32(pixels);
        return texture.EncodeToPNG();
    }

    [Fact]
    public void BagPlaysItsPointsAndShowsItsPicture()
    {
        Scene.Start();
        string path = Path.Combine(Directory.CreateDirectory(Dir).FullName, "drive.bag");
        byte[] png = Png();
        // Only frame 1's messages include a picture.
        File.WriteAllBytes(path, Bag.Write(f => f == 1 ? Bag.Picture(f, png) : null));
        Open(path);
        Assert.Equal(Frames, Controller.selectedPointCloudFileDetails.PointCloudFrameCount);
        Assert.Equal("[ 1 / 5 ]", Progress);
        LocalDataConverterUIController topics = LocalDataConverterUIController.Instance;
        Assert.Equal(new[] { "/points", "/points_far" }, topics.bagTopicSelector.itemList.Select(i => i.itemTitle));
        Assert.Equal(new[] { "/camera/image" }, topics.bagTopicSelector_img.itemList.Select(i => i.itemTitle));

        Controller.BagVideoPanel.WindowIn();
        Player.Player_PlayPause();
        Assert.True(Until(() => Shown == 2 && Progress == "[ 2 / 5 ]"), Progress);
        Assert.Equal(PointsPerFrame, Points);
        // 32 x 24 is Png's size, so the texture is the picture decoded from frame 1.
        Assert.True(Until(() => Controller.VideoImage.texture != null && Controller.VideoImage.texture.width == 32));
        Assert.Equal(24, Controller.VideoImage.texture.height);

        Seek(4);
        Assert.True(Until(() => Shown == 4 && Progress == "[ 4 / 5 ]"), Progress);
        // Pausing before the step back keeps playback from moving on while the test waits for
        // frame 3.
        Player.Player_PlayPause();
        Player.Player_PreviousFrame();
        Assert.True(Until(() => Shown == 3 && Progress == "[ 3 / 5 ]"), Progress);

        Controller.Player_ChangePlaySpeed(2);
        Player.Player_PlayPause();
        // The set gathers every value polled across both waits, so DoesNotContain checks all
        // frames seen at double speed up to frame 4, not only the last one.
        HashSet<int> shown = new HashSet<int>();
        Assert.True(Until(() => { shown.Add(Shown); return shown.Contains(2); }));
        Assert.True(Until(() => { shown.Add(Shown); return Shown == 4; }));
        Assert.DoesNotContain(5, shown);

        // The other point-cloud topic: its own frame count and points.
        topics.bagTopicSelector.ForwardClick();
        Assert.Equal("/points_far", topics.selectedTopic);
        // /points_far has messages only in frames 1 to 3, so the count and progress follow the new
        // topic.
        Assert.Equal(3, Controller.selectedPointCloudFileDetails.PointCloudFrameCount);
        Assert.Equal("[ 1 / 3 ]", Progress);
        Controller.Player_ResetPlaySpeed();
        Player.Player_PlayPause();
        // Frame 2 of /points_far has point 0 at x = 2 + 10.
        Assert.True(Until(() => Shown == 12 && Progress == "[ 2 / 3 ]"), Progress);
    }

    // ---- Apollo cyber record -------------------------------------------------------------

    static byte[] Proto<T>(T message)
    {
        MemoryStream ms = new MemoryStream();
        // protobuf-net gives the bytes that a section body or a message's Content carries.
        ProtoBuf.Serializer.Serialize(ms, message);
        return ms.ToArray();
    }

    /// <summary>A section: 16-byte head (type, padding, body length) and the body.</summary>
    static void Section(Stream file, SectionType type, byte[] body, int block = 0)
    {
        // Head: section type as int32, 4 zero bytes, body length as int64, 16 bytes in all.
        file.Write(BitConverter.GetBytes((int)type));
        file.Write(new byte[4]);
        file.Write(BitConverter.GetBytes((long)body.Length));
        file.Write(body);
        // Zero fill up to block bytes, so the header body takes 2048 bytes after its head; a body
        // at least as long as block gets none.
        file.Write(new byte[Math.Max(block - body.Length, 0)]);
    }

    /// <summary>
    /// The record: the header (in its 2048-byte block), a point-cloud and a box channel, one chunk
    /// per frame with the frame's cloud (PointCloud2 points (n, p, 0)) and then its boxes
    /// (frame n has n boxes), and the index.
    /// </summary>
    static byte[] Record()
    {
        const string cloud = "/zalvitix/lidar/PointCloud", boxes = "/perception/boxes";
        MemoryStream file = new MemoryStream();
        // ChunkNumber 5 and ChannelNumber 2 match the chunk and channel sections written below.
        Section(file, SectionType.SectionHeader, Proto(new Header { MajorVersion = 1, ChunkNumber = Frames, ChannelNumber = 2, BeginTime = 1700000000000000000 }), 2048);
        Section(file, SectionType.SectionChannel, Proto(new Channel { Name = cloud, MessageType = "zalvitix.drivers.galrania.PointCloud2" }));
        Section(file, SectionType.SectionChannel, Proto(new Channel { Name = boxes, MessageType = "zalvitix.drivers.galrania.Boxes" }));
        for (int f = 1; f <= Frames; f++)
        {
            // Same spacing as the bag: frame 2 is 200000000 ns after the begin time.
            ulong ns = 1700000000000000000 + (ulong)f * 100000000;
            zalvitix.drivers.galrania.PointCloud2 points = new zalvitix.drivers.galrania.PointCloud2 { Idx = (ulong)(99 + f), FrameNsEnd = ns };
            for (int p = 0; p < PointsPerFrame; p++)
            {
                // Point p of frame f is (f, p, 0), so Shown reads f back.
                points.Points.Add(new zalvitix.drivers.galrania.PointXYZITL { X = f, Y = p, Z = 0, Intensity = 10 });
            }
            zalvitix.drivers.galrania.Boxes frameBoxes = new zalvitix.drivers.galrania.Boxes { Idx = (ulong)(99 + f), Timestamp = ns };
            // Frame f has f boxes: ObjectType cycles 0, 1, 2, TrackId is b, boxes sit at x = 10 +
            // b, and PoseW 1 with the other pose parts left at zero gives no rotation.
            for (int b = 0; b < f; b++)
            {
                frameBoxes.Boxs.Add(new zalvitix.drivers.galrania.Box { ObjectType = b % 3, TrackId = (uint)b, PositionX = 10 + b, PoseW = 1, Width = 2, Height = 1.5f, Length = 4 });
            }
            ChunkBody body = new ChunkBody();
            body.Messages.Add(new SingleMessage { ChannelName = cloud, Time = ns, Content = Proto(points) });
            // The boxes message is stamped 1 ns after the cloud, so in each chunk the cloud comes
            // first in time as well as in order.
            body.Messages.Add(new SingleMessage { ChannelName = boxes, Time = ns + 1, Content = Proto(frameBoxes) });
            Section(file, SectionType.SectionChunkHeader, Proto(new ChunkHeader { BeginTime = ns, EndTime = ns, MessageNumber = 2 }));
            Section(file, SectionType.SectionChunkBody, Proto(body));
        }
        Section(file, SectionType.SectionIndex, Proto(new apollo.cyber.proto.Index()));
        return file.ToArray();
    }

    /// <summary>
    /// Counts active children of the box root, so boxes that are hidden rather than destroyed do
    /// not count.
    /// </summary>
    static int ActiveBoxes => BoundingBoxesManager.Instance.root.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf);

    [Fact]
    public void ApolloRecordPlaysItsPointsAndBoxes()
    {
        Scene.Start();
        string path = Path.Combine(Directory.CreateDirectory(Dir).FullName, "drive.record");
        File.WriteAllBytes(path, Record());
        Open(path);
        Assert.Equal(Frames, Controller.selectedPointCloudFileDetails.PointCloudFrameCount);
        Assert.True(Controller.ApolloButton.activeSelf);

        // Boxes are switched on from the Apollo panel before playing, so the box counts below can
        // rise with the frames.
        Click(Controller.ApolloButton.transform, "ShowBoxesButton");
        Player.Player_PlayPause();
        Assert.True(Until(() => Shown == 2 && Progress == "[ 2 / 5 ]"), Progress);
        Assert.Equal(PointsPerFrame, Points);
        Assert.Equal(new[] { "/zalvitix/lidar/PointCloud" }, Controller.ApolloPointCloudChannelSelector.itemList.Select(i => i.itemTitle));
        Assert.Equal(new[] { "/perception/boxes" }, Controller.ApolloBoxChannelSelector.itemList.Select(i => i.itemTitle));
        // Frame 3 carries 3 boxes, so the count shows the boxes follow the shown frame.
        Assert.True(Until(() => Shown == 3 && ActiveBoxes == 3));

        Seek(5);
        // After the seek, frame 5 shows all 5 boxes.
        Assert.True(Until(() => Shown == 5 && Progress == "[ 5 / 5 ]" && ActiveBoxes == 5), Progress);
        Player.Player_PlayPause();
        Player.Player_PreviousFrame();
        Assert.True(Until(() => Shown == 4));

        Controller.Player_ChangePlaySpeed(2);
        Player.Player_PlayPause();
        HashSet<int> shown = new HashSet<int>();
        Assert.True(Until(() => { shown.Add(Shown); return shown.Contains(2); }));
        Assert.True(Until(() => { shown.Add(Shown); return Shown == 4; }));
        // As in the bag test, the set covers every frame seen at double speed before 4 comes
        // round; here 3 must not be among them.
        Assert.DoesNotContain(3, shown);
    }

    [Fact]
    public void BagTopicsFillBothPickersAndConvertModeCountsItsFixedTopic()
    {
        Scene.Start();
        string path = Path.Combine(Directory.CreateDirectory(Dir).FullName, "convert.bag");
        // Every frame has a picture here, and the first cloud topic is /iv_points instead of
        // /points.
        File.WriteAllBytes(path, Bag.Write(f => Bag.Picture(f, Png()), "/iv_points"));
        LocalDataConverterUIController topics = LocalDataConverterUIController.Instance;

        // The probe alone.
        Assert.Equal(Frames, Player.GetLocalFileMsg("bag", path).frames);

        // Convert mode with no topic chosen counts /iv_points (5 frames), not the point-cloud
        // topic after it (3).
        topics.selectedTopic = "";
        Assert.Equal(Frames, Player.GetFrameCount_BAG(path, true));

        // Setting FilePath and asking for the frame count fills the image picker and selects its
        // only topic.
        Player.FilePath = path;
        Player.GetMaxFrameCount();
        Assert.Equal(new[] { "/camera/image" }, topics.bagTopicSelector_img.itemList.Select(i => i.itemTitle));
        Assert.Equal("/camera/image", topics.selectedTopic_img);
    }

    [Fact]
    public void ApolloRecordIsClosedOnceItsFramesAreReadOrLeft()
    {
        Scene.Start();
        string path = Path.Combine(Directory.CreateDirectory(Dir).FullName, "closed.record");
        File.WriteAllBytes(path, Record());
        Open(path);
        // Enumerating to the end reads the frames; counting the non-null items checks that all 5
        // came back.
        Assert.Equal(Frames, Player.OpenApolloFileAndRead().Cast<object>().Count(f => f != null));
        // Opening with FileShare.None throws while another stream still holds the file, so this
        // passes only if the player closed the record after the last frame.
        new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        // First stops after one frame and disposes the enumerator; the open that follows checks
        // that leaving early also closes the file.
        Assert.NotNull(Player.OpenApolloFileAndRead().Cast<object>().First());
        new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
    }
}
