// J04, J05, J24, J25, J26: live LiDARs through the SDK stand-in and the LiDAR stand-in (stubs/Peers)
// on loopback, as a user drives them in the host's scene: addresses typed, switches clicked,
// recording, the password, ground repair, the WebSocket source.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BestHTTP.Examples.Websockets;
using Michsky.UI.Shift;
using Peers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A shorthand for the scene's GlobalRef singleton; as an expression-bodied property it is read
/// again on every use, so it follows whatever instance is current after Scene.Start or
/// Scene.Restart.
/// </summary>
public class LiveTests
{
    static GlobalRef Ref => GlobalRef.Instance;

    /// <summary>
    /// Counts the vertices drawn for a topic's mesh in slot 0, and a missing mesh counts as 0, so
    /// tests can poll it before any frame arrives. In these tests topic 101 is LiDAR A, 105 is the
    /// topic typed for LiDAR B, and 0 is the local-file player.
    /// </summary>
    static int Points(int topic)
    {
        Mesh mesh = MeshesManager.Instance.GetMesh(topic, 0);
        return mesh == null ? 0 : mesh.vertexCount;
    }

    /// <summary>
    /// Reads the universal notification's description; tests compare it right after an action with
    /// the text that action is expected to raise.
    /// </summary>
    static string LastNotification => Ref.UniversalNotification.description;

    /// <summary>
    /// Invokes the named object's button handler directly, so it runs at once without pointer
    /// input; it throws if the name is not found in the scene or the object has no Button.
    /// </summary>
    static void Click(string name)
    {
        GameObject.Find(name).GetComponent<Button>().onClick.Invoke();
    }

    static SwitchManager Switch(string name) => GameObject.Find(name).GetComponent<SwitchManager>();

    /// <summary>
    /// A state icon is read from its children: child 1 active and child 0 inactive means connected,
    /// and any other mix, including both active, counts as not connected.
    /// </summary>
    static bool Connected(Transform stateIcon) => stateIcon.GetChild(1).gameObject.activeSelf && !stateIcon.GetChild(0).gameObject.activeSelf;

    /// <summary>Starts the scene and connects LiDAR A to the stand-in from the main network panel.</summary>
    static void ConnectA(LidarPeer lidar)
    {
        // The same typed fields and switch are used later for the WebSocket source, so the order
        // here is start, then address, then port, then the switch.
        Scene.Start();
        Scene.Type(Ref.LiDARIPInputField, "127.0.0.1");
        Scene.Type(Ref.LiDARPortInputField, lidar.Port.ToString());
        // The switch toggles, so a second AnimateSwitch on it later disconnects, and the tests
        // rely on that pairing.
        Ref.NetSwitch.AnimateSwitch();
        // Waits with Scene.Until's default timeout until topic 101 holds exactly one full frame of
        // LidarPeer.PointsPerFrame vertices.
        Assert.True(Scene.Until(() => Points(101) == LidarPeer.PointsPerFrame), "frames of LiDAR A drawn");
    }

    [Fact]
    public void LidarAConnectsDrawsItsFramesAndDisconnectClears()
    {
        using LidarPeer lidar = new LidarPeer(0);
        // The using declaration disposes the peer only after the finally has quit the scene, so
        // the scene drops its connection before the peer stops.
        try
        {
            ConnectA(lidar);
            // Straight ahead (scan line 13, index 600) the beam meets the wall 40 m away.
            PointMeshInfo frame = MeshesManager.Instance.GetPointInfo(101, 0);
            int ahead = Enumerable.Range(0, frame.Count).First(i => frame.ScanId[i] == 13 && frame.ScanIdx[i] == 600);
            // With precision 1 both values are rounded to one decimal place, so a depth of 39.96
            // passes and 39.94 fails.
            Assert.Equal(40f, frame.Positions[ahead].z, 1);
            Assert.Equal(0f, frame.Positions[ahead].x, 1);
            // By the time one frame is drawn, the received counter must be above 24 frames' worth
            // of points, while the processed counter only has to have moved.
            Assert.True(DataMonitor.Instance.Overall_FrameReceived > LidarPeer.PointsPerFrame * 24);
            Assert.True(DataMonitor.Instance.Overall_FrameProcessed > 0);
            Assert.True(ws_script.Instance.ConnectedInfo.activeSelf);
            Assert.True(Connected(UDPClient.Instance.LiDARAState));

            // This second toggle of the same switch disconnects, and two frames later the mesh
            // must be empty and the icon must show disconnected.
            Ref.NetSwitch.AnimateSwitch();
            Scene.Frames(2);
            Assert.Equal(0, Points(101));
            Assert.False(Connected(UDPClient.Instance.LiDARAState));
            // The peer must see its stream client leave within 2 seconds, which checks that the
            // disconnect reaches the socket and not just the UI.
            Assert.True(Scene.Until(() => lidar.StreamClients == 0, 2));
        }
        finally
        {
            Scene.Quit();
        }
    }

