// J02/J03/J19: recorded files picked in the open dialog, played, paused, stepped, seeked, sped up
// and exported as a user would, through the host's scene. The tests write their small files from
// each format's layout. In every file point 0 of frame n (1-based) lies n metres from the sensor,
// so the frame shown is read back from the mesh.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using lordalio;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the viewer's local-file player end to end. Each test starts the scene, writes a small
/// recording into a per-process temp folder and picks it through the queued open dialog. It then
/// clicks the player's buttons and polls the shown mesh, the labels and the notification history.
/// The builders write ASCII and binary PCD, CSV, bare packet streams and pcap captures, all in one
/// frame layout, so that Shown reads the frame number back from point 0. Player, controller, meshes
/// and notifications are singletons, so each assert sees what the earlier clicks of the same test
/// left behind.
/// </summary>
public class PlaybackTests : IDisposable
{
    /// <summary>
    /// The process id keeps concurrent test runs from writing into each other's folder; every
    /// builder and every export lands here.
    /// </summary>
    static readonly string Dir = Path.Combine(Path.GetTempPath(), "viewer-playback-" + Environment.ProcessId);

    /// <summary>
    /// xUnit creates a new instance for each test and disposes it afterwards, so the Single()
    /// lookups of exported files never see a file from another test; the Exists check covers tests
    /// that wrote nothing.
    /// </summary>
    public void Dispose()
    {
        if (Directory.Exists(Dir))
        {
            Directory.Delete(Dir, true);
        }
    }

    static LocalDataPlayer Player => LocalDataPlayer.Instance;
    static LocalDataController Controller => LocalDataController.Instance;
    /// <summary>
    /// The label reads "[ current / total ]", which is the form the asserts compare against.
    /// </summary>
    static string Progress => Controller.Tip_PlayProgress.text;
    /// <summary>
    /// Tests search these descriptions and take Last() as the note raised by the step just before.
    /// </summary>
    static List<(string title, string description)> Notes => GlobalRef.Instance.UniversalNotification.History;

    /// <summary>
    /// Creates the folder on demand, so any builder can run first; it returns the path but does not
    /// create the file.
    /// </summary>
    static string NewFile(string name)
    {
        Directory.CreateDirectory(Dir);
        return Path.Combine(Dir, name);
    }

    /// <summary>The user's pick in the open dialog.</summary>
    static void Open(params string[] paths)
    {
        // The pick is queued before the click, so the dialog that the button opens returns it at
        // once; one scene frame is then advanced before the caller reads the file details.
        Crosstales.FB.FileBrowser.EnqueuePick(paths);
        Click("OpenFileButton");
        Scene.Frames(1);
    }

    static void Click(string button)
    {
        // Buttons are found by child name under the controller, and their onClick listeners are
        // invoked directly, as a real click would.
        Controller.transform.Find(button).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
    }

    /// <summary>The user drags the progress slider to frame.</summary>
    static void Seek(int frame)
    {
        // Follows the start, move and end sequence of a real drag; the value is set after the drag
        // starts, as a moving slider would set it.
        Player.Function_StartDragSlider();
        Player.Slider_DataPlayer.mainSlider.value = frame;
        Player.Function_InDragSlider();
        Player.Function_EndDragSlider();
    }

    /// <summary>
    /// Shown and Points read the mesh at (0, 0); a null mesh, as before any frame is drawn, counts
    /// as no points and as frame 0.
    /// </summary>
    static Mesh PointMesh => MeshesManager.Instance.GetMesh(0, 0);
    static int Points => PointMesh == null ? 0 : PointMesh.vertexCount;
    /// <summary>The frame shown (point 0 of frame n is n metres away), 0 when none.</summary>
    static int Shown => Points == 0 ? 0 : (int)Math.Round(PointMesh.vertices[0].magnitude);

    /// <summary>
    /// Every wait in these tests goes through here, so each one passes the same limit of 10 to
    /// Scene.Until.
    /// </summary>
    static bool Until(Func<bool> done) => Scene.Until(done, 10);

    // ---- files ---------------------------------------------------------------------------

    const int Frames = 5, PointsPerFrame = 20;

    /// <summary>
    /// Frames are 0.1 s apart from 1700000000, so Seconds(1) = 1700000000.0, Seconds(3) =
    /// 1700000000.2, and for files that start at frame 0, Seconds(0) = 1699999999.9.
    /// </summary>
    static double Seconds(int frame) => 1700000000 + (frame - 1) * 0.1;

    /// <summary>PCD, one frame per frame_id: point p of frame n is (n, p, 0).</summary>
    static string Pcd(string name, bool binary, int firstFrame = 1, int frames = Frames)
    {
        string path = NewFile(name);
        // WIDTH and POINTS count every frame as one cloud, 5 × 20 = 100; the frame_id column, not
        // the header, splits the cloud into frames.
        int n = frames * PointsPerFrame;
        using BinaryWriter w = new BinaryWriter(File.Create(path));
        // Binary records follow SIZE exactly: three floats, a 2-byte intensity, an 8-byte
        // timestamp and a 4-byte frame_id, 26 bytes per point with no padding.
        w.Write(Encoding.ASCII.GetBytes("# .PCD v0.7\nVERSION 0.7\nFIELDS x y z intensity timestamp frame_id\nSIZE 4 4 4 2 8 4\n" +
            $"TYPE F F F U F U\nCOUNT 1 1 1 1 1 1\nWIDTH {n}\nHEIGHT 1\nVIEWPOINT 0 0 0 1 0 0 0\nPOINTS {n}\nDATA " + (binary ? "binary\n" : "ascii\n")));
        // firstFrame shifts the ids: Pcd(name, true, 2, 1) writes only frame 2, and Pcd(name,
        // false, 0) writes frames 0 to 4.
        for (int f = firstFrame; f < firstFrame + frames; f++)
        {
            for (int p = 0; p < PointsPerFrame; p++)
            {
                if (binary)
                {
                    // BinaryWriter writes little-endian, and each cast fixes a field's width;
                    // changing one cast would shift every later field of the record.
                    w.Write((float)f); w.Write((float)p); w.Write(0f); w.Write((ushort)(10 + p)); w.Write(Seconds(f)); w.Write((uint)f);
                }
                else
                {
                    // InvariantCulture keeps '.' as the decimal separator; for frame 2, point 3
                    // the row is "2 3 0 13 1700000000.1 2".
                    w.Write(Encoding.ASCII.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0} {1} 0 {2} {3} {0}\n", f, p, 10 + p, Seconds(f))));
                }
            }
        }
        return path;
    }

