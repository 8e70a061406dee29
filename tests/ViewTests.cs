// J07 view settings (saved and restored in both storage modes), J08 focus and point picking, J09 camera
// views (direction marker, projection, typed coordinates, LiDAR model), J27 sky: driven as a user does,
// through the settings widgets, the keys and the mouse in the host's scene.
using System;
using System.IO;
using Michsky.UI.Shift;
using Peers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tests that drive the viewer through its widgets, keys and mouse, then check the state those
/// inputs leave behind in the scene's singletons, camera and materials.
/// </summary>
public class ViewTests
{
    /// <summary>
    /// These shortcuts are expression-bodied, so each access reads the current instance again
    /// instead of holding one captured before a Scene.Restart.
    /// </summary>
    static GlobalRef Ref => GlobalRef.Instance;
    static Global G => Global.Instance;
    static DirectionMarker Marker => DirectionMarker.Instance;
    static Transform Cam => Camera.main.transform;
    static Vector3 Focal => Ref.CameraRViz.focalPoint;

    /// <summary>A settings slider of the Advanced panel, at value.</summary>
    static SliderManager SettingsSlider(float value)
    {
        // A bare Slider and SliderManager on a new object, handed to Advanced_* handlers that take
        // the slider they read from.
        GameObject go = new GameObject("Slider", typeof(Slider), typeof(SliderManager));
        // A Unity Slider defaults to a maximum of 1, so the maximum is raised before the value is
        // set; otherwise values such as 90 or 50 would be clamped to 1.
        go.GetComponent<Slider>().maxValue = 1000;
        go.GetComponent<Slider>().value = value;
        return go.GetComponent<SliderManager>();
    }

    /// <summary>
    /// Holds the key down for the given number of frames, then releases it and runs one more frame
    /// so the release is also seen.
    /// </summary>
    static void Press(KeyCode key, int frames = 1)
    {
        Input.SetKey(key, true);
        Scene.Frames(frames);
        Input.SetKey(key, false);
        Scene.Frames(1);
    }

    /// <summary>
    /// One frame pressed and one frame released, so both the down and the up transitions of the
    /// button occur.
    /// </summary>
    static void Click(int button)
    {
        Input.SetMouseButton(button, true);
        Scene.Frames(1);
        Input.SetMouseButton(button, false);
        Scene.Frames(1);
    }

    /// <summary>The pointer over a part of the direction marker, as its camera shows it.</summary>
    static void HoverMarker(string part)
    {
        // PointEnter runs first, and only then is the mouse placed on the part.
        Marker.PointEnter();
        Collider c = Marker.transform.Find(part).GetComponent<Collider>();
        // The collider's centre is projected through the marker's own camera rather than
        // Camera.main, because the marker is drawn by that camera.
        Input.SetMousePosition(Marker.MarkerCamera.WorldToScreenPoint(c.bounds.center));
        Scene.Frames(1);
    }

    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
    {
        // Passes when the distance is below the tolerance, which is 0.01 unless given; the message
        // shows both vectors.
        Assert.True(Vector3.Distance(expected, actual) < tolerance, expected + " != " + actual);
    }