    [Fact]
    public void LidarBStreamsAtTheSameTimeAndTheAddressesAreKept()
    {
        using LidarPeer a = new LidarPeer(0), b = new LidarPeer(0);
        Scene.Start();
        try
        {
            // The fusion panel: B's block is opened, both addresses typed, both switches clicked.
            Click("LiDARBBlockButton");
            Scene.Type(Ref.LiDARIP_A, "127.0.0.1");
            Scene.Type(Ref.LiDARPort_A, a.Port.ToString());
            Scene.Type(Ref.LiDARIP_B, "127.0.0.1");
            Scene.Type(Ref.LiDARPort_B, b.Port.ToString());
            // B is given topic 105 so the two LiDARs draw into separate meshes, which lets the
            // wait below tell them apart.
            Scene.Type(GameObject.Find("LiDARBTopic").GetComponent<TMP_InputField>(), "105");
            // The limit typed for A must come back as the UpperLimit of topic 101's point info, as
            // checked a few lines down.
            Scene.Type(GameObject.Find("LiDARALimit").GetComponent<TMP_InputField>(), "4096");
            Switch("NetSwitchA").AnimateSwitch();
            Switch("NetSwitchB").AnimateSwitch();
            Assert.True(Scene.Until(() => Points(101) == LidarPeer.PointsPerFrame && Points(105) == LidarPeer.PointsPerFrame));
            Assert.Equal(4096, MeshesManager.Instance.GetPointInfo(101, 0).UpperLimit);
            // Exactly one stream client on each peer shows that each switch opened its own
            // connection.
            Assert.Equal(1, a.StreamClients);
            Assert.Equal(1, b.StreamClients);
            UDPClient udp = UDPClient.Instance;
            Assert.True(Connected(udp.LiDARAState) && Connected(udp.LiDARBState));
            // C and D were never switched on, so their icons must stay disconnected.
            Assert.False(Connected(udp.LiDARCState) || Connected(udp.LiDARDState));
        }
        finally
        {
            Scene.Quit();
        }
        // After Quit, Restart reloads the scene, and B's block is opened again before its fields
        // are read. The ports must come back from the saved settings, both in the input fields and
        // in UDPClient's message for B.
        Scene.Restart();
        Click("LiDARBBlockButton");
        Assert.Equal(a.Port.ToString(), Ref.LiDARPort_A.text);
        Assert.Equal(b.Port.ToString(), Ref.LiDARPort_B.text);
        Assert.Equal(b.Port.ToString(), UDPClient.Instance.lidarBMsg.LidarPort);
    }

    [Fact]
    public void PauseDropsTheFrames()
    {
        using LidarPeer lidar = new LidarPeer(0);
        try
        {
            ConnectA(lidar);
            Click("PauseButton");
            // A predicate that is never true makes Scene.Until just run the scene for 0.5 seconds
            // and return false, so a frame already in flight can land before the frame id is
            // taken.
            Scene.Until(() => false, 0.5);
            int frame = PointCloud.Instance.CurrentFramePMI.FrameId;
            long sent = lidar.FramesSent;
            // The result is ignored; the wait only gives the peer time to send at least four more
            // frames, and the shown id must still not move, so frames arrive but are dropped while
            // paused.
            Scene.Until(() => lidar.FramesSent > sent + 3, 2);
            Assert.Equal(frame, PointCloud.Instance.CurrentFramePMI.FrameId);

            // A second click resumes, and a new frame id within 3 seconds shows that the pause
            // button toggles.
            Click("PauseButton");
            Assert.True(Scene.Until(() => PointCloud.Instance.CurrentFramePMI.FrameId != frame, 3));
        }
        finally
        {
            Scene.Quit();
        }
    }

