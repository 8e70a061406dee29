// J16 screen recording through the recorder panel's handlers (ffmpeg), J17 camera projection with
// Velnovik_Cali (OpenCVForUnity handing on to OpenCvSharp4).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Evereal.VideoCapture;
using OpenCVForUnity.CoreModule;
using UnityEngine;
using Xunit;

public class RecorderTests
{
    /// <summary>
    /// Builds an empty per-test folder under the system temp directory, named by the test's label
    /// and the process id. Any folder left from an earlier run with the same id is deleted
    /// recursively and then recreated. Because of this, the later Directory.GetFiles(...).Single()
    /// calls find only the video the current test wrote.
    /// </summary>
    static string Temp(string name)
    {
        string folder = Path.Combine(Path.GetTempPath(), "viewer-recorder-" + name + "-" + Environment.ProcessId);
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
        Directory.CreateDirectory(folder);
        return folder;
    }

    [Fact]
    public void RecordsAVideoOfTheChosenSizeIntoTheChosenFolder()
    {
        Scene.Start();
        Recorder recorder = Recorder.Instance;
        VideoCapture capture = recorder.GetComponent<VideoCapture>();
        // The Desktop of a user whose home has no Desktop folder yet.
        string home = Temp("home");
        // Nothing creates this Desktop folder here, so the video found in it at the end must have
        // been written under the temporary home.
        string folder = Path.Combine(home, "Desktop");
        string realHome = Environment.GetEnvironmentVariable("HOME");
        try
        {
            // HOME is swapped only while the settings handlers run. The test relies on
            // UI_SetSavePath(0) resolving its folder from HOME at that call. The finally block
            // restores the real HOME even if a handler throws.
            Environment.SetEnvironmentVariable("HOME", home);
            // Dropdown indexes: the checks below expect index 0 resolution and index 2 frame rate
            // to give 854x480 at 24 fps.
            recorder.UI_SetRecordResolution(0);
            recorder.UI_SetRecordFrameRate(2);
            recorder.UI_SetRecordBitrate(0);
            recorder.UI_SetSavePath(0);
        }
        finally
        {
            Environment.SetEnvironmentVariable("HOME", realHome);
        }

        // The same handler toggles, so this call starts recording and the call after the frames
        // stops it.
        recorder.UI_StartRecording();
        Scene.Frames(60);
        Assert.Equal(1f, recorder.RecordingAnime.alpha);
        recorder.UI_StartRecording();
        // The stopped capture counts as finished once its status is back to READY; Until paces
        // frames in real time and gives up after 10 seconds.
        Assert.True(Scene.Until(() => capture.status == CaptureStatus.READY));
        Scene.Frames(10);

        string video = Directory.GetFiles(folder, "*.mp4").Single();
        Assert.Equal("854,480,24/1", Probe(video, "stream=width,height,r_frame_rate"));
        // Accepts 23 to 26 frames rather than one exact count, so small timing differences in
        // start and stop don't fail the test.
        Assert.InRange(int.Parse(Probe(video, "stream=nb_frames")), 23, 26);
        Assert.Equal(0f, recorder.RecordingAnime.alpha);
        Assert.Equal("Video recording has stopped", GlobalRef.Instance.UniversalNotification.description);
        recorder.UI_OpenFolder();
        // The opened path is the Desktop folder with a trailing "/" appended.
        Assert.Equal(folder + "/", Crosstales.FB.FileBrowser.Shown.Last().path);
    }

    [Fact]
    public void StartRecordWithSettingsRecordsWithThemAndStopsAtTheToggle()
    {
        Scene.Start();
        Recorder recorder = Recorder.Instance;
        VideoCapture capture = recorder.GetComponent<VideoCapture>();
        string folder = Temp("settings") + "/";

        // Arguments are folder, file name, width, height and frame rate; the probe below expects
        // exactly 640, 360 and 10/1.
        recorder.StartRecord(folder, "clip", 640, 360, 10);
        Scene.Frames(60);
        // Here the toggle stops the recording that StartRecord began.
        recorder.UI_StartRecording();
        Assert.True(Scene.Until(() => capture.status == CaptureStatus.READY));

        Assert.Equal("640,360,10/1", Probe(Directory.GetFiles(folder, "*.mp4").Single(), "stream=width,height,r_frame_rate"));
    }