    [Theory]
    [InlineData("1")]
    [InlineData("0")]
    public void ViewSettingsAreKeptAcrossARestart(string standalone)
    {
        // Runs once per storage mode; ColorMode=0 fixes the starting colour mode, so the
        // ForwardClick below moves the selector from index 0 to 1.
        Scene.Start(false, "IsStandalone=" + standalone, "ColorMode=0");
        // Colour: gradient 2, then the single colour mode with pure colour 7.
        Ref.Mode_FixedMulticolor.SelectItem(2);
        Ref.ColorModeSelector.ForwardClick();
        Ref.Mode_FixedSingleColor.value = 7;
        // Render, limits, size and decay: each slider dragged, then released.
        Ref.BGIntensitySlider.mainSlider.value = 40;
        // Each slider value is followed by its release handler, as a finished drag would be.
        G.Color_SetBGIntensity();
        Ref.IntensityRangeLimitSlider.mainSlider.value = 4096;
        G.Color_SetRangeLimit();
        Ref.DistanceRangeLimitSlider.mainSlider.value = 50;
        G.Color_SetDistanceLimit();
        Ref.PixelSizeSlider.mainSlider.value = 6;
        G.EndDrag_ChangePixelSize();
        Ref.DynamicPointsDecaySlider.mainSlider.value = 20;
        G.EndDrag_DynamicPointsDecay();
        Ref.StaticPointsDecaySlider.mainSlider.value = 30;
        G.EndDrag_StaticPointsDecay();
        // Grid and labels.
        Ref.GridSwitch.isOn = true;
        // Item 5 of the font-size dropdown is expected to come back as FontSize 10 after the
        // restart.
        Ref.FontSizeDropdown.SelectItem(5);
        G.Label_ChangeTextDirection(false);
        G.Label_ChangeTextLength(true);
        // Camera: background grey, flight lengths.
        G.Advanced_BackgroundGrayScale(SettingsSlider(0.5f));
        Ref.SlowFlightLengthInputField.text = "300";
        G.Advanced_SlowFlightLength();
        Ref.FastFlightLengthInputField.text = "90";
        G.Advanced_FastFlightLength();
        // UI: no logo.
        SwitchManager noLogo = new GameObject("NoLogo", typeof(SwitchManager)).GetComponent<SwitchManager>();
        // The switch is flipped first, then handed to the handler, which reads its state from it.
        noLogo.AnimateSwitch();
        G.Advanced_HideLogoSwitch(noLogo);

        // Everything below is read after the restart, so it passes only if each setting was stored
        // and loaded again.
        Scene.Restart();

        Assert.Equal(1, G.ColorMode);
        Assert.Equal(1, Ref.ColorModeSelector.index);
        Assert.Equal(2, MeshesManager.Instance.pcTextureIdx[0]);
        if (standalone == "0")
        {
            // The config file keeps no pure colour.
            Assert.Equal(7f, Ref.Mode_FixedSingleColor.value);
        }
        Assert.Equal(40f, G.BackGroundColorIntensity);
        Assert.Equal(4096, PointCloud.Instance.IntensityUpperLimit);
        Assert.Equal(4096, ShowIntensityValue.Instance.MaxValue);
        Assert.Equal(50f, PointCloud.Instance.RepeatDistance);
        Assert.Equal(6f, MeshesManager.Instance.pointsMaterial[0].GetFloat("_PointSize"));
        Assert.Equal(20f, MeshesManager.Instance.DynamicFrameDecay);
        Assert.Equal(30f, MeshesManager.Instance.StaticFrameDecay);
        Assert.True(Ref.RadialGridLiner.activeSelf);
        Assert.Equal(10, G.FontSize);
        Assert.False(G.TextDirectionForword);
        Assert.True(G.TextLength64);
        // The grey slider value of 0.5 is expected as the red channel of the camera background.
        Assert.Equal(0.5f, Camera.main.backgroundColor.r);
        Assert.Equal((300, 90), (G.LowSpeedFlyValue, G.HighSpeedFlyValue));
        Assert.False(Ref.Logo1.activeSelf);

        // Back to the preset gradient: that is kept too.
        Ref.ColorModeSelector.PreviousClick();
        Scene.Restart();
        Assert.Equal(0, G.ColorMode);
        Assert.Equal(0, Ref.ColorModeSelector.index);
    }

    [Fact]
    public void IntensityLimitSnapsToItsBandsAndAZeroFlightLengthIsRefused()
    {
        Scene.Start(false, "Language=1");
        SliderManager limit = Ref.IntensityRangeLimitSlider;
        // Worked bands: 500 becomes 256, 2000 is kept, 4500 becomes 4096 and 61000 becomes 65536;
        // each kept value must also appear in the label and as the filter slider's maximum.
        foreach ((float dragged, int kept) in new[] { (500f, 256), (2000f, 2000), (4500f, 4096), (61000f, 65536) })
        {
            // Setting a Unity slider's value invokes its onValueChanged, so no separate release
            // handler is called here.
            limit.mainSlider.value = dragged;
            Assert.Equal(kept, PointCloud.Instance.IntensityUpperLimit);
            Assert.Equal(kept.ToString(), Ref.IntensityRangeLimitValue.text);
            Assert.Equal(kept, PointCloudFilter.Instance.IntensityRangeSlider.maxValue);
        }

        Ref.SlowFlightLengthInputField.text = "0";
        G.Advanced_SlowFlightLength();
        // The refused 0 leaves the slow flight length at 200.
        Assert.Equal(200, G.LowSpeedFlyValue);
        Assert.Equal("Do not enter 0 value", Ref.UniversalNotification.description);
    }