    [Fact]
    public void BadAddressesShowTheirNotifications()
    {
        Scene.Start();
        try
        {
            // 300 is beyond the 0–255 range of an IPv4 octet; the notification is checked right
            // after typing, so validation runs on input and not on connect.
            Scene.Type(Ref.LiDARIP_A, "127.0.0.300");
            Assert.Equal("LiDAR A IP Invalid", LastNotification);
            // 70000 is above the largest port number, 65535.
            Scene.Type(Ref.LiDARPort_A, "70000");
            Assert.Equal("LiDAR A Port Invalid", LastNotification);

            // A port where no LiDAR answers: the SDK gets no model.
            int port;
            using (LidarPeer gone = new LidarPeer(0))
            {
                // Only the port number outlives the block; once the peer is disposed, nothing
                // listens there.
                port = gone.Port;
            }
            Scene.Type(Ref.LiDARIP_A, "127.0.0.1");
            Scene.Type(Ref.LiDARPort_A, port.ToString());
            Switch("NetSwitchA").AnimateSwitch();
            // The last notification is passed as the failure message, so a failure shows which
            // text appeared instead of the port warning.
            Assert.True(Scene.Until(() => LastNotification == "Please Check the port", 3), LastNotification);
            Assert.False(ws_script.Instance.ConnectedInfo.activeSelf);
        }
        finally
        {
            Scene.Quit();
        }
    }

    [Fact]
    public void GroundRepairChangesTheLivePointsWhileOn()
    {
        using LidarPeer lidar = new LidarPeer(0);
        try
        {
            ConnectA(lidar);
            // The raw vertices are taken before the command, to be compared with a later frame
            // drawn while the repair is on.
            Vector3[] raw = MeshesManager.Instance.GetMesh(101, 0).vertices.ToArray();
            CommandTerminal.Terminal.SubmitLine("Set_RELOptimization");
            int frame = PointCloud.Instance.CurrentFramePMI.FrameId;
            // The wait requires a frame id at least two past the one current at submit, so the
            // compared frame was produced with the repair on and not one already in flight, and it
            // must be a full frame.
            Assert.True(Scene.Until(() => PointCloud.Instance.CurrentFramePMI.FrameId > frame + 1 && Points(101) == LidarPeer.PointsPerFrame));
            Vector3[] repaired = MeshesManager.Instance.GetMesh(101, 0).vertices.ToArray();
            // At least one point must move in x or z.
            Assert.Contains(Enumerable.Range(0, raw.Length), i => repaired[i].x != raw[i].x || repaired[i].z != raw[i].z);
            // Every height must stay exactly the same, so the repair acts only in the horizontal
            // plane. Both arrays are indexed by raw.Length because both frames are full frames.
            Assert.All(Enumerable.Range(0, raw.Length), i => Assert.Equal(raw[i].y, repaired[i].y));
        }
        finally
        {
            Scene.Quit();
        }
    }

    [Fact]
    public void GroundRepairJudgesOnlyPointsWithBothNeighbourLines()
    {
        Scene.Start();
        // A wall 20 m ahead whose scan lines come in pairs with a gap between them, a strip of ground
        // on every line in front of it (a little noise in depth on both), and point 0 far off.
        List<float> xyzr = new List<float> { 0, 0, 100, 100 };
        List<int> extra = new List<int> { 0, 0, 0, 0 };
        for (int i = 0; i < 60; i++)
        {
            for (int j = 0; j < 1200; j++)
            {
                bool ground = j >= 560 && j < 640;
                if (ground || i % 4 == 1 || i % 4 == 2)
                {
                    xyzr.AddRange(new[] { (j - 600) * 0.01f, ground ? 0 : 1.8f * i / 60, (ground ? 2 + 0.5f * i : 20) + j % 3 * 0.01f, 0 });
                    extra.AddRange(new[] { 0, i, j, 0 });
                }
            }
        }
        float[] points = xyzr.ToArray();

        // Optimization rewrites the points array in place for points.Length / 4 points, while the
        // xyzr list keeps the original values to compare with.
        DataOptimization.Instance.Optimization(points, extra.ToArray(), points.Length / 4);

        int[] changed = Enumerable.Range(0, points.Length / 4).Where(k => points[k * 4] != xyzr[k * 4] || points[k * 4 + 2] != xyzr[k * 4 + 2]).ToArray();
        Assert.NotEmpty(changed);
        Assert.All(changed, k => Assert.InRange(extra[k * 4 + 2], 560, 639));
    }