    static string Csv(string name)
    {
        // Same columns and rows as the ASCII PCD, comma separated: one header line, then 100 rows
        // with frame_id last.
        StringBuilder sb = new StringBuilder("x,y,z,intensity,timestamp,frame_id\n");
        for (int f = 1; f <= Frames; f++)
        {
            for (int p = 0; p < PointsPerFrame; p++)
            {
                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0},{1},0,{2},{3},{0}\n", f, p, 10 + p, Seconds(f)));
            }
        }
        string path = NewFile(name);
        File.WriteAllText(path, sb.ToString());
        return path;
    }

    /// <summary>
    /// A packet: little-endian header (magic 6A 17, total length at 10, start time in us at 16,
    /// frame index at 26, item type 38, count 39, stride 42, mode 48: reflectivity and radius not
    /// halved), items after it.
    /// </summary>
    static byte[] Packet(int headerLength, byte type, int frame, int count, int stride)
    {
        // For a type 6 packet the buffer is 70 + 10 × 30 = 370 bytes, and the length field written
        // at offset 10 holds that size.
        byte[] b = new byte[headerLength + count * stride];
        b[0] = 0x6A;
        b[1] = 0x17;
        // Byte 2 is set to 2 for 70-byte headers and 1 for 54-byte ones, the same rule LongHeader
        // applies when it widens a header.
        b[2] = (byte)(headerLength == 70 ? 2 : 1);
        BitConverter.GetBytes((uint)b.Length).CopyTo(b, 10);
        // The start time is stored as a double in microseconds, Seconds(frame) × 1e6; the details
        // panel must show it back as Seconds(frame) with two decimals.
        BitConverter.GetBytes(Seconds(frame) * 1e6).CopyTo(b, 16);
        // The frame index is 99 + frame, so frame 3 carries 102, the value that the details panel
        // test and the Points_102 export name expect.
        BitConverter.GetBytes((ulong)(99 + frame)).CopyTo(b, 26);
        b[38] = type;
        // The count is a single byte, so a packet can announce at most 255 items; these packets
        // carry 10, or 0 for a leading packet.
        b[39] = (byte)count;
        BitConverter.GetBytes((ushort)stride).CopyTo(b, 42);
        BitConverter.GetBytes((ushort)0x2002).CopyTo(b, 48);
        return b;
    }

    /// <summary>
    /// The packets of frames 1..Frames (frame indexes 100..), two packets of 10 points each:
    /// type 6 XYZ items (30 bytes), type 1 spherical items (33 bytes: h angle, radius in cm in
    /// channel 0), type 5 raw items of the SDK stand-in (24 bytes: radius in mm, azimuth).
    /// </summary>
    static IEnumerable<byte[]> Packets(byte type, int missingFrame = 0)
    {
        // Each frame is split over two packets, k = 0 and 1, holding points 0-9 and 10-19, so
        // every frame has PointsPerFrame points.
        for (int f = 1; f <= Frames; f++)
        {
            for (int k = 0; k < 2; k++)
            {
                // Skipping a frame drops both of its packets, which leaves a gap in the indexes:
                // 101 is followed by 103 when frame 3 is missing.
                if (f == missingFrame)
                {
                    continue;
                }
                byte[] b;
                switch (type)
                {
                    case 6:
                        b = Packet(70, 6, f, 10, 30);
                        for (int p = 0; p < 10; p++)
                        {
                            // Items start right after the 70-byte header and lie 30 bytes apart.
                            int o = 70 + p * 30;
                            BitConverter.GetBytes((float)f).CopyTo(b, o);
                            BitConverter.GetBytes((float)(k * 10 + p)).CopyTo(b, o + 4);
                            // The float at +12 is the distance sqrt(x² + y²), e.g. 3 for point 0
                            // of frame 3.
                            BitConverter.GetBytes((float)Math.Sqrt(f * f + (k * 10 + p) * (k * 10 + p))).CopyTo(b, o + 12);
                            BitConverter.GetBytes((ushort)50).CopyTo(b, o + 22);
                        }
                        break;
                    case 1:
                        b = Packet(54, 1, f, 10, 33);
                        for (int p = 0; p < 10; p++)
                        {
                            int o = 54 + p * 33;
                            // The horizontal angle of point k*10 + p is that number times 16,
                            // stored as a short.
                            BitConverter.GetBytes((short)((k * 10 + p) * 16)).CopyTo(b, o);
                            // Multiplication and the shift bind before |, so the word is (f × 100)
                            // | (50 << 17): the radius in cm sits in the low bits (200 for frame
                            // 2), and 50 sits above bit 16.
                            BitConverter.GetBytes((uint)(f * 100 | 50 << 17)).CopyTo(b, o + 17);
                        }
                        break;
                    default:
                        b = Packet(70, 5, f, 10, 24);
                        for (int p = 0; p < 10; p++)
                        {
                            int o = 70 + p * 24;
                            BitConverter.GetBytes((ushort)50).CopyTo(b, o + 6);
                            // The radius is f × 1000 mm, so every point of frame 4 is 4000 mm
                            // away; the azimuth written below is (k*10 + p) × 100.
                            BitConverter.GetBytes((uint)(f * 1000)).CopyTo(b, o + 16);
                            BitConverter.GetBytes((short)((k * 10 + p) * 100)).CopyTo(b, o + 20);
                        }
                        break;
                }
                // Packet already set count and stride, so the length field of every yielded array
                // matches the array's size.
                yield return b;
            }
        }
    }

    static string Stream(string name, byte type)
    {
        string path = NewFile(name);
        // The file holds only the ten packets back to back, with no separator, so each packet's
        // own length field marks where the next one begins.
        File.WriteAllBytes(path, Packets(type).SelectMany(p => p).ToArray());
        return path;
    }

    /// <summary>A capture (Ethernet, IPv4, UDP) of the type 5 packets, one datagram each.</summary>
    static string Pcap(string name, int missingFrame = 0)
    {
        string path = NewFile(name);
        using BinaryWriter w = new BinaryWriter(File.Create(path));
        // pcap global header: magic, version 2.4, zone and accuracy 0, snap length 65535 and link
        // type 1 (Ethernet).
        w.Write(0xA1B2C3D4u); w.Write((ushort)2); w.Write((ushort)4); w.Write(0); w.Write(0); w.Write(65535); w.Write(1);
        ushort id = 1;
        foreach (byte[] payload in Packets(5, missingFrame))
        {
            // IPv4 total length is the 20-byte IP header plus the 8-byte UDP header plus the
            // payload, e.g. 338 for a 310-byte type 5 packet.
            int ip = 20 + 8 + payload.Length;
            // Record header: a zero timestamp, then the captured and original lengths, both the
            // 14-byte Ethernet header plus the IP packet.
            w.Write(0); w.Write(0); w.Write(14 + ip); w.Write(14 + ip);
            // Destination and source addresses followed by EtherType 0x0800 (IPv4).
            w.Write(new byte[] { 1, 2, 3, 4, 5, 6, 0x10, 0x20, 0x30, 0x40, 0x50, 0x60, 8, 0 });
            // IPv4 header with big-endian length and id, don't-fragment set, TTL 64, protocol 17
            // (UDP), a zero checksum and loopback on both ends; the id grows by one per datagram.
            w.Write(new byte[] { 0x45, 0, (byte)(ip >> 8), (byte)ip, (byte)(id >> 8), (byte)id++, 0x40, 0, 64, 17, 0, 0, 127, 0, 0, 1, 127, 0, 0, 1 });
            // UDP header: equal ports, length ip - 20 (the UDP header plus the payload) and a zero
            // checksum.
            w.Write(new byte[] { 0x1F, 0x90, 0x1F, 0x90, (byte)((ip - 20) >> 8), (byte)(ip - 20), 0, 0 });
            w.Write(payload);
        }
        return path;
    }

    // ---- jobs ----------------------------------------------------------------------------

    [Fact]
    public void PickedFileIsProbedAndPlaysToItsEndAndAgain()
    {
        Scene.Start();
        Open(Pcd("frames.pcd", false));
        // The pick alone counts the five frames, before play is pressed.
        Assert.Equal(Frames, Controller.selectedPointCloudFileDetails.PointCloudFrameCount);
        Assert.Equal("frames.pcd", Controller.Tip_FileName_Player.text);
        // The path label holds the folder, while the name label holds the bare file name.
        Assert.Equal(Dir, Controller.selectedPointCloudFileDetails.PointCloudFilePath.text);
        Assert.Equal("[ 1 / 5 ]", Progress);

        Click("PlayPauseButton");
        // While playing, the button shows the pause sprite; pausing swaps it back to play.
        Assert.Same(Controller.Pause, Controller.PlayPause.sprite);
        Assert.True(Until(() => Shown == 1));
        Assert.Equal(PointsPerFrame, Points);
        // After frame 5, playback wraps to frame 1 instead of stopping.
        Assert.True(Until(() => Shown == 5 && Progress == "[ 5 / 5 ]"), Progress);
        Assert.True(Until(() => Shown == 1 && Progress == "[ 1 / 5 ]"), Progress);

        Click("PlayPauseButton");
        Assert.Same(Controller.Play, Controller.PlayPause.sprite);
        // Thirty engine frames while paused leave the label where it was.
        Scene.Frames(30);
        Assert.Equal("[ 1 / 5 ]", Progress);
    }

    [Fact]
    public void PausedPlayerStepsSeeksStopsAndResumesAfterTheLastFrame()
    {
        Scene.Start();
        Open(Csv("frames.csv"));
        Click("PlayPauseButton");
        Assert.True(Until(() => Shown == 3));
        Click("PlayPauseButton");

        // While paused, a step back from 3 shows 2 and a step forward shows 3 again; the 30 idle
        // frames afterwards show no drift.
        Click("PreviousFrameButton");
        Assert.True(Until(() => Shown == 2 && Progress == "[ 2 / 5 ]"), Progress);
        Click("NextFrameButton");
        Assert.True(Until(() => Shown == 3 && Progress == "[ 3 / 5 ]"), Progress);
        Scene.Frames(30);
        Assert.Equal(3, Shown);

        // A seek while paused shows the sought frame without resuming playback.
        Seek(4);
        Assert.True(Until(() => Shown == 4 && Progress == "[ 4 / 5 ]"), Progress);

        // Stop empties the mesh and puts both the label and the slider back to frame 1.
        Click("StopButton");
        Assert.Equal(0, Points);
        Assert.Equal("[ 1 / 5 ]", Progress);
        Assert.Equal(1, Player.Slider_DataPlayer.mainSlider.value);

        // Paused on the last frame, play goes on from there and round again.
        Click("PlayPauseButton");
        Assert.True(Until(() => Shown == 5));
        Click("PlayPauseButton");
        Click("PlayPauseButton");
        Assert.True(Until(() => Shown == 1 && Progress == "[ 1 / 5 ]"), Progress);
    }

    [Fact]
    public void DoubleSpeedShowsEverySecondFrame()
    {
        Scene.Start();
        Open(Pcd("speed.pcd", true));
        // The 2x button sets PlaySpeed before playback starts.
        Click("PlaySpeed2xButton");
        Assert.Equal(2f, Controller.PlaySpeed);
        Click("PlayPauseButton");
        // The set gathers every Shown value seen while polling, including the values after the
        // wrap to frame 2; it must end as exactly {2, 4}, so frames 1, 3 and 5 and an empty mesh
        // (0) never appear.
        HashSet<int> shown = new HashSet<int>();
        Assert.True(Until(() => { shown.Add(Shown); return Progress == "[ 5 / 5 ]"; }), Progress);
        Assert.True(Until(() => { shown.Add(Shown); return Shown == 2; }));
        Assert.Equal(new[] { 2, 4 }, shown.OrderBy(n => n));
    }

    [Theory]
    [InlineData("ascii.pcd")]
    [InlineData("binary.pcd")]
    [InlineData("frames.csv")]
    [InlineData("frames.beltarix_pc_xyz")]
    [InlineData("spherical.beltarix_pc")]
    [InlineData("raw.beltarix_pc")]
    [InlineData("capture.pcap")]
    public void EachFormatPlaysAndSeeks(string name)
    {
        Scene.Start();
        // Every case writes five frames of 20 points, so the same asserts hold for every format.
        string path = name switch
        {
            "ascii.pcd" => Pcd(name, false),
            "binary.pcd" => Pcd(name, true),
            "frames.csv" => Csv(name),
            "frames.beltarix_pc_xyz" => Stream(name, 6),
            "spherical.beltarix_pc" => Stream(name, 1),
            "raw.beltarix_pc" => Stream(name, 5),
            _ => Pcap(name),
        };
        Open(path);
        Assert.Equal(Frames, Controller.selectedPointCloudFileDetails.PointCloudFrameCount);

        Click("PlayPauseButton");
        Assert.True(Until(() => Shown == 2 && Progress == "[ 2 / 5 ]"), Progress);
        Assert.Equal(PointsPerFrame, Points);
        // Frame 2's timestamp must read "1700000000.10" whichever format carried it.
        Assert.Equal(Seconds(2).ToString("F2"), DetailsPanel.Instance.TimeStampValue.text);

        // After the seek to 4, playback goes on to frame 5.
        Seek(4);
        Assert.True(Until(() => Shown == 4 && Progress == "[ 4 / 5 ]"), Progress);
        Assert.True(Until(() => Shown == 5));
        // Over the whole run, no note may mention missing or unsupported data.
        Assert.DoesNotContain(Notes, n => n.description.Contains("missing") || n.description.Contains("unsupported"));
    }

    [Fact]
    public void SeveralPcdFilesPlayAsOne()
    {
        Scene.Start();
        // Three one-frame files holding frames 1, 2 and 3, mixing ASCII and binary, play as a
        // single three-frame sequence.
        Open(Pcd("part1.pcd", false, 1, 1), Pcd("part2.pcd", true, 2, 1), Pcd("part3.pcd", false, 3, 1));
        Assert.Equal(PlayingFilesType.multiPcd, Controller.currentPlayingFilesType);
        Click("PlayPauseButton");
        // The name label follows the file that holds the frame shown.
        Assert.True(Until(() => Shown == 3 && Progress == "[ 3 / 3 ]" && Controller.Tip_FileName_Player.text == "part3.pcd"), Progress);
        Assert.True(Until(() => Shown == 1 && Controller.Tip_FileName_Player.text == "part1.pcd"));

        Seek(2);
        Assert.True(Until(() => Shown == 2 && Controller.Tip_FileName_Player.text == "part2.pcd"));
        Click("PlayPauseButton");
        // With playback paused on frame 2, the export is written beside the source file under the
        // name part2_Single_id1.pcd.
        Click("OutputSinglePCDButton");
        Assert.True(File.Exists(Path.Combine(Dir, "part2_Single_id1.pcd")));
        Click("StopButton");
        // Thirty frames after Stop, nothing has been drawn again and the label is back at frame 1
        // of 3.
        Scene.Frames(30);
        Assert.Equal(0, Points);
        Assert.Equal("[ 1 / 3 ]", Progress);
    }

    [Fact]
    public void ShownFrameIsExportedAsPcdAndCsv()
    {
        Scene.Start();
        Open(Stream("export.beltarix_pc_xyz", 6));
        Click("PlayPauseButton");
        Assert.True(Until(() => Shown == 3));
        Click("PlayPauseButton");
        // The vertices are kept so they can be compared with the same frame after the export is
        // reopened.
        Vector3[] shownPoints = PointMesh.vertices;

        Click("OutputSinglePCDButton");
        // Single() needs exactly one matching export in the folder.
        string pcd = Directory.GetFiles(Dir, "export_Single_id*.pcd").Single();
        Assert.Equal("Single frame PCD file has been exported to the same directory", Notes.Last().description);

        // The terminal command writes the shown points as CSV under the app's data folder; 102 is
        // frame 3's index, and the 21 lines are a header plus 20 points.
        CommandTerminal.Terminal.SubmitLine("Get_CurrentPoints");
        string csv = Directory.GetFiles(Path.Combine(Application.persistentDataPath, "CurrentPoints"), "Points_102_*.csv").Single();
        Assert.Equal(PointsPerFrame + 1, File.ReadAllLines(csv).Length);

        // The exported frame opens and plays in the player again.
        Open(pcd);
        // The export holds only the frame that was shown, so it probes as a single frame.
        Assert.Equal(1, Controller.selectedPointCloudFileDetails.PointCloudFrameCount);
        Click("PlayPauseButton");
        Assert.True(Until(() => Points == PointsPerFrame && Shown == 3));
        Assert.Equal(shownPoints, PointMesh.vertices);
    }

    [Fact]
    public void DetailsPanelShowsTheFrameShown()
    {
        Scene.Start();
        Open(Stream("details.beltarix_pc_xyz", 6));
        Click("PlayPauseButton");
        Assert.True(Until(() => Shown == 3));
        Click("PlayPauseButton");
        // Frame 3 carries index 102 (99 + 3) and timestamp Seconds(3), which is shown as
        // "1700000000.20".
        Assert.Equal("102", DetailsPanel.Instance.FrameIndexValue.text);
        Assert.Equal(PointsPerFrame.ToString(), DetailsPanel.Instance.PointCountValue.text);
        Assert.Equal(Seconds(3).ToString("F2"), DetailsPanel.Instance.TimeStampValue.text);

        // A step past the last frame shows the last frame again, with the same count.
        Click("NextFrameButton");
        Assert.True(Until(() => Shown == 4));
        Click("NextFrameButton");
        Assert.True(Until(() => Shown == 5));
        // From frame 5 a third step has no next frame to go to, so the panel keeps index 104 and
        // 20 points.
        Click("NextFrameButton");
        Scene.Frames(30);
        Assert.Equal("104", DetailsPanel.Instance.FrameIndexValue.text);
        Assert.Equal(PointsPerFrame.ToString(), DetailsPanel.Instance.PointCountValue.text);

        // Frames per second of the last full second (at 1x a frame lasts 0.1 s or a little more).
        Click("PlayPauseButton");
        // At 60 engine frames per second, 130 frames span more than two seconds, so one full
        // second has been counted; frames of 0.1 s at 1x allow at most 10 in it.
        Scene.Frames(130);
        Assert.InRange(int.Parse(DetailsPanel.Instance.FrameRateValue.text), 6, 10);
    }

    // ---- error paths ---------------------------------------------------------------------

    [Fact]
    public void MissingFramesDamagedAndUnknownFilesAreReported()
    {
        Scene.Start();
        // Frame 3's packets are left out, so the indexes jump from 101 to 103, and the note names
        // 103.
        Open(Pcap("gap.pcap", missingFrame: 3));
        Click("PlayPauseButton");
        Assert.True(Until(() => Notes.Any(n => n.description == "This file has missing data at frame 103")));

        string damaged = NewFile("damaged.beltarix_pc");
        // 500 zero bytes carry no packet magic; playing them raises the structure note and draws
        // nothing.
        File.WriteAllBytes(damaged, new byte[500]);
        Open(damaged);
        Click("PlayPauseButton");
        Assert.True(Until(() => Notes.Last().description == "There is an unsupported structure in the file"));
        Assert.Equal(0, Points);

        string unknown = NewFile("notes.txt");
        // Twenty lines of plain text are refused when picked, so the label shows zero frames.
        File.WriteAllText(unknown, string.Concat(Enumerable.Repeat("not a point cloud\n", 20)));
        Open(unknown);
        Assert.Equal("Unsupported file!", Notes.Last().description);
        Assert.Equal("[ 0 / 0 ]", Progress);
    }

    // ---- captures and packet layouts -----------------------------------------------------

    /// <summary>
    /// A capture of the payloads, one UDP datagram each, on Ethernet (1) or Linux cooked (113)
    /// links, with a VLAN tag when tagged; filler (zero-filled TCP frames of another device)
    /// before and after.
    /// </summary>
    static string Capture(string name, int linkType, bool tagged, IEnumerable<byte[]> payloads, int[] fillerBefore = null, int[] fillerAfter = null)
    {
        string path = NewFile(name);
        using BinaryWriter w = new BinaryWriter(File.Create(path));
        // Same global header as Pcap, but with the link type passed in: 1 or 113.
        w.Write(0xA1B2C3D4u); w.Write((ushort)2); w.Write((ushort)4); w.Write(0); w.Write(0); w.Write(65535); w.Write(linkType);
        void Record(byte[] mac, byte protocol, ushort id, byte[] payload)
        {
            // Filler uses protocol 6 but writes no TCP header, only zero bytes, so its IP length
            // is 20 plus the payload; datagrams add 8 for UDP.
            int ip = 20 + (protocol == 17 ? 8 : 0) + payload.Length;
            // The 802.1Q tag (TPID 0x8100, VLAN 5) goes just before the IPv4 EtherType.
            byte[] tag = tagged ? new byte[] { 0x81, 0, 0, 5 } : new byte[0];
            // The Ethernet header is destination, source, tag and EtherType, 14 bytes untagged or
            // 18 tagged; the Linux cooked header is packet type, hardware type 1, address length
            // 6, the address padded to 8 bytes, then tag and protocol, 16 bytes or 20 tagged.
            byte[] link = linkType == 1
                ? new byte[] { 1, 2, 3, 4, 5, 6 }.Concat(mac).Concat(tag).Concat(new byte[] { 8, 0 }).ToArray()
                : new byte[] { 0, 0, 0, 1, 0, 6 }.Concat(mac).Concat(new byte[] { 0, 0 }).Concat(tag).Concat(new byte[] { 8, 0 }).ToArray();
            // A filler of 966 bytes on untagged Ethernet makes a 14 + 20 + 966 = 1000-byte packet,
            // and the 16-byte record header brings the record to 1016.
            w.Write(0); w.Write(0); w.Write(link.Length + ip); w.Write(link.Length + ip);
            w.Write(link);
            w.Write(new byte[] { 0x45, 0, (byte)(ip >> 8), (byte)ip, (byte)(id >> 8), (byte)id, 0x40, 0, 64, protocol, 0, 0, 127, 0, 0, 1, 127, 0, 0, 1 });
            if (protocol == 17)
            {
                w.Write(new byte[] { 0x1F, 0x90, 0x1F, 0x90, (byte)((ip - 20) >> 8), (byte)(ip - 20), 0, 0 });
            }
            w.Write(payload);
        }
        // Datagrams use the lidar source address and filler uses the other one.
        byte[] lidar = { 0x10, 0x20, 0x30, 0x40, 0x50, 0x60 }, other = { 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F };
        foreach (int size in fillerBefore ?? new int[0])
        {
            Record(other, 6, 0, new byte[size]);
        }
        // Only datagrams count ids up from 1; every filler record uses id 0.
        ushort id = 1;
        foreach (byte[] payload in payloads)
        {
            Record(lidar, 17, id++, payload);
        }
        foreach (int size in fillerAfter ?? new int[0])
        {
            Record(other, 6, 0, new byte[size]);
        }
        return path;
    }

    /// <summary>The packet with a 70-byte header (major version 2, bytes 54-69 zero) instead of 54.</summary>
    static byte[] LongHeader(byte[] packet)
    {
        // The first 54 bytes are copied, bytes 54-69 stay zero and the items move to offset 70, so
        // a 384-byte type 1 packet becomes 400 bytes.
        byte[] b = new byte[packet.Length + 16];
        Array.Copy(packet, b, 54);
        Array.Copy(packet, 54, b, 70, packet.Length - 54);
        b[2] = 2;
        // The length field is rewritten because the packet grew by 16 bytes.
        BitConverter.GetBytes((uint)b.Length).CopyTo(b, 10);
        return b;
    }

    /// <summary>
    /// Type 4 packets (spherical XYZ items, 26 bytes) of frames 1..Frames after a leading packet of
    /// the given type with no items. Point p has reflectance 300; even points are multi-return
    /// (bit 14 of the word at 18), odd points are in ROI 1 (bits 9-10).
    /// </summary>
    static IEnumerable<byte[]> SphericalXyzPackets(byte leadingType)
    {
        // The leading packet is a bare 70-byte header with zero items, so it carries nothing but
        // its type; the tests use 5 and 100.
        yield return Packet(70, leadingType, 1, 0, 24);
        for (int f = 1; f <= Frames; f++)
        {
            for (int k = 0; k < 2; k++)
            {
                // Type 4 items are 26 bytes each, so each packet is 70 + 260 = 330 bytes.
                byte[] b = Packet(70, 4, f, 10, 26);
                for (int p = 0; p < 10; p++)
                {
                    int o = 70 + p * 26;
                    BitConverter.GetBytes((float)f).CopyTo(b, o);
                    BitConverter.GetBytes((float)(k * 10 + p)).CopyTo(b, o + 4);
                    BitConverter.GetBytes((float)Math.Sqrt(f * f + (k * 10 + p) * (k * 10 + p))).CopyTo(b, o + 12);
                    // Even p sets bit 14 (16384) and odd p sets bit 9 (512); the export later
                    // shows these as 1 and 0 in column 9.
                    BitConverter.GetBytes((ushort)(p % 2 == 0 ? 1 << 14 : 1 << 9)).CopyTo(b, o + 18);
                    // Reflectance 300 is shifted left by 15 within the 32-bit word at offset 20.
                    BitConverter.GetBytes(300u << 15).CopyTo(b, o + 20);
                }
                yield return b;
            }
        }
    }

    // ---- jobs: packet layouts and captures -----------------------------------------------

    [Theory]
    [InlineData(1)]
    [InlineData(113)]
    public void VlanTaggedCapturePlaysAndSeeks(int linkType)
    {
        Scene.Start();
        // The same type 5 datagrams as Pcap, each one tagged, on either link type.
        Open(Capture("tagged.pcap", linkType, true, Packets(5)));
        Assert.Equal(Frames, Controller.selectedPointCloudFileDetails.PointCloudFrameCount);
        Click("PlayPauseButton");
        Assert.True(Until(() => Shown == 2 && Progress == "[ 2 / 5 ]"), Progress);
        Assert.Equal(PointsPerFrame, Points);
        Seek(4);
        Assert.True(Until(() => Shown == 4 && Progress == "[ 4 / 5 ]"), Progress);
    }

    [Fact]
    public void CaptureEndingInOtherTrafficIsProbed()
    {
        Scene.Start();
        // Another device's traffic before and after the points (17 and 20 frames): the last
        // point-cloud header starts 10 bytes before the file's last 20000 bytes, at the end of the
        // second 20000-byte window that the probe reads back from the end.
        const int lastPacket = 16 + 14 + 20 + 8 + 70 + 240, before = 17 * 1016;
        // Here lastPacket is 368 and before is 17272, so lastMagic is 20667; after comes to 397,
        // the last filler payload to 347 bytes and the file to 40677 bytes, which is lastMagic +
        // 20010.
        int lastMagic = 24 + before + 9 * lastPacket + 16 + 14 + 20 + 8 + 1;
        int after = lastMagic + 20010 - (24 + before + 10 * lastPacket) - 19 * 1016;
        // The capture holds 17 filler records of 1016 bytes, the ten datagrams, 19 more records of
        // 1016 bytes and a last record of after bytes.
        Open(Capture("busy.pcap", 1, false, Packets(5), Enumerable.Repeat(1000 - 34, 17).ToArray(),
            Enumerable.Repeat(1000 - 34, 19).Append(after - 16 - 34).ToArray()));
        Assert.Equal(Frames, Controller.selectedPointCloudFileDetails.PointCloudFrameCount);
    }

    [Fact]
    public void CapturedDatagramsLongerThanTheirPacketAreCut()
    {
        Scene.Start();
        // Type 13 packets, each datagram carrying 2 bytes past the packet's length.
        string path = Capture("padded.pcap", 1, false, Packets(5).Select(p =>
        {
            // Setting type 13 keeps the stride of 24 and the count of 10; the two extra bytes make
            // each datagram 312 bytes against a length field of 310.
            p[38] = 13;
            return p.Concat(new byte[2]).ToArray();
        }));
        // The capture is read through the player's pcap reader directly, without going through the
        // UI.
        byte[][] frames = Player.Pcap_GetBytesFromReadFiles(path).ToArray();
        // Only the first eight of the ten arrays are checked; each one must be cut back to 310
        // bytes and keep its 10 items.
        Assert.All(frames.Take(Frames * 2 - 2), f =>
        {
            Assert.Equal(70 + 10 * 24, f.Length);
            Assert.Equal(10, f[39]);
        });
    }

    [Fact]
    public void LongHeaderSphericalFileAtDoubleSpeedShowsEverySecondFrame()
    {
        Scene.Start();
        string path = NewFile("long.beltarix_pc");
        // The type 1 packets are rewritten with 70-byte headers and joined into one file.
        File.WriteAllBytes(path, Packets(1).SelectMany(LongHeader).ToArray());
        Open(path);
        Click("PlaySpeed2xButton");
        Click("PlayPauseButton");
        HashSet<int> shown = new HashSet<int>();
        // At 2x, the values seen until frame 4 appears must be only 2 and 4.
        Assert.True(Until(() => { shown.Add(Shown); return Shown == 4; }));
        Assert.Equal(new[] { 2, 4 }, shown.OrderBy(n => n));
    }

    [Fact]
    public void SphericalFileAppliesTheRangeCorrection()
    {
        Scene.Start();
        // A correction entry in a static table is set before the file is opened and reset in
        // finally, so the change lasts beyond this test neither on a pass nor on a failure.
        Draverix.Utils.nps_adjustment_[6, 22, 0, 0] = 200;
        try
        {
            Open(Stream("corrected.beltarix_pc", 1));
            Click("PlayPauseButton");
            Assert.True(Until(() => Shown == 2));
            // Point 0 of frame 2 has a radius of 200 cm and angle 0; with the entry set, its x
            // must be 0.5 to three decimals.
            Assert.Equal(0.5f, PointMesh.vertices[0].x, 3);
        }
        finally
        {
            Draverix.Utils.nps_adjustment_[6, 22, 0, 0] = 0;
        }
    }

    [Theory]
    [InlineData(5)]
    [InlineData(100)]
    public void SphericalXyzItemsKeepReflectanceAndMultiReturn(byte leadingType)
    {
        Scene.Start();
        string path = NewFile("items.beltarix_pc");
        File.WriteAllBytes(path, SphericalXyzPackets(leadingType).SelectMany(p => p).ToArray());
        Open(path);
        Click("PlayPauseButton");
        Assert.True(Until(() => Shown == 3));
        Click("PlayPauseButton");
        Assert.Equal(PointsPerFrame, Points);
        Click("OutputSinglePCDButton");
        // The rows after "DATA ascii" are the exported points; column 3 holds reflectance 300, and
        // column 9 holds the multi-return flag, 1 for even p.
        string[] rows = File.ReadAllLines(Directory.GetFiles(Dir, "items_Single_id*.pcd").Single()).SkipWhile(l => l != "DATA ascii").Skip(1).ToArray();
        Assert.Equal(PointsPerFrame, rows.Length);
        for (int p = 0; p < PointsPerFrame; p++)
        {
            string[] columns = rows[p].Split(' ');
            Assert.Equal("300", columns[3]);
            Assert.Equal(p % 2 == 0 ? "1" : "0", columns[9]);
        }
    }

    // ---- CSV and PCD probes and seeks, pacing ----------------------------------------------

    /// <summary>A CSV of the given frame ids, rows (x, p, 0) where x is the id plus shift.</summary>
    static string CsvFrames(string name, IEnumerable<int> ids, int rows = PointsPerFrame, int shift = 0)
    {
        StringBuilder sb = new StringBuilder("x,y,z,frame_id\n");
        foreach (int f in ids)
        {
            for (int p = 0; p < rows; p++)
            {
                // x is the id plus shift, so frame id 0 with shift 1 reads as Shown 1 rather than
                // as the 0 of an empty mesh.
                sb.Append(f + shift).Append(',').Append(p).Append(",0,").Append(f).Append('\n');
            }
        }
        string path = NewFile(name);
        File.WriteAllText(path, sb.ToString());
        return path;
    }

    [Fact]
    public void CsvFilesPlayWhateverTheirFrameIdsAndLength()
    {
        Scene.Start();
        // Ids from 0: frame 0 is a frame of its own.
        Open(CsvFrames("from0.csv", Enumerable.Range(0, Frames), shift: 1));
        Click("PlayPauseButton");
        Assert.True(Until(() => Shown == 1));
        Assert.Equal(PointsPerFrame, Points);
        Assert.True(Until(() => Shown == 2));
        Click("PlayPauseButton");

        // Frame 3 missing: a seek to it ends, and playback goes round from frame 1.
        Open(CsvFrames("gap.csv", new[] { 1, 2, 4, 5 }));
        Seek(3);
        Assert.True(Until(() => Shown == 1));
        Click("PlayPauseButton");

        // A start frame more than 50000 rows in is found and played first.
        Open(CsvFrames("long.csv", Enumerable.Range(1, 7), 9000));
        HashSet<int> shown = new HashSet<int>();
        Seek(7);
        Assert.True(Until(() => { shown.Add(Shown); return Shown == 7; }));
        Click("PlayPauseButton");
        Assert.Equal(9000, Points);
        // Frame 6 never appears, so the seek goes straight to frame 7 instead of playing through
        // the frames before it.
        Assert.DoesNotContain(6, shown);
        Assert.DoesNotContain(Notes, n => n.description.Contains("discontinuous"));

        // A file shorter than 200 bytes, and one without a frame_id column (one frame).
        Open(CsvFrames("short.csv", new[] { 1, 2 }, 2));
        Assert.Equal(2, Controller.selectedPointCloudFileDetails.PointCloudFrameCount);
        string noIds = NewFile("noids.csv");
        // Without a frame_id column, the three rows form one frame whose x of 3 reads as Shown 3.
        File.WriteAllText(noIds, "x,y,z\n3,0,0\n3,1,0\n3,2,0\n");
        Open(noIds);
        Assert.Equal(1, Controller.selectedPointCloudFileDetails.PointCloudFrameCount);
        Click("PlayPauseButton");
        Assert.True(Until(() => Shown == 3 && Points == 3));
    }

    [Fact]
    public void PcdFramesFromZeroPlayApartAndASeekToAMissingFrameEnds()
    {
        Scene.Start();
        foreach (bool binary in new[] { false, true })
        {
            // Frames 0 to 4, first in ASCII and then in binary.
            Open(Pcd(binary ? "from0b.pcd" : "from0.pcd", binary, 0));
            Click("PlayPauseButton");
            Assert.True(Until(() => Points > 0));
            // Frame 0 reads as Shown 0, so the point count is what tells it apart from no mesh at
            // all.
            Assert.Equal((0, PointsPerFrame), (Shown, Points));
            Assert.True(Until(() => Shown == 1));
            Click("PlayPauseButton");
        }

        // Frame 3 missing: a seek to it ends, and playback goes round from frame 1.
        string gap = NewFile("gap.pcd");
        // One point per frame, with POINTS 4 covering frames 1, 2, 4 and 5.
        File.WriteAllText(gap, "FIELDS x y z frame_id\nSIZE 4 4 4 4\nTYPE F F F U\nCOUNT 1 1 1 1\nPOINTS 4\nDATA ascii\n" +
            string.Concat(new[] { 1, 2, 4, 5 }.Select(f => $"{f} 0 0 {f}\n")));
        Open(gap);
        Seek(3);
        Assert.True(Until(() => Shown == 1));
    }

    [Fact]
    public void ShortCsvAndPcdFilesAreProbedWithTheirStartSecond()
    {
        Scene.Start();
        string csv = NewFile("time.csv");
        File.WriteAllText(csv, "x,y,z,timestamp,frame_id\n1,0,0,1700000099.5,1\n2,0,0,1700000099.6,2\n");
        string pcd = NewFile("time.pcd");
        File.WriteAllText(pcd, "FIELDS x y z timestamp frame_id\nSIZE 4 4 4 8 4\nTYPE F F F F U\nCOUNT 1 1 1 1 1\nPOINTS 2\nDATA ascii\n" +
            "1 0 0 1700000099.5 1\n2 0 0 1700000099.6 2\n");
        foreach ((string format, string path) in new[] { ("csv", csv), ("pcd", pcd) })
        {
            // GetLocalFileMsg probes a file without opening it; timesStamp keeps the whole seconds
            // of the first timestamp, 1700000099 for 1700000099.5, not the rounded 1700000100.
            Draverix.LocalFileMsg msg = Player.GetLocalFileMsg(format, path);
            Assert.Equal(2, msg.frames);
            Assert.Equal(1700000099UL, msg.timesStamp);
        }
        Open(pcd);
        Click("PlayPauseButton");
        Assert.True(Until(() => Shown == 2));
    }

    /// <summary>ASCII PCD of frame f: points (f, p, 0), ROI on odd p, reflectance 10 + p, intensity 100 + p.</summary>
    static string RoiPcd(string name, int f)
    {
        StringBuilder sb = new StringBuilder("FIELDS x y z reflectance intensity roi timestamp frame_id\nSIZE 4 4 4 2 2 1 8 4\n" +
            "TYPE F F F U U U F U\nCOUNT 1 1 1 1 1 1 1 1\nPOINTS " + PointsPerFrame + "\nDATA ascii\n");
        for (int p = 0; p < PointsPerFrame; p++)
        {
            // For point p of frame f the row is "f p 0 10+p 100+p p%2 timestamp f".
            sb.Append(string.Format(CultureInfo.InvariantCulture, "{0} {1} 0 {2} {3} {4} {5} {0}\n", f, p, 10 + p, 100 + p, p % 2, Seconds(f)));
        }
        string path = NewFile(name);
        File.WriteAllText(path, sb.ToString());
        return path;
    }

    [Fact]
    public void RoiAndOtherPointsKeepTheirOwnReflectanceAndIntensity()
    {
        Scene.Start();
        // ROI mode is switched on before any file is opened, and each run is checked for the split
        // into an ROI set and the other points.
        Player.falcon_roi_mode = true;
        // The same checks run once with a single file and once with two files.
        foreach (string[] files in new[] { new[] { RoiPcd("roi.pcd", 1) }, new[] { RoiPcd("roi1.pcd", 1), RoiPcd("roi2.pcd", 2) } })
        {
            Open(files);
            Click("PlayPauseButton");
            // The wait lasts until the ROI set (0, 1) holds half the points, the odd p.
            Assert.True(Until(() => Shown == 1 && MeshesManager.Instance.GetPointInfo(0, 1).Count == PointsPerFrame / 2));
            Click("PlayPauseButton");
            foreach (PointMeshInfo set in new[] { MeshesManager.Instance.GetPointInfo(0, 0), MeshesManager.Instance.GetPointInfo(0, 1) })
            {
                Assert.Equal(PointsPerFrame / 2, set.Count);
                for (int i = 0; i < set.Count; i++)
                {
                    // Each point's y equals its p, which gives the expected reflectance 10 + p,
                    // intensity 100 + p and roi p % 2.
                    int p = (int)set.Positions[i].y;
                    Assert.Equal((10 + p, 100 + p, p % 2), (set.Reflectance[i], set.Intensity[i], set.Roi[i]));
                }
            }
        }
    }

    [Fact]
    public void SeveralPcdFilesDeductTheTimeFramesTake()
    {
        Scene.Start();
        Open(Pcd("slow1.pcd", false, 1, 1), Pcd("slow2.pcd", false, 2, 1), Pcd("slow3.pcd", false, 3, 1));
        Click("PlayPauseButton");
        // Each engine frame lasts 150 ms of wall time, more than the 0.1 s between the files, so no
        // file waits (the wait would be some 6 frames each).
        int frames = 0;
        // Each engine frame comes after 150 ms of wall time; the loop gives up after 60 frames.
        while (Progress != "[ 3 / 3 ]" && frames < 60)
        {
            System.Threading.Thread.Sleep(150);
            Scene.Frames(1);
            frames++;
        }
        // There are two gaps of 0.1 s before the third file; six frames of 150 ms are 0.9 s, so
        // reaching 3/3 within that bound leaves no room for the waits.
        Assert.InRange(frames, 1, 6);
    }

    [Theory]
    [InlineData("seek.beltarix_pc_xyz", 6)]
    [InlineData("seek.beltarix_pc", 1)]
    public void DoubleSpeedShowsTheFrameSoughtInTheMiddleOfAStream(string name, byte type)
    {
        Scene.Start();
        Open(Stream(name, type));
        Click("PlaySpeed2xButton");
        // The seek happens at 2x without pressing play, to odd frame 3, which 2x playback would
        // skip; the sought frame must still appear with all its points.
        Seek(3);
        Assert.True(Until(() => Shown == 3 && Progress == "[ 3 / 5 ]"), Shown + " " + Progress);
        Assert.Equal(PointsPerFrame, Points);
    }

    /// <summary>Binary PCD of big frames 1 ms apart: point p of frame n is (n, p / 100, 0).</summary>
    static string BigPcd(string name, int frames, int points)
    {
        string path = NewFile(name);
        using BinaryWriter w = new BinaryWriter(File.Create(path));
        // Each record is 24 bytes: three floats, a double timestamp and a uint frame_id.
        w.Write(Encoding.ASCII.GetBytes($"FIELDS x y z timestamp frame_id\nSIZE 4 4 4 8 4\nTYPE F F F F U\nCOUNT 1 1 1 1 1\nPOINTS {frames * points}\nDATA binary\n"));
        for (int f = 1; f <= frames; f++)
        {
            for (int p = 0; p < points; p++)
            {
                // y is p / 100, so point 0 stays at (f, 0, 0) and Shown still reads f; timestamps
                // are 1 ms apart.
                w.Write((float)f); w.Write(p / 100f); w.Write(0f); w.Write(1700000000 + f * 0.001); w.Write((uint)f);
            }
        }
        return path;
    }

    /// <summary>Engine frames (1/60 s of game time each) until the label reads progress.</summary>
    static int FramesUntil(string progress)
    {
        int frames = 0;
        // The cap of 600 frames is 10 s at 60 per second; a return of 600 falls outside every
        // range these tests assert.
        while (Progress != progress && frames < 600)
        {
            Scene.Frames(1);
            frames++;
        }
        return frames;
    }

    [Fact]
    public void OneAndAHalfSpeedSkipsFramesAndTheirWaitsAndDeductsLoadingTime()
    {
        Scene.Start();
        // Ten frames 0.1 s apart: nine gaps take 54 engine frames at 1x, some 36 at 1.5x.
        Open(Pcd("pace.pcd", true, 1, 10));
        // The speed is set to 1.5 through Player_ChangePlaySpeed rather than by a button click.
        Controller.Player_ChangePlaySpeed(1.5f);
        Click("PlayPauseButton");
        // Nine gaps total 0.9 s, which is 0.6 s or 36 frames at 1.5x; the bound of 45 still
        // rejects the 54 frames of 1x.
        Assert.InRange(FramesUntil("[ 10 / 10 ]"), 1, 45);
        Click("PlayPauseButton");

        // Frames of 10000 points 1 ms apart: loading one takes longer than the gap, so none waits.
        Open(BigPcd("big.pcd", 12, 10000));
        Controller.Player_ChangePlaySpeed(1.5f);
        Click("PlayPauseButton");
        // Eleven gaps of 1 ms each should cost no waiting, so the label must reach 12/12 within 2
        // engine frames.
        Assert.InRange(FramesUntil("[ 12 / 12 ]"), 0, 2);
    }

    [Fact]
    public void ExportedPcdKeepsElongationWholeAndMicrosecondTimestampsExact()
    {
        Scene.Start();
        string path = NewFile("us.pcd");
        // Elongation is a one-byte unsigned field, and the timestamps are 16-digit integers in
        // microseconds.
        File.WriteAllText(path, "FIELDS x y z elongation timestamp frame_id\nSIZE 4 4 4 1 8 4\nTYPE F F F U F U\nCOUNT 1 1 1 1 1 1\nPOINTS 2\nDATA ascii\n" +
            "1 0 0 3 1700000000100001 1\n2 0 0 3 1700000000200001 2\n");
        Open(path);
        Click("PlayPauseButton");
        Assert.True(Until(() => Shown == 1));
        Click("PlayPauseButton");
        Click("OutputSinglePCDButton");
        string[] point = File.ReadAllLines(Directory.GetFiles(Dir, "us_Single_id*.pcd").Single()).Last().Split(' ');
        // Column 12 must hold the elongation as "3", and column 13 the first timestamp with five
        // decimals and its last digit intact.
        Assert.Equal(("3", "1700000000100001.00000"), (point[12], point[13]));
    }
}
