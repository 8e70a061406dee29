// J06: controlling the LiDAR over HTTP (LidarController) against the LiDAR stand-in on loopback.
using System;
using System.IO;
using System.Linq;
using BestHTTP.Examples.Websockets;
using Peers;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts a fresh scene against its own LidarPeer, constructed with port 0, whose actual
/// port is read back through Port.
/// </summary>
public class LidarControlTests
{
    // A fresh scene whose LiDAR A address and command-tool port point at the stand-in.
    static LidarController Start(LidarPeer peer)
    {
        Scene.Start(false, "LiDARAIP_Port=127.0.0.1:" + peer.Port, "Language=1");
        LidarController lc = LidarController.Instance;
        lc.SourceLiDARPort.text = peer.Port.ToString();
        return lc;
    }

    /// <summary>
    /// Tests read this right after a call, without waiting, so the notification is set within that
    /// call.
    /// </summary>
    static string Notification => GlobalRef.Instance.UniversalNotification.description;

    [Fact]
    public void ReadingTheStateFillsTheDropdownsAndRoi()
    {
        using LidarPeer peer = new LidarPeer(0) { Mode = 5, RoiH = 10, RoiV = -2 };
        // Values holds device parameters as strings under their keys.
        peer.Values["reflectance_mode"] = "2";
        peer.Values["return_mode"] = "3";
        LidarController lc = Start(peer);

        lc.CheckAndUpdateOnceLidarState();

        // The read goes over the network, so the test waits for the V angle field to be filled
        // before checking the other fields.
        Assert.True(Scene.Until(() => lc.V_Angle_IPF.text != ""));
        Assert.Equal("Calibration", lc.WorkModeDropdown.selectedText.text);
        Assert.Equal("Reflectivity", lc.ReflectanceDropdown.selectedText.text);
        Assert.Equal("Strongest & Furthest", lc.ReturnModeDropdown.selectedText.text);
        // ROI angles are shown with two decimals: 10 gives "10.00" and -2 gives "-2.00".
        Assert.Equal("10.00", lc.H_Angle_IPF.text);
        Assert.Equal("-2.00", lc.V_Angle_IPF.text);
        Assert.True(lc.NowConnectingLidar);
    }

    [Fact]
    public void ReadingTheStateAgainOnReconnectShowsTheChangedModes()
    {
        using LidarPeer peer = new LidarPeer(0) { Mode = 3, RoiH = 1, RoiV = 1 };
        peer.Values["reflectance_mode"] = "2";
        peer.Values["return_mode"] = "1";
        LidarController lc = Start(peer);
        // The scene is quit in finally, so it closes even when an assertion fails.
        try
        {
            // Turning the net switch on connects; the wait needs both the V angle and the
            // reflectance check flag.
            GlobalRef.Instance.NetSwitch.AnimateSwitch();
            Assert.True(Scene.Until(() => lc.V_Angle_IPF.text == "1.00" && ws_script.Instance.ConnectionReflectanceCheck));
            // Ten more frames before the dropdowns are read.
            Scene.Frames(10);
            Assert.Equal("Reflectivity", lc.ReflectanceDropdown.selectedText.text);
            Assert.Equal("Single", lc.ReturnModeDropdown.selectedText.text);

            // The switch goes off, then on again after the device values change, so the second
            // connection must read the state anew.
            GlobalRef.Instance.NetSwitch.AnimateSwitch();
            Scene.Frames(2);
            peer.Mode = 4;
            peer.RoiV = 2;
            peer.Values["reflectance_mode"] = "1";
            peer.Values["return_mode"] = "3";
            GlobalRef.Instance.NetSwitch.AnimateSwitch();

            Assert.True(Scene.Until(() => lc.V_Angle_IPF.text == "2.00" && ws_script.Instance.ConnectionReflectanceCheck));
            Scene.Frames(10);
            Assert.Equal("ShortRange", lc.WorkModeDropdown.selectedText.text);
            Assert.Equal("Intensity", lc.ReflectanceDropdown.selectedText.text);
            Assert.Equal("Strongest & Furthest", lc.ReturnModeDropdown.selectedText.text);
        }
        finally
        {
            Scene.Quit();
        }
    }

    [Fact]
    public void ChoosingModesAndTypingRoiSetTheDevice()
    {
        using LidarPeer peer = new LidarPeer(0);
        LidarController lc = Start(peer);

        // Item 4 is ShortRange, and the notification is set at once.
        lc.WorkModeDropdown.SelectItem(4);
        Assert.Equal("Work mode changed to ShortRange", Notification);
        lc.ReflectanceDropdown.SelectItem(2);
        lc.ReturnModeDropdown.SelectItem(1);
        // The text is set and then end-edit fired by hand, as when the user leaves the field.
        lc.H_Angle_IPF.text = "10";
        lc.H_Angle_IPF.onEndEdit.Invoke("10");
        // The H value must reach the device before V is edited.
        Assert.True(Scene.Until(() => peer.RoiH == 10));
        lc.V_Angle_IPF.text = "-2";
        lc.V_Angle_IPF.onEndEdit.Invoke("-2");

        Assert.True(Scene.Until(() => peer.RoiV == -2));
        Assert.Equal(4, peer.Mode);
        Assert.Equal("2", peer.Values["reflectance_mode"]);
        Assert.Equal("1", peer.Values["return_mode"]);
        // With H at 10 and V at -2, the ROI marker ends at this local position.
        Assert.Equal(new Vector3(46.25f, -10f, 0), lc.ROICenter.localPosition);
    }