    /// <summary>
    /// Open the recording and play it: its first full frame holds the points shown live.
    /// </summary>
    static void PlaysBackAs(string file, Vector3[] live)
    {
        // Queues the path that the file browser returns on its next pick, so opening the local
        // file needs no dialog.
        Crosstales.FB.FileBrowser.EnqueuePick(file);
        LocalDataController.Instance.UI_OpenLocalFile();
        // One frame lets the file open before play is pressed.
        Scene.Frames(1);
        lordalio.LocalDataPlayer.Instance.Player_PlayPause();
        // Playback draws on topic 0, and the wait allows 5 seconds for a full frame.
        Assert.True(Scene.Until(() => Points(0) == LidarPeer.PointsPerFrame, 5));
        // All vertices must match the live frame exactly, with no tolerance.
        Assert.Equal(live, MeshesManager.Instance.GetMesh(0, 0).vertices);
    }

    [Theory]
    [InlineData(-1, "beltarix_pc", 2)] // the format shown at start, as a new user leaves it
    [InlineData(1, "beltarix_pc_xyz", 1)]
    public void SdkRecordingPlaysBackWithTheSamePoints(int formatItem, string extension, int seconds)
    {
        using LidarPeer lidar = new LidarPeer(0);
        // The expected file name joins the typed name with the extension of the chosen format;
        // path item 1 is expected to write it under streaming assets, and the finally deletes it.
        string file = Path.Combine(Application.streamingAssetsPath, "live-test-recording." + extension);
        try
        {
            ConnectA(lidar);
            Vector3[] live = MeshesManager.Instance.GetMesh(101, 0).vertices.ToArray();
            LidarController lc = LidarController.Instance;
            // A negative item leaves the format dropdown untouched, as the first InlineData does.
            if (formatItem >= 0)
            {
                lc.SDKSaveFormatDropdown.GetComponent<Michsky.UI.ModernUIPack.CustomDropdown>().dropdownItems[formatItem].OnItemSelection.Invoke();
            }
            lc.FilePathDropdown.dropdownItems[1].OnItemSelection.Invoke();
            Scene.Type(lc.RecordUnitIPF, seconds.ToString());
            Scene.Type(lc.FileNameIPF, "live-test-recording");
            lc.RecordButton.GetComponent<Button>().onClick.Invoke();
            // fs_recordData becomes non-null when recording starts and null again when it ends, so
            // the test waits for both edges.
            Assert.True(Scene.Until(() => UDPClient.Instance.fs_recordData != null, 2));
            float started = Time.time;
            Assert.True(Scene.Until(() => UDPClient.Instance.fs_recordData == null, seconds + 5));
            // The recording must last the typed seconds within −0.1 to +0.2 s; for 2 seconds that
            // is 1.9 to 2.2 s.
            Assert.InRange(Time.time - started, seconds - 0.1f, seconds + 0.2f);
            // The live stream is switched off before the file is played.
            Ref.NetSwitch.AnimateSwitch();

            PlaysBackAs(file, live);
        }
        finally
        {
            Scene.Quit();
            File.Delete(file);
        }
    }

    [Fact]
    public void PcapRecordingAsksForThePasswordAndPlaysBack()
    {
        // sudo accepts any password here because CI runs as root; no real password is used.
        using LidarPeer lidar = new LidarPeer(0);
        string file = Path.Combine(Application.streamingAssetsPath, "live-test-capture.pcap");
        try
        {
            ConnectA(lidar);
            LidarController lc = LidarController.Instance;
            // Dropdown item 2 is the pcap format here; its first record click only opens the
            // password window, child 8 of the modal group.
            lc.SDKSaveFormatDropdown.GetComponent<Michsky.UI.ModernUIPack.CustomDropdown>().dropdownItems[2].OnItemSelection.Invoke();
            lc.FilePathDropdown.dropdownItems[1].OnItemSelection.Invoke();
            Scene.Type(lc.RecordUnitIPF, "1");
            Scene.Type(lc.FileNameIPF, "live-test-capture");
            Button record = lc.RecordButton.GetComponent<Button>();
            record.onClick.Invoke();
            ModalWindowManager passwordWindow = Ref.ModalWindowsGroups.GetChild(8).GetComponent<ModalWindowManager>();
            Assert.True(passwordWindow.isOn);

            Scene.Type(Ref.PWInputField, "not-a-real-password");
            Click("ShowPassword");
            // Show switches the input to plain text, so its text component reads back the typed
            // password; Hide turns masking back on before Confirm.
            Assert.Equal("not-a-real-password", Ref.PWInputField.textComponent.text);
            Click("HidePassword");
            Click("Confirm");
            Assert.False(passwordWindow.isOn);
            // Confirm closes the window and leaves no "rootpwd" key in PlayerPrefs.
            Assert.False(PlayerPrefs.HasKey("rootpwd"));

            // The second click starts the capture process; lc.recordPcap.p is non-null while it
            // runs and must return to null within 6 seconds.
            record.onClick.Invoke();
            Assert.NotNull(lc.recordPcap.p);
            Assert.True(Scene.Until(() => lc.recordPcap.p == null, 6));
            // Unlike the SDK test, the live vertices are taken after the capture has ended.
            Vector3[] live = MeshesManager.Instance.GetMesh(101, 0).vertices.ToArray();
            Ref.NetSwitch.AnimateSwitch();
            PlaysBackAs(file, live);
        }
        finally
        {
            Scene.Quit();
            File.Delete(file);
        }
    }