    [Fact]
    public void CheckFFmpegShowsTheMissingTipOnlyWithoutFFmpeg()
    {
        Scene.Start();
        Recorder recorder = Recorder.Instance;
        string path = Environment.GetEnvironmentVariable("PATH");
        try
        {
            // PATH points at an empty folder, so the ffmpeg lookup finds nothing and both the
            // missing tip and the download tip show.
            Environment.SetEnvironmentVariable("PATH", Temp("nopath"));
            recorder.UI_CheckFFmpeg();
            Assert.True(recorder.NoFFmpegTip.activeSelf);
            Assert.True(recorder.DownloadTip.activeSelf);
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
        }
        // With PATH restored, the same check hides the missing tip and the progress tip.
        recorder.UI_CheckFFmpeg();
        Assert.False(recorder.NoFFmpegTip.activeSelf);
        Assert.False(recorder.ProgressTip.gameObject.activeSelf);
    }

    // ffprobe's values of the first video stream, comma-separated.
    static string Probe(string file, string entries)
    {
        // -v error keeps only errors, v:0 picks the first video stream, and csv=p=0 prints bare
        // values separated by commas. The file path is quoted so spaces in the temp path stay in
        // one argument. ffprobe itself must be on PATH.
        ProcessStartInfo info = new ProcessStartInfo("ffprobe", "-v error -select_streams v:0 -show_entries " + entries + " -of csv=p=0 \"" + file + "\"")
        {
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        using Process p = Process.Start(info);
        // Output is read to the end before WaitForExit, so a full pipe cannot block the child
        // while the test waits.
        string output = p.StandardOutput.ReadToEnd().Trim();
        p.WaitForExit();
        return output;
    }
}

public class CameraProjectionTests
{
    [Fact]
    public void CalibrationPointsProjectNearTheirPixels()
    {
        Scene.Start();
        Velnovik_Cali cali = Velnovik_Cali.Instance;
        // objPoints holds doubles; they become float Vector3s, the form ChangeV3ToV2 takes.
        Vector3[] points = cali.objPoints.Select(p => new Vector3((float)p.x, (float)p.y, (float)p.z)).ToArray();

        Vector2[] pixels = cali.ChangeV3ToV2(points);

        Assert.Equal(4, pixels.Length);
        for (int i = 0; i < 4; i++)
        {
            // Before the fusion preset, each projected point need only fall within 40 pixels of
            // its image point.
            Assert.InRange(Vector2.Distance(pixels[i], new Vector2((float)cali.imgPoints[i].x, (float)cali.imgPoints[i].y)), 0f, 40f);
        }

        // The fusion preset typed in the terminal solves the pose from the same points: they land on their pixels.
        CommandTerminal.Terminal.SubmitLine("Set_CameraFusionTask true");
        pixels = cali.ChangeV3ToV2(points);
        for (int i = 0; i < 3; i++)
        {
            Assert.InRange(Vector2.Distance(pixels[i], new Vector2((float)cali.imgPoints[i].x, (float)cali.imgPoints[i].y)), 0f, 1f);
        }

        // More points than the buffer made at start holds are all projected.
        pixels = cali.ChangeV3ToV2(Enumerable.Repeat(points[0], 400000).ToArray());
        // Only the last point is checked beyond the count; it must land within 1 pixel of the
        // first image point like the rest.
        Assert.Equal(400000, pixels.Length);
        Assert.InRange(Vector2.Distance(pixels[^1], new Vector2((float)cali.imgPoints[0].x, (float)cali.imgPoints[0].y)), 0f, 1f);
    }

    [Fact]
    public void PointsTakeTheirColourFromTheImage()
    {
        Scene.Start();
        // A 4x4 three-channel float image with every pixel zero except the one set below.
        Mat image = new Mat(4, 4, CvType.CV_32FC3);
        // Row 1, column 2 gets 255, 51 and 102; divided by 255 these give 1, 0.2 and 0.4.
        image.put(1, 2, 255, 51, 102);

        // Point (2.5, 1.5) falls in column 2, row 1, the pixel set above. Point (0,0) reads an
        // all-zero pixel. In (4,1) x equals the width, and in (-1,2) x is negative.
        Color[] colours = Velnovik_Cali.Instance.GiveClrToPoint(new[] { new Vector2(2.5f, 1.5f), new Vector2(0, 0), new Vector2(4, 1), new Vector2(-1, 2) }, image);

        Assert.Equal(new Color(1f, 0.2f, 0.4f, 1f), colours[0]);
        // An all-zero pixel is expected to give green, not black.
        Assert.Equal(Color.green, colours[1]);
        // Both points outside columns 0 to 3 are expected to come back white.
        Assert.Equal(Color.white, colours[2]);
        Assert.Equal(Color.white, colours[3]);
    }
}