    [Fact]
    public void NoneIsRefusedAndTheNextChoiceIsSent()
    {
        using LidarPeer peer = new LidarPeer(0);
        LidarController lc = Start(peer);

        lc.WorkModeDropdown.SelectItem(2);
        Assert.True(Scene.Until(() => peer.Mode == 2));
        // Choosing None is refused, and the dropdown shows the previous choice again, Standby.
        lc.WorkModeDropdown.SelectItem(0);
        Assert.Equal("Standby", lc.WorkModeDropdown.selectedText.text);
        Assert.Equal("Do not set work mode to None", Notification);
        lc.ReturnModeDropdown.SelectItem(0);
        Assert.Equal("Do not set Return Mode to None", Notification);
        // For return mode, the refusal leaves the dropdown on index 1.
        Assert.Equal(1, lc.ReturnModeDropdown.selectedItemIndex);

        lc.WorkModeDropdown.SelectItem(7);
        Assert.True(Scene.Until(() => peer.Mode == 7));
        // Only the two accepted modes reached the device; the refused None sent no command.
        Assert.Equal(new[] { "set_mode=2", "set_mode=7" }, peer.Commands.ToArray());
    }

    [Fact]
    public void CommandToolShowsAndSavesTheReply()
    {
        using LidarPeer peer = new LidarPeer(0);
        LidarController lc = Start(peer);
        string folder = Directory.CreateTempSubdirectory("curl").FullName;
        // The reply is saved relative to the current directory, so it is switched to a temporary
        // folder and restored in finally.
        string previous = Environment.CurrentDirectory;

        lc.LiDARCURLDropDown.SelectItem((int)LidarController.CURL.get_sn);
        lc.UI_ExecuteCURL();
        // The dropdown item is chosen by casting the enum value to its index.
        Assert.True(Scene.Until(() => lc.getLidarReturnMsg.text == "STANDIN00001"));
        Assert.True(lc.ReturnInfoPanel.isOn);
        try
        {
            Environment.CurrentDirectory = folder;
            lc.UI_SaveAndOpenCURLResponse();
        }
        finally
        {
            Environment.CurrentDirectory = previous;
        }
        // The saved file is named after the command, and it holds the reply text.
        Assert.Equal("STANDIN00001", File.ReadAllText(Path.Combine(folder, "CURL_get_sn.txt")));
        Directory.Delete(folder, true);
    }

    [Fact]
    public void ACommandWithoutReplyShowsThePlaceholderAndIsNotSaved()
    {
        // The peer is disposed at once, so nothing listens on its port and the command gets no
        // reply.
        LidarPeer gone = new LidarPeer(0);
        gone.Dispose();
        LidarController lc = Start(gone);
        string folder = Directory.CreateTempSubdirectory("curl").FullName;
        string previous = Environment.CurrentDirectory;

        lc.LiDARCURLDropDown.SelectItem((int)LidarController.CURL.get_sn);
        lc.UI_ExecuteCURL();
        Assert.True(Scene.Until(() => lc.getLidarReturnMsg.text.StartsWith("No LiDAR Information")));
        try
        {
            Environment.CurrentDirectory = folder;
            lc.UI_SaveAndOpenCURLResponse();
        }
        finally
        {
            Environment.CurrentDirectory = previous;
        }
        // With no reply, saving writes no file into the folder.
        Assert.Empty(Directory.GetFiles(folder));
        Directory.Delete(folder, true);
    }

    [Fact]
    public void CommandToolSendsNothingWithoutAnAddressOfThisNetwork()
    {
        using LidarPeer peer = new LidarPeer(0);
        LidarController lc = Start(peer);

        lc.SourceLiDARIP.text = "";
        lc.UI_ExecuteCURL();
        lc.SourceLiDARIP.text = "0.0.0.0";
        lc.UI_RebootLiDAR();
        // Sixty frames give any request time to arrive before the peer is checked.
        Scene.Frames(60);

        Assert.Empty(peer.Commands);
        Assert.Equal(0, peer.Reboots);
        // Each refusal writes its own message to the command terminal log.
        Assert.Contains(CommandTerminal.Terminal.Buffer.Logs, l => l.message == "源IP不合法");
        Assert.Contains(CommandTerminal.Terminal.Buffer.Logs, l => l.message == "不合法IP");
    }