    [Fact]
    public void WebSocketSourceDrawsPausesAndReconnectsToANewPort()
    {
        using LidarPeer first = new LidarPeer(0), second = new LidarPeer(0);
        Scene.Start();
        try
        {
            // PreviousClick on the net type selector switches the source to WebSocket, and the
            // flag below confirms it.
            GameObject.Find("NetTypeSelector").GetComponent<HorizontalSelector>().PreviousClick();
            Assert.True(Global.Instance.isWebSocketConnectLidar);
            Scene.Type(Ref.LiDARIPInputField, "127.0.0.1");
            Scene.Type(Ref.LiDARPortInputField, first.Port.ToString());
            Ref.NetSwitch.AnimateSwitch();
            Assert.True(Scene.Until(() => Points(101) == LidarPeer.PointsPerFrame));
            Assert.True(ws_script.Instance.connected);
            Assert.Equal(1, first.StreamClients);

            // PointsPlayPause toggles. After a 0.5 s settle the frame id is taken and must not
            // move over a further 0.5 s, and the second call must make it move again.
            Global.Instance.PointsPlayPause();
            Scene.Until(() => false, 0.5);
            int frame = PointCloud.Instance.CurrentFramePMI.FrameId;
            Scene.Until(() => false, 0.5);
            Assert.Equal(frame, PointCloud.Instance.CurrentFramePMI.FrameId);
            Global.Instance.PointsPlayPause();
            Assert.True(Scene.Until(() => PointCloud.Instance.CurrentFramePMI.FrameId != frame, 3));

            // A blank address is ignored.
            string shown = LastNotification;
            // A single space neither replaces the stored ip nor raises a new notification.
            Scene.Type(Ref.LiDARIPInputField, " ");
            Assert.Equal("127.0.0.1", ws_script.Instance.ip);
            Assert.Equal(shown, LastNotification);

            // Another port: the connect-or-reconnect button moves the stream there.
            Scene.Type(Ref.LiDARIPInputField, "127.0.0.1");
            Scene.Type(Ref.LiDARPortInputField, second.Port.ToString());
            // The new port only takes effect through the reconnect call; the wait checks that the
            // stream moved, with one client on the second peer and none on the first.
            Global.Instance.Advanced_ConnectOrReconnect();
            Assert.True(Scene.Until(() => second.StreamClients == 1 && first.StreamClients == 0, 5));
            frame = PointCloud.Instance.CurrentFramePMI.FrameId;
            // A new full frame must then arrive from the second peer.
            Assert.True(Scene.Until(() => PointCloud.Instance.CurrentFramePMI.FrameId != frame && Points(101) == LidarPeer.PointsPerFrame));
        }
        finally
        {
            Scene.Quit();
        }
        Scene.Restart();
        // After the restart the port is kept, as a string, on ws_script.
        Assert.Equal(second.Port.ToString(), ws_script.Instance.port);
    }

