// J12 camera paths and J13 super slow motion, driven through the host's scene as a user would: the
// path-slot buttons, the keyframe buttons with the main camera placed, the slow-motion buttons while a
// recorded file plays.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Pegasus;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PathTests
{
    static DirectorCuts Director => DirectorCuts.Instance;
    static SuperSlowMotion Slow => SuperSlowMotion.Instance;

    /// <summary>
    /// The root of a slot's row, under which that slot's buttons are found.
    /// </summary>
    static Transform Frame(int slot) => Director.PathManagers[slot].PathManagerFatherObject;

    static void Click(Transform parent, string path)
    {
        Transform t = parent.Find(path);
        // A missing button fails with its path in the message rather than a null reference.
        Assert.True(t != null, "no " + path);
        t.GetComponent<Button>().onClick.Invoke();
    }

    static void Click(string path) => Click(Director.transform, path);
    static void SlotClick(int slot, string path) => Click(Frame(slot), path);
    static void SlowClick(string name, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            Click(Slow.transform, name);
        }
    }

    static Vector3 CameraPosition => Camera.main.transform.position;

    /// <summary>
    /// The keys run 10 m along x then 10 m along z, a 20 m path.
    /// </summary>
    static readonly Vector3[] Keys = { new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(10, 0, 10) };

    /// <summary>
    /// Each slot is shifted 100 m in z (slot 1 runs from z 100 to 110), so the paths never overlap
    /// and Nearest can tell which path the camera passed.
    /// </summary>
    static Vector3 Key(int slot, int k) => Keys[k] + new Vector3(0, 0, slot * 100);

    /// <summary>New path in the slot; three keys captured with the camera put at Key(slot, k) looking ahead.</summary>
    static PegasusManager NewPathOfThreeKeys(int slot)
    {
        SlotClick(slot, "New/NewPathButton");
        for (int k = 0; k < Keys.Length; k++)
        {
            Transform cam = Camera.main.transform;
            // Capture records the main camera's pose, so the camera is placed and turned to look
            // along +z first.
            cam.position = Key(slot, k);
            cam.rotation = Quaternion.LookRotation(Vector3.forward);
            Click("KeyFrame/CaptureButton");
        }
        return Director.PathManagers[slot].pegasusManager;
    }

    /// <summary>Runs frames while the director plays; returns the camera positions seen.</summary>
    static List<Vector3> PlayToEnd()
    {
        List<Vector3> seen = new List<Vector3>();
        // Steps at most 1200 frames and stops once Playing is false, recording the camera position
        // after each frame.
        for (int i = 0; i < 1200 && Director.Playing; i++)
        {
            Engine.Frame();
            seen.Add(CameraPosition);
        }
        return seen;
    }

    /// <summary>
    /// The smallest distance from any seen position to p.
    /// </summary>
    static float Nearest(List<Vector3> seen, Vector3 p) => seen.Min(s => Vector3.Distance(s, p));

    static List<string> Exceptions()
    {
        List<string> errors = new List<string>();
        // The handler collects exception messages as later frames log them, so the list is checked
        // at the end of a test.
        Application.logMessageReceived += (condition, stack, type) =>
        {
            if (type == LogType.Exception)
            {
                errors.Add(condition);
            }
        };
        return errors;
    }

    [Fact]
    public void PathOfThreeKeyframesPlaysThroughEachToTheEnd()
    {
        Scene.Start();
        List<string> errors = Exceptions();
        NewPathOfThreeKeys(0);
        // 10 m plus 10 m gives "20.00 M".
        Assert.Equal("20.00 M", Director.PathManagers[0].DistanceInfo.text);
        // The lasers: one per key from key i to key i+1; the last one is off on a single-shot path.
        Transform lasers = Director.PathLasersTransform;
        Assert.Equal(3, lasers.childCount);
        // The first laser runs from key 0 to key 1, so its end is (10, 0, 0).
        Assert.Equal(Keys[1] - Keys[0], lasers.GetChild(0).GetComponent<VolumetricLines.VolumetricLineBehavior>().EndPos);
        Assert.Equal(new[] { true, true, false }, Enumerable.Range(0, 3).Select(i => lasers.GetChild(i).GetComponent<MeshRenderer>().enabled));

        // The camera is moved away so that its end position must come from playback.
        Camera.main.transform.position = new Vector3(50, 50, 50);
        SlotClick(0, "Edit/FunctionKeys/PlayPauseButton");
        Assert.True(Director.Playing);
        List<Vector3> seen = PlayToEnd();

        Assert.False(Director.Playing);
        // The camera must pass within 0.2 m of keys 0 and 1, end within 1 cm of key 2, and leave
        // the scrubber at 0.
        Assert.True(Nearest(seen, Keys[0]) < 0.2f && Nearest(seen, Keys[1]) < 0.2f, "not through the keys");
        Assert.True(Vector3.Distance(CameraPosition, Keys[2]) < 0.01f, "end: " + CameraPosition);
        Assert.Equal(0f, Director.Slider_Scrubber.mainSlider.value);
        Assert.Empty(errors);
    }

    [Fact]
    public void SavedPathLoadsBackAsTheSamePath()
    {
        string file = Path.Combine(Application.streamingAssetsPath, "PathData0.json");
        // Any existing file is kept and restored in finally, or deleted if there was none.
        string original = File.Exists(file) ? File.ReadAllText(file) : null;
        try
        {
            Scene.Start();
            List<string> errors = Exceptions();
            PegasusManager pm = NewPathOfThreeKeys(0);
            // The path is switched to looped before saving, so the JSON holds m_flythroughType 1.
            Director.PathManagers[0].SM_FlyType.AnimateSwitch();   // looped
            SlotClick(0, "Edit/SaveButton");
            string json = File.ReadAllText(file);
            Assert.Contains("\"m_flythroughType\": 1", json);
            Assert.Contains("\"m_poiPosition\": {", json);

            for (int i = 0; i < 3; i++)
            {
                Click("KeyFrame/DeleteButton");
            }
            // After the three deletes, one frame lets the key list empty.
            Scene.Frames(1);
            Assert.Empty(pm.m_poiList);
            // The switch is set back to single shot, so the load must restore looped by itself.
            Director.PathManagers[0].SM_FlyType.AnimateSwitch();   // single shot again

            SlotClick(0, "Edit/LoadButton");
            Scene.Frames(2);
            Assert.Equal(Keys, pm.m_poiList.Select(p => p.transform.position));
            Assert.Equal(PegasusConstants.FlythroughType.Looped, pm.m_flythroughType);
            Assert.True(Director.PathManagers[0].SM_FlyType.isOn);
            // A looped path adds the closing leg from (10, 0, 10) back to the origin, √200 ≈ 14.14
            // m, giving 34.14 M.
            Assert.Equal("34.14 M", Director.PathManagers[0].DistanceInfo.text);
            // The loaded keys can be reached: the last-key button puts the camera on key 2.
            SlotClick(0, "Edit/FunctionKeys/LastPOIButton");
            Assert.True(Vector3.Distance(CameraPosition, Keys[2]) < 0.01f, "last key: " + CameraPosition);
            Assert.Empty(errors);
        }
        finally
        {
            if (original == null)
            {
                File.Delete(file);
            }
            else
            {
                File.WriteAllText(file, original);
            }
        }
    }

    [Fact]
    public void LoadingAMissingPathFileWarns()
    {
        string file = Path.Combine(Application.streamingAssetsPath, "PathData1.json");
        string original = File.Exists(file) ? File.ReadAllText(file) : null;
        try
        {
            // With the file deleted, loading slot 1 must raise a notification naming it and leave
            // the three keys in place.
            File.Delete(file);
            Scene.Start();
            NewPathOfThreeKeys(0);
            NewPathOfThreeKeys(1);
            SlotClick(1, "Edit/LoadButton");
            Scene.Frames(1);
            Assert.Contains("PathData1.json", GlobalRef.Instance.UniversalNotification.History.Last().description);
            Assert.Equal(3, Director.PathManagers[1].pegasusManager.m_poiList.Count);
        }
        finally
        {
            if (original != null)
            {
                File.WriteAllText(file, original);
            }
        }
    }

    [Fact]
    public void PathSavedAfterAnotherIsDeletedIsItself()
    {
        string file = Path.Combine(Application.streamingAssetsPath, "PathData0.json");
        string original = File.Exists(file) ? File.ReadAllText(file) : null;
        try
        {
            Scene.Start();
            NewPathOfThreeKeys(0);
            NewPathOfThreeKeys(1);
            SlotClick(0, "Edit/DeleteKey/DeletePathButton");
            // Deleting slot 0 moves slot 1's row to sibling 0.
            Assert.Equal(0, Frame(1).GetSiblingIndex());
            SlotClick(1, "Edit/SaveButton");
            // Saving it writes PathData0.json, and the file holds z 100, so slot 1's own keys are
            // saved under the first file.
            Assert.Contains("\"z\": 100.0", File.ReadAllText(file));
        }
        finally
        {
            if (original == null)
            {
                File.Delete(file);
            }
            else
            {
                File.WriteAllText(file, original);
            }
        }
    }

    [Fact]
    public void ChainedPathPlaysTheNextPathAfterIt()
    {
        Scene.Start();
        List<string> errors = Exceptions();
        NewPathOfThreeKeys(0);
        NewPathOfThreeKeys(1);
        NewPathOfThreeKeys(2);
        SlotClick(0, "Edit/SwitchButton");
        // The play-next switch of slot 0 links it to the path directly below.
        Director.PathManagers[0].SM_FlyEnd.AnimateSwitch();
        // The path right below it is linked, not a later one.
        Assert.Equal(Director.PathManagers[1].pegasusManager, Director.PathManagers[0].pegasusManager.m_nextPegasus);

        SlotClick(0, "Edit/FunctionKeys/PlayPauseButton");
        List<Vector3> seen = PlayToEnd();

        Assert.False(Director.Playing);
        // The camera must pass key 2 of slot 0 (10, 0, 10) and key 1 of slot 1 (10, 0, 100), then
        // end on slot 1's last key (10, 0, 110), so slot 2 is never played.
        Assert.True(Nearest(seen, Key(0, 2)) < 0.2f && Nearest(seen, Key(1, 1)) < 0.2f, "not through both paths");
        Assert.True(Vector3.Distance(CameraPosition, Key(1, 2)) < 0.01f, "end: " + CameraPosition);
        Assert.Empty(errors);
    }

    [Fact]
    public void PlayNextLinksPastAShortPathAndStaysOn()
    {
        Scene.Start();
        NewPathOfThreeKeys(0);
        SlotClick(1, "New/NewPathButton");
        // Slot 1 gets a single key, and play-next from slot 0 skips it to link slot 2, with the
        // switch still on after 30 frames.
        Click("KeyFrame/CaptureButton");                    // one key only
        NewPathOfThreeKeys(2);
        SlotClick(0, "Edit/SwitchButton");
        Director.PathManagers[0].SM_FlyEnd.AnimateSwitch();
        Scene.Frames(30);
        Assert.Equal(Director.PathManagers[2].pegasusManager, Director.PathManagers[0].pegasusManager.m_nextPegasus);
        Assert.True(Director.PathManagers[0].SM_FlyEnd.isOn);
        Assert.Equal(PegasusConstants.FlythroughEndAction.PlayNextPegasus, Director.PathManagers[0].pegasusManager.m_flythroughEndAction);
    }

    [Fact]
    public void PathWithNothingToPlayNextEndsItsPlayback()
    {
        Scene.Start();
        NewPathOfThreeKeys(0);
        NewPathOfThreeKeys(1);
        SlotClick(0, "Edit/SwitchButton");
        Director.PathManagers[0].SM_FlyEnd.AnimateSwitch();
        // Moved below the path it played next, it is the last one and nothing follows it.
        SlotClick(0, "Edit/MoveDownButton");
        SlotClick(0, "Edit/FunctionKeys/PlayPauseButton");
        PlayToEnd();
        Assert.False(Director.Playing);

        // Play-next turned on again for the last path: the switch and the end action go back off.
        Director.PathManagers[0].SM_FlyEnd.AnimateSwitch();
        Director.PathManagers[0].SM_FlyEnd.AnimateSwitch();
        Scene.Frames(30);
        Assert.False(Director.PathManagers[0].SM_FlyEnd.isOn);
        Assert.Equal(PegasusConstants.FlythroughEndAction.StopFlythrough, Director.PathManagers[0].pegasusManager.m_flythroughEndAction);
    }

    [Fact]
    public void EverySlotInUsePlaysTogglesItsLaserAndFreesASlot()
    {
        Scene.Start();
        // The laser state check must cope with the panel closed and no path.
        Director.PathLaser_StateCheck();                    // director panel closed, no path yet
        for (int slot = 0; slot < SceneBuilder.PathSlots; slot++)
        {
            NewPathOfThreeKeys(slot);
        }
        int last = SceneBuilder.PathSlots - 1;
        SlotClick(last, "Edit/LaserButton");                // slot index past the three lasers
        // The last slot's laser is turned off.
        Assert.False(Director.PathManagers[last].ShowPathLaser);
        SlotClick(last, "Edit/FunctionKeys/PlayPauseButton");
        Assert.True(Director.Playing);
        SlotClick(last, "Edit/FunctionKeys/StopButton");

        // The deleted path's slot offers a new path, and playback blocks it.
        SlotClick(0, "Edit/DeleteKey/DeletePathButton");
        // Playing the last slot makes slot 0's New group stop blocking raycasts, and pausing
        // restores it.
        SlotClick(last, "Edit/FunctionKeys/PlayPauseButton");
        Assert.False(Frame(0).Find("New").GetComponent<CanvasGroup>().blocksRaycasts);
        SlotClick(last, "Edit/FunctionKeys/PlayPauseButton");
        Assert.True(Frame(0).Find("New").GetComponent<CanvasGroup>().blocksRaycasts);
    }

    [Fact]
    public void ScrubbingToHalfPlacesTheCameraThereAndPlayGoesOnFromIt()
    {
        Scene.Start();
        PegasusManager pm = NewPathOfThreeKeys(0);
        // The scrubber's drag: its value, then its handler.
        Director.Slider_Scrubber.mainSlider.value = 50;
        Director.PathOverview_Slider_Scrubber();
        // 50 on the scrubber is halfway along the 20 m path, which is key 1 at (10, 0, 0); the key
        // slider shows 1 and the path is paused.
        Assert.True(Vector3.Distance(CameraPosition, Keys[1]) < 0.01f, "halfway: " + CameraPosition);
        Assert.Equal(1f, Director.Slider_CurrentKey.mainSlider.value);
        Assert.Equal(PegasusConstants.FlythroughState.Paused, pm.m_currentState);

        SlotClick(0, "Edit/FunctionKeys/PlayPauseButton");
        Scene.Frames(5);
        // Play resumes toward key 2, so x stays at 10 while z grows.
        Assert.True(CameraPosition.x > 9.99f && CameraPosition.z > 0.1f, "resumed at: " + CameraPosition);
        Assert.True(Director.Slider_Scrubber.mainSlider.value > 50);
    }

    [Fact]
    public void KeyOptionsSetThePathDurationAndWhereTheCameraLooks()
    {
        Scene.Start();
        NewPathOfThreeKeys(0);
        // Keys start at 8 m/s: 20 m take 2.5 s.
        Assert.Equal("0:02.500", Director.PathManagers[0].DurationInfo.text);
        Director.Slider_CurrentKey.mainSlider.value = 0;
        Director.PathOverview_Slider_CurrentKey();
        Director.Slider_TargetSpeed.mainSlider.value = 2;   // key 0 leaves at 2 m/s: 10 m at a mean 5 m/s
        // The first leg now takes 2 s and the second 10 m at 8 m/s take 1.25 s, 3.25 s in total.
        Assert.Equal("0:03.250", Director.PathManagers[0].DurationInfo.text);
        Click("KeyFrame/SpeedSyncButton");                  // every key at 2 m/s
        // 20 m at 2 m/s take 10 s.
        Assert.Equal("0:10.000", Director.PathManagers[0].DurationInfo.text);

        // Key 0 was captured looking along +z; with its target look-at off it looks along the path (+x).
        Director.SwitchManager_TargetLookat.AnimateSwitch();
        // The first-key button puts the camera on key 0, which now looks toward key 1 along +x.
        SlotClick(0, "Edit/FunctionKeys/FirstPOIButton");
        Assert.True(Vector3.Distance(Camera.main.transform.forward, Vector3.right) < 0.01f, "looks along " + Camera.main.transform.forward);
    }

    // ---- super slow motion -------------------------------------------------------------------

    static int Points()
    {
        // File playback draws on topic 0.
        Mesh mesh = MeshesManager.Instance.GetMesh(0, 0);
        return mesh == null ? 0 : mesh.vertexCount;
    }

    static float FirstX() => MeshesManager.Instance.GetMesh(0, 0).vertices[0].x;

    /// <summary>Opens and plays an ASCII PCD of 8 frames (ids 1..8) of 20 points; point p of frame f is (f, p, 1).</summary>
    static string PlayFile()
    {
        StringBuilder sb = new StringBuilder();
        // Six fields per point, 160 points in one row (8 frames of 20), as ASCII.
        sb.Append("# .PCD v0.7\nVERSION 0.7\nFIELDS x y z intensity timestamp frame_id\nSIZE 4 4 4 2 8 4\nTYPE F F F U F U\nCOUNT 1 1 1 1 1 1\n");
        sb.Append("WIDTH 160\nHEIGHT 1\nVIEWPOINT 0 0 0 1 0 0 0\nPOINTS 160\nDATA ascii\n");
        for (int f = 1; f <= 8; f++)
        {
            for (int p = 0; p < 20; p++)
            {
                // Each line holds x = f, y = p, z 1, intensity 10, a timestamp 0.1 s apart per
                // frame, and frame id f; the invariant culture keeps the decimal point a dot.
                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0} {1} 1 10 {2} {0}\n", f, p, 1700000000 + f * 0.1));
            }
        }
        // The temp file name carries the process id; callers delete it.
        string path = Path.Combine(Path.GetTempPath(), "viewer-paths-" + Environment.ProcessId + ".pcd");
        File.WriteAllText(path, sb.ToString());
        Crosstales.FB.FileBrowser.EnqueuePick(path);
        LocalDataController.Instance.UI_OpenLocalFile();
        Scene.Frames(1);
        lordalio.LocalDataPlayer.Instance.Player_PlayPause();
        // Waiting for x ≥ 2 means frame 2 or later is shown, so the file is playing and not just
        // loaded.
        Assert.True(Scene.Until(() => Points() == 20 && FirstX() >= 2, 5), "the file does not play");
        return path;
    }

    static int Capture()
    {
        SlowClick("CaptureButton");
        Assert.True(Scene.Until(() => Slow.SlowMotionTotalPoints > 0, 5), "no frame captured");
        // The captured frame's number is read from its first point, since x equals the frame id.
        return (int)FirstX();
    }

    [Fact]
    public void CapturedFrameOfAPlayingFileStepsPointByPoint()
    {
        Scene.Start();
        List<string> errors = Exceptions();
        string file = PlayFile();
        try
        {
            int frame = Capture();
            // All 20 points are captured, the tip shows their frame id, and the file player is
            // paused.
            Assert.Equal(20, Slow.SlowMotionTotalPoints);
            Assert.Equal("ID:" + frame, Slow.CaptureTip.text);
            Assert.True(lordalio.LocalDataPlayer.Instance.Pause);

            // Three Next clicks show 3 points and one Previous shows 2; 30 frames later it is
            // still 2 from the same frame, so stepping does not advance by itself.
            SlowClick("NextButton", 3);
            Assert.Equal(3, Points());
            SlowClick("PreviousButton");
            Assert.Equal(2, Points());
            Assert.Equal("[2/20]", Slow.PlayStateTips.text);
            Scene.Frames(30);
            Assert.Equal(2, Points());
            Assert.Equal(frame, (int)FirstX());
            Assert.Empty(errors);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void SlowMotionSpeedAndLengthButtonsSetItsSteps()
    {
        Scene.Start();
        string file = PlayFile();
        try
        {
            Capture();
            // Four clicks raise the length from 1 to 5.
            SlowClick("LengthUpButton", 4);
            Assert.Equal("5", Slow.UpdateLengthTips.text);
            // Eleven Down clicks bring the frequency to 0.
            SlowClick("FrequencyDownButton", 11);
            Assert.Equal(0f, Slow.SlowMotionUpdateFrequency);   // every other frame, at the fastest

            // Phantom mode on: its button shows its second child, and the steps go on.
            SlowClick("PhantomModeButton");
            Assert.True(Slow.transform.Find("PhantomModeButton/On").gameObject.activeSelf);
            Assert.False(Slow.transform.Find("PhantomModeButton/Off").gameObject.activeSelf);

            // At play the whole frame shows first, then 5 more points every other frame, and after
            // 20 it wraps to 0.
            SlowClick("PlayPauseButton");
            List<int> counts = new List<int>();
            for (int i = 0; i < 10; i++)
            {
                Engine.Frame();
                counts.Add(Points());
            }
            // The whole captured frame shows until the first step; at the end it starts again from 0.
            Assert.Equal(new[] { 20, 5, 5, 10, 10, 15, 15, 20, 20, 0 }, counts);
            // Phantom mode keeps colour mode 2 (custom gradient) on, as choosing it on the selector does.
            Assert.Equal(2, Global.Instance.ColorMode);
            Assert.Equal(2, GlobalRef.Instance.ColorModeSelector.index);
            Assert.True(GlobalRef.Instance.Mode_CustomGradient.gameObject.activeSelf);

            // Ten Down clicks stop at a length of 1.
            SlowClick("LengthDownButton", 10);
            Assert.Equal("1", Slow.UpdateLengthTips.text);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void StoppingSlowMotionResumesTheFileAndTheColours()
    {
        Scene.Start();
        string file = PlayFile();
        try
        {
            // The shader mode is saved before the capture switches it to 4.
            float shader = Global.Instance.CurrentShaderMode;
            int frame = Capture();
            Assert.Equal(4f, Global.Instance.CurrentShaderMode);
            SlowClick("NextButton");

            // Stop must end slow motion, restore the shader mode, unpause the file and show a
            // frame with a new id.
            SlowClick("StopButton");
            Assert.False(Slow.IsSuperSlowMotionMode);
            Assert.Equal(shader, Global.Instance.CurrentShaderMode);
            Assert.False(lordalio.LocalDataPlayer.Instance.Pause);
            Assert.True(Scene.Until(() => Points() == 20 && (int)FirstX() != frame, 5), "the file does not play on");
        }
        finally
        {
            File.Delete(file);
        }
    }
}