    [Fact]
    public void CameraSettingsTurnTheViewAndTheMouseDragBySensitivity()
    {
        Scene.Start();
        // A horizontal field of view of 90 degrees on the 16:9 screen.
        G.Advanced_FieldOfView(SettingsSlider(90));
        // Vertical = 2 × atan(tan(45°) × 9/16) = 2 × atan(0.5625) ≈ 2 × 29.36 = 58.72 degrees,
        // checked to two decimal places.
        Assert.Equal(58.72f, Camera.main.fieldOfView, 2);

        Ref.AntiAliasingSelector.ForwardClick();
        Assert.Equal(UnityEngine.Rendering.PostProcessing.PostProcessLayer.Antialiasing.FastApproximateAntialiasing, Ref.postProcessLayer.antialiasingMode);

        // A 100-pixel drag at half sensitivity turns the camera 10 degrees round the focal point.
        G.Advanced_MouseSensitivity(SettingsSlider(50));
        Vector3 before = Cam.forward;
        Input.SetMousePosition(new Vector3(900, 500, 0));
        Input.SetMouseButton(0, true);
        Scene.Frames(1);
        Input.SetMousePosition(new Vector3(1000, 500, 0));
        Scene.Frames(1);
        Input.SetMouseButton(0, false);
        Scene.Frames(1);
        Assert.Equal(10f, Vector3.Angle(before, Cam.forward), 2);
        // The point ten units along the view must still be (0, 0, 10), which holds only if the
        // camera orbited that point rather than turning in place.
        Near(new Vector3(0, 0, 10), Cam.position + Cam.forward * 10);

        G.UI_MirrorPoints();
        Assert.Equal(-1f, PointsRotater.Instance.PointCloudPool.localScale.x);
    }

    [Fact]
    public void HoldingHHidesTheUiEscBringsItBackTabAndXGiveTheirPanels()
    {
        Scene.Start(false, "Edition=2");
        // H is held for 70 frames, and 30 more frames pass before the panel alpha is read.
        Press(KeyCode.H, 70);
        Scene.Frames(30);
        Assert.Equal(0f, Ref.MainPanels.alpha);
        Assert.False(Marker.gameObject.activeSelf);
        Press(KeyCode.Escape);
        Scene.Frames(30);
        Assert.Equal(1f, Ref.MainPanels.alpha);
        Assert.True(Marker.gameObject.activeSelf);

        Press(KeyCode.Tab);
        Assert.True(Ref.FunctionPanelTab.isOn);

        // X is checked while still held and again after release: the editor camera replaces
        // CameraRViz only for as long as the key is down.
        Input.SetKey(KeyCode.X, true);
        Scene.Frames(1);
        Assert.False(Ref.CameraRViz.enabled);
        Assert.True(Ref.EditorCamera.enabled);
        Input.SetKey(KeyCode.X, false);
        Scene.Frames(1);
        Assert.True(Ref.CameraRViz.enabled);
        Assert.False(Ref.EditorCamera.enabled);
    }