    /// <summary>
    /// A packet of points already in XYZ (item type 0x06, or the compact 0x04), point i at (i, 0, z)
    /// with scan index i and reflectance refl.
    /// </summary>
    static byte[] XyzPacket(byte type, int frame, int count, float z, int refl)
    {
        // Each point takes 28 bytes in the compact type 0x04 and 40 in the others, after a 70-byte
        // header, so 50 points of type 0x06 make 70 + 2000 = 2070 bytes.
        int stride = type == 0x04 ? 28 : 40;
        byte[] p = new byte[70 + count * stride];
        BitConverter.TryWriteBytes(new Span<byte>(p, 0, 2), (ushort)0x176A);
        // The total packet length goes at offset 10 and the frame id as 64 bits at offset 26.
        BitConverter.TryWriteBytes(new Span<byte>(p, 10, 4), (uint)p.Length);
        BitConverter.TryWriteBytes(new Span<byte>(p, 26, 8), (ulong)frame);
        p[38] = type;
        // The point count is stored in a single byte, so count must stay at 255 or below.
        p[39] = (byte)count;
        BitConverter.TryWriteBytes(new Span<byte>(p, 42, 2), (ushort)stride);
        p[48] = 0x02;
        for (int i = 0; i < count; i++)
        {
            int o = 70 + i * stride;
            // Each point's x is at o and z at o + 8, and y is left at zero.
            BitConverter.TryWriteBytes(new Span<byte>(p, o, 4), (float)i);
            BitConverter.TryWriteBytes(new Span<byte>(p, o + 8, 4), z);
            if (type == 0x04)
            {
                // Compact points pack the reflectance from bit 15 and the scan index from bit 1:
                // reflectance 300 and index 3 give 300·32768 + 6 = 9830406, and 300 sets bit 8 of
                // the reflectance, bit 23 of the word.
                BitConverter.TryWriteBytes(new Span<byte>(p, o + 20, 4), (uint)(refl << 15 | i << 1));
            }
            else
            {
                // The full type keeps a 16-bit scan index at o + 20 and a 16-bit reflectance at o
                // + 30.
                BitConverter.TryWriteBytes(new Span<byte>(p, o + 20, 2), (ushort)i);
                BitConverter.TryWriteBytes(new Span<byte>(p, o + 30, 2), (ushort)refl);
            }
        }
        return p;
    }

    [Fact]
    public void AverageFramePacketsKeepTheirPointsAndCompactReflectanceItsNinthBit()
    {
        Scene.Start();
        UDPClient udp = UDPClient.Instance;
        // Averaging is switched on before any packet is fed, so every packet goes through that
        // path.
        udp.useAverageFramePointPos = true;
        try
        {
            // Frame 1 in two packets, then frame 2 in the compact type with a reflectance above 255.
            udp.WebSocketPacket(XyzPacket(0x06, 1, 50, 5f, 10));
            udp.WebSocketPacket(XyzPacket(0x06, 1, 50, 6f, 10));
            udp.WebSocketPacket(XyzPacket(0x04, 2, 50, 7f, 300));
            // Frame 1 is awaited after a packet of frame 2 has already been fed.
            Assert.True(Scene.Until(() => PointCloud.Instance.CurrentFramePMI?.FrameId == 1, 3));
            PointMeshInfo frame = MeshesManager.Instance.GetPointInfo(101, 0);
            // Both packets of frame 1 keep all their points: 100 in total, with point 49 from the
            // first packet at z 5 and point 50 from the second at z 6.
            Assert.Equal(100, frame.Count);
            Assert.Equal(new[] { 5f, 6f }, new[] { frame.Positions[49].z, frame.Positions[50].z });

            // A packet of frame 3 is fed so that frame 2 is shown, and all 50 of its reflectances
            // must read 300, which keeps bit 8 through the compact unpacking.
            udp.WebSocketPacket(XyzPacket(0x06, 3, 50, 8f, 10));
            Assert.True(Scene.Until(() => PointCloud.Instance.CurrentFramePMI.FrameId == 2, 3));
            Assert.Equal(Enumerable.Repeat(300, 50), frame.Reflectance.Take(50));
        }
        finally
        {
            Scene.Quit();
        }
    }

    [Fact]
    public void WebSourceAddressAndBufferAreApplied()
    {
        Scene.Start();
        Scene.Type(Ref.ZalvitixIPInputField, "127.0.0.1");
        Scene.Type(Ref.ZalvitixPortInputField, "8021");
        // Typing the port stores it as a string on WebSocket_Zalvitix at once.
        Assert.Equal("8021", Ref.WebSocket_Zalvitix.Port);
        Scene.Type(Ref.PointCloudBufferInputField, "64");
        // The buffer field is in megabytes: 64 gives 64·1024·1024 = 67108864 bytes.
        Assert.Equal(64 * 1024 * 1024, ws_script.Instance.maxBufferSize);
        Scene.Quit();
        Scene.Restart();
        // After Quit and Restart the port is restored both on the component and in its input
        // field.
        Assert.Equal("8021", Ref.WebSocket_Zalvitix.Port);
        Assert.Equal("8021", Ref.ZalvitixPortInputField.text);
    }
}