    [Fact]
    public void RebootSendsTheCommandAndOpensTheNetPanel()
    {
        using LidarPeer peer = new LidarPeer(0);
        LidarController lc = Start(peer);

        // The notification is set within the call, while the reboot request and the panel switch
        // are waited for.
        lc.UI_RebootLiDAR();

        Assert.Equal("The LiDAR is rebooting, please manually reconnect the LiDAR in network control later", Notification);
        Assert.True(Scene.Until(() => PanelState.Instance.CurrentFunctionPanel == "Net" && peer.Reboots == 1));
        Assert.True(lc.ReturnInfoPanel.isOn);
    }

    [Fact]
    public void FirmwareUploadReachesTheDevice()
    {
        using LidarPeer peer = new LidarPeer(0);
        // Firmware goes to port 80, so the test fails early if the peer could not bind it.
        Assert.True(peer.ServesPort80, "the stand-in could not bind port 80, where the program sends firmware");
        LidarController lc = Start(peer);
        string image = Path.Combine(Path.GetTempPath(), "viewer-test-fw.img");
        // 5000 bytes; the cast to byte wraps, so i = 256 gives 0 and the values repeat 0 to 255.
        byte[] data = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();
        File.WriteAllBytes(image, data);

        // Queues the path for the file browser, so the select call picks this file without a
        // dialog.
        Crosstales.FB.FileBrowser.EnqueuePick(image);
        lc.UI_SelectFWFile();
        Scene.Frames(2);
        Assert.Equal("viewer-test-fw.img", lc.FirmwareName.text);
        lc.LiDARCURLDropDown.SelectItem((int)LidarController.CURL.firmware_update);
        lc.UI_ExecuteCURL();

        Assert.True(Scene.Until(() => peer.FirmwareData != null && lc.FirmwareUpgrade.isOn));
        // The uploaded bytes, form field and file name must all match what was picked.
        Assert.Equal(data, peer.FirmwareData);
        Assert.Equal("filetobeuploaded", peer.FirmwareField);
        Assert.Equal("viewer-test-fw.img", peer.FirmwareName);
        Assert.Equal("http://127.0.0.1/cgi-bin/index.cgi", lc.OpenUpgradePage.EnglishURL);
        Assert.Equal("Net", PanelState.Instance.CurrentFunctionPanel);
        File.Delete(image);
    }

    [Fact]
    public void ManualCaptureWritesTheStreamedFile()
    {
        using LidarPeer peer = new LidarPeer(0);
        LidarController lc = Start(peer);
        lc.UI_SwitchRecordMode(0);
        lc.FileFormatDropdown.SelectItem(0);
        lc.FilePathDropdown.SelectItem(1);
        // The capture lands in streaming assets; the old file is deleted first, so File.Exists
        // only turns true for this capture.
        string file = Path.Combine(Application.streamingAssetsPath, "capture_001.pcd");
        File.Delete(file);

        lc.StartRecordingData();

        try
        {
            // Waits until the local file has the full length of the data the peer streamed.
            Assert.True(Scene.Until(() => peer.CaptureData != null && File.Exists(file) && new FileInfo(file).Length == peer.CaptureData.Length));
            Assert.Equal(peer.CaptureData, File.ReadAllBytes(file));
            Assert.StartsWith("# .PCD", File.ReadAllText(file));
            // The size is shown in MB as bytes / 1048576; for example, 524288 bytes give "0.5 MB".
            Assert.Equal((peer.CaptureData.Length / 1048576f).ToString() + " MB", lc.FileRecordState.text);

            // A second capture under the same name, typed this time, replaces the file.
            Scene.Type(lc.FileNameIPF, "capture_001");
            lc.StartRecordingData();
            // The device gets the next capture name, while the local file keeps the typed name and
            // is replaced.
            Assert.True(Scene.Until(() => peer.CaptureName == "capture_002.pcd" && lc.FileRecordState.text == (peer.CaptureData.Length / 1048576f).ToString() + " MB"));
            Assert.Equal(peer.CaptureData, File.ReadAllBytes(file));
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void ConnectingMatchesTheRenderModeToTheReflectanceMode()
    {
        using LidarPeer peer = new LidarPeer(0);
        peer.Values["reflectance_mode"] = "2";
        Start(peer);
        GlobalRef.Instance.RenderModeSelector.index = 1;
        // The render mode is set to 1 first, so the switch back to 0 can only come from
        // connecting.
        Global.Instance.Color_ChangeRenderMode(1);
        Scene.Frames(2);

        GlobalRef.Instance.NetSwitch.AnimateSwitch();

        // Connecting with reflectance mode 2 sets render mode 0, and the selector follows it.
        Assert.True(Scene.Until(() => Global.Instance.RenderMode == 0));
        Assert.Equal(0, GlobalRef.Instance.RenderModeSelector.index);
    }
}