    [Fact]
    public void FAndClickFocusesThePointUnderTheCursorAndShowsItsInfo()
    {
        Scene.Start(false, "Language=1");
        Vector3[] points = { new Vector3(1, 0, 10), new Vector3(-2, 1, 12) };
        // Each point takes 16 bytes: four floats, x, y, z and a zero fourth value.
        byte[] xyzr = new byte[points.Length * 16];
        for (int i = 0; i < points.Length; i++)
        {
            Buffer.BlockCopy(new[] { points[i].x, points[i].y, points[i].z, 0f }, 0, xyzr, i * 16, 16);
        }
        // The asserted 77 is the second entry of this int array, which matches the second point
        // being the one picked.
        PointCloud.Instance.LoadMeshFromWSWithTopic(xyzr, xyzr.Length, null, 0, 0, 0, 1, new[] { 30, 77 }, false, null, 0);

        // The cursor is put over the second point, and F is held through the whole click.
        Input.SetMousePosition(Camera.main.WorldToScreenPoint(points[1]));
        Input.SetKey(KeyCode.F, true);
        Click(0);
        Input.SetKey(KeyCode.F, false);
        Scene.Frames(30);

        Near(points[1], Focal);
        // Depth is zeroed by the scale, and the point's screen position must lie within half a
        // pixel of (960, 540) once the 30 frames have passed.
        Near(new Vector3(960, 540, 0), Vector3.Scale(Camera.main.WorldToScreenPoint(points[1]), new Vector3(1, 1, 0)), 0.5f);
        Assert.True(PanelState.Instance.IsPanelOpened(PanelState.FunctionPanels.Focus));
        Assert.Equal(points[1].ToString("F2"), Ref.Focus_Infos0.text);
        Assert.Equal("77", Ref.Focus_Infos4.text);
        Assert.Equal("1", Ref.Focus_Infos5.text);
    }

    [Fact]
    public void BoxSelectionShowsItsDataAndTheHighlightModeComesAndGoes()
    {
        Scene.Start();
        // A recording of two frames of 20 points is open.
        string pcd = Path.Combine(Path.GetTempPath(), "viewer-view-" + Environment.ProcessId + ".pcd");
        System.Text.StringBuilder sb = new System.Text.StringBuilder("# .PCD v0.7\nVERSION 0.7\nFIELDS x y z intensity timestamp frame_id\n"
            + "SIZE 4 4 4 2 8 4\nTYPE F F F U F U\nCOUNT 1 1 1 1 1 1\nWIDTH 40\nHEIGHT 1\nVIEWPOINT 0 0 0 1 0 0 0\nPOINTS 40\nDATA ascii\n");
        for (int i = 0; i < 40; i++)
        {
            // For i = 25: x = 5, y = 1, z = 10, intensity 5, timestamp 1700000001, frame_id 2; so
            // rows 0–19 make frame 1 and rows 20–39 make frame 2.
            sb.Append(i % 20 + " 1 10 5 " + (1700000000 + i / 20) + " " + (1 + i / 20) + "\n");
        }
        File.WriteAllText(pcd, sb.ToString());
        // The path is queued before the open call, so the file dialog returns it.
        Crosstales.FB.FileBrowser.EnqueuePick(pcd);
        LocalDataController.Instance.UI_OpenLocalFile();
        Scene.Frames(1);

        G.BoxSelectedDataNew("12 points");
        Assert.True(PanelState.Instance.IsPanelOpened(PanelState.FunctionPanels.PointsSelector));
        Assert.Equal("12 points", Ref.PointsSelectorText.text);

        // The handler is given a button whose child 0 is Off and child 1 is On, and it shows the
        // child matching the mode.
        Transform button = new GameObject("HighlightButton").transform;
        new GameObject("Off").transform.SetParent(button);
        new GameObject("On").transform.SetParent(button);
        // The shader mode is saved beforehand so leaving the highlight mode can be checked against
        // it.
        float shaderMode = MeshesManager.Instance.pointsMaterial[0].GetFloat("_ColorMode");
        G.Analysis_BoxSelectorHighlightMode(button);
        Assert.Equal(4f, MeshesManager.Instance.pointsMaterial[0].GetFloat("_ColorMode"));
        Assert.True(button.GetChild(1).gameObject.activeSelf);
        // Leaving it plays the file again.
        G.Analysis_BoxSelectorHighlightMode(button);
        Assert.Equal(shaderMode, MeshesManager.Instance.pointsMaterial[0].GetFloat("_ColorMode"));
        Assert.True(button.GetChild(0).gameObject.activeSelf);
        // Mesh 0 must return to 20 vertices, one frame's points, within a limit of 5.
        Assert.True(Scene.Until(() => MeshesManager.Instance.GetMesh(0, 0)?.vertexCount == 20, 5));
    }

    [Fact]
    public void ClickingTheMarkerAxesGivesTheSixViews()
    {
        Scene.Start();
        // Measured once; every view must keep this same camera-to-focal distance.
        float distance = Vector3.Distance(Cam.position, Focal);
        foreach ((string axis, Vector3 side) in new[] { ("AxisUp", Vector3.up), ("AxisRight", Vector3.right), ("AxisFront", Vector3.forward) })
        {
            HoverMarker(axis);
            Assert.Equal(Marker.AxisHover, Marker.transform.Find(axis).GetComponent<MeshRenderer>().material.GetColor("_Color"));
            // Left click puts the camera on the positive side of the axis, looking back along the
            // negative direction.
            Click(0);
            Near(Focal + side * distance, Cam.position);
            Near(-side, Cam.forward);

            // The part is hovered again because its screen position is recomputed through the
            // marker camera after the view has moved.
            HoverMarker(axis);
            // Right click gives the opposite view, from the negative side.
            Click(1);
            Near(Focal - side * distance, Cam.position);
            Near(side, Cam.forward);
        }
    }

    [Fact]
    public void TheMarkerCentreTogglesTheProjectionAndFocusesTypedCoordinates()
    {
        Scene.Start();
        HoverMarker("LiDAR_Main");
        // A right click on the centre toggles orthographic projection, so two clicks restore
        // perspective.
        Click(1);
        Assert.True(Camera.main.orthographic);
        HoverMarker("LiDAR_Main");
        Click(1);
        Assert.False(Camera.main.orthographic);

        HoverMarker("LiDAR_Main");
        // A left click on the centre opens the camera config, where the focal X is shown with two
        // decimals.
        Click(0);
        Assert.True(Ref.CamConfig.isOn);
        Assert.Equal("0.00", Marker.PosX.text);
        Marker.PosX.text = "5";
        // Setting the text does not raise onEndEdit, so it is invoked explicitly, as when editing
        // ends.
        Marker.PosX.onEndEdit.Invoke("5");
        Scene.Frames(30);
        Near(new Vector3(5, 0, 0), Focal);
    }

    [Fact]
    public void TheMarkerShowsTheModelOfTheLiveLidar()
    {
        using LidarPeer lidar = new LidarPeer(0);
        Scene.Start();
        // The marker showed a W1 before; the stand-in is an EMX.
        Marker.SwitchLiDARMesh(1);
        Ref.LiDARIPInputField.text = "127.0.0.1";
        Ref.LiDARIPInputField.onEndEdit.Invoke("127.0.0.1");
        Ref.LiDARPortInputField.text = lidar.Port.ToString();
        Ref.LiDARPortInputField.onEndEdit.Invoke(lidar.Port.ToString());
        Ref.NetSwitch.AnimateSwitch();
        try
        {
            // Waits up to 15 for the marker to finish changing its mesh.
            Assert.True(Scene.Until(() => !Marker.NeedChangeMesh, 15));
            Assert.Same(Marker.LiDAR_Falcon, Marker.LiDAR_Main);
            Assert.True(Marker.LiDAR_Falcon.transform.parent.gameObject.activeSelf);
            Assert.False(Marker.LiDAR_Robin_W.transform.parent.gameObject.activeSelf);
        }
        finally
        {
            // Quit runs in finally, inside the using scope, so the scene shuts down before the
            // peer is disposed.
            Scene.Quit();
        }
    }

    [Fact]
    public void TheSkyToggleSwitchesTheSky()
    {
        Scene.Start();
        Toggle sky = SkyNaturalization.Instance.transform.Find("SkySwitch").GetComponent<Toggle>();
        // The sky starts off, with a solid-colour background; turning it on switches to the
        // skybox, and turning it off goes back.
        Assert.Equal(CameraClearFlags.SolidColor, Camera.main.clearFlags);
        sky.isOn = true;
        Assert.True(SkyNaturalization.Instance.EnableSN);
        Assert.Equal(CameraClearFlags.Skybox, Camera.main.clearFlags);
        sky.isOn = false;
        Assert.Equal(CameraClearFlags.SolidColor, Camera.main.clearFlags);
    }
}
