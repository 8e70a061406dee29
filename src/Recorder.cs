/*
 * Screen recording is driven through a VideoCapture component on the same GameObject. Size, frame
 * rate, bitrate and save folder are kept in fields that UI handlers set by preset index, and
 * StartRecord copies them into VideoCapture. UI_StartRecording toggles between starting and
 * stopping and fades a recording indicator, while OnDestroy stops a capture still running. Each
 * setter posts a notification through Global with title and message in Chinese, English, Korean
 * and Japanese. A second group of methods shows whether FFmpegConfig finds FFmpeg and downloads a
 * file in a coroutine with a progress slider.
 */
using Crosstales.FB;
using DG.Tweening;
using OpenCVForUnity.CoreModule;
using Evereal.VideoCapture;
using Michsky.UI.Shift;
using System.Collections;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Recorder : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start rather than Awake, so other scripts' Awake cannot rely on it yet.
    /// </summary>
    public static Recorder Instance;
    private RenderTexture rt;
    private Texture2D screenShot;
    private int frameNum;
    private bool isRecording;
    private Mat FrameRgbMat;
    public Camera camera;
    private Thread recordTd;

    // Record Capture
    private VideoCapture videoCapture;
    /// <summary>
    /// These starting values are replaced in Start by the presets chosen there.
    /// </summary>
    private int width = 1920;
    private int height = 1080;
    private short rate = 25;
    private int bitrate = 2000;
    /// <summary>
    /// Only receives the save folder, in UI_SetSavePath.
    /// </summary>
    private FFmpegEncoder fFmpegEncoder = new FFmpegEncoder();
    private string videoName;
    private string videoPath;

    private string WINDOWS_FFMPEG_32_DOWNLOAD_URL = "https://evereal.s3-us-west-1.amazonaws.com/ffmpeg/4.2/x86/ffmpeg.exe";
    private string WINDOWS_FFMPEG_64_DOWNLOAD_URL = "https://evereal.s3-us-west-1.amazonaws.com/ffmpeg/4.2/x86_64/ffmpeg.exe";
    private string OSX_FFMPEG_DOWNLOAD_URL = "https://evereal.s3-us-west-1.amazonaws.com/ffmpeg/4.2.2/ffmpeg";

    public CanvasGroup RecordingAnime;
    public GameObject NoFFmpegTip;
    public GameObject DownloadTip;
    public SliderManager ProgressTip;
    public TextMeshProUGUI DownloadingTip;

    public int Width
    {
        get { return width; }
        set { width = value; }
    }

    public int Height
    {
        get { return height; }
        set { height = value; }
    }

    public short Rate
    {
        set { rate = value; }
    }

    public int Bitrate
    {
        get { return bitrate; }
        set { bitrate = value; }
    }

    /// <summary>
    /// VideoName and VideoPath only store the string; VideoPath does not create the folder or pass
    /// it on as UI_SetSavePath does.
    /// </summary>
    public string VideoName
    {
        set { videoName = value; }
    }

    public string VideoPath
    {
        set { videoPath = value; }
    }

    private void Awake()
    {
        // Awake must run before Start because UI_SetSavePath, called from Start, writes into
        // videoCapture.
        videoCapture = GetComponent<VideoCapture>();
        // Keeps the player updating when its window loses focus, so a recording in progress
        // continues.
        Application.runInBackground = true;
    }

    void Start()
    {
        if (Instance == null)
            Instance = this;
        // Defaults: index 4 gives 1920x1080, bitrate index 3 gives 3000, frame rate index 3 gives
        // 30, save path index 2 gives StreamingAssets/Recorder/. Each call posts a notification,
        // so Global.Instance must exist by now.
        UI_SetRecordResolution(4);
        UI_SetRecordBitrate(3);
        UI_SetRecordFrameRate(3);
        UI_SetSavePath(2);
    }

    public void StartRecord()
    {
        isRecording = true;
        // Settings are copied only at start, so preset changes during a recording apply to the
        // next one.
        videoCapture.frameRate = rate;
        videoCapture.bitrate = bitrate;
        videoCapture.frameWidth = width;
        videoCapture.frameHeight = height;
        videoCapture.StartCapture();
    }

    /// <summary>
    /// Stores the arguments in the fields, gives the folder to VideoCapture and starts the capture
    /// through StartRecord, which copies the size and rate into VideoCapture.
    /// </summary>
    public void StartRecord(string videoPath, string videoName, int width, int height, short rate = 25)
    {
        VideoPath = videoPath;
        VideoName = videoName;
        Width = width;
        Height = height;
        // The frame rate falls back to 25 when the caller omits it.
        Rate = rate;
        videoCapture.saveFolder = videoPath;
        StartRecord();
    }

    public void StopRecord()
    {
        // Clearing the flag here keeps OnDestroy from stopping the capture a second time.
        isRecording = false;
        videoCapture.StopCapture();
    }

    private void OnDestroy()
    {
        if (isRecording)
        {
            StopRecord();
        }
    }

    /// <summary>
    /// 获取录制视频名
    /// </summary>
    public void UI_SetFileName(TMP_InputField inputField)
    {
        // An empty field replaces the name with a fresh timestamp name instead of keeping the old
        // one.
        if (!string.IsNullOrEmpty(inputField.text))
        {
            videoName = inputField.text;
        }
        else
        {
            // Removing the colons leaves the year through second as one run of fourteen digits
            // after "RecordVideo_".
            videoName = "RecordVideo_" + System.DateTime.Now.ToString("yyyy:MM:dd:HH:mm:ss").Replace(":", "");
        }

        Global.Instance.Notifications("视频录制", "录制文件名变更为" + videoName, "Video record", "The recording file name is changed to " + videoName, "비디오 녹화", "녹화 파일명이 " + videoName + "로 변경되었습니다.", "ビデオ録画", "録画ファイル名が" + videoName + "に変更されました。");
    }

    /// <summary>
    /// 获取当前录制的视频文件名
    /// </summary>
    string GetVideoName()
    {
        // Overwrites the stored name on every call, so two calls a second apart give different
        // names.
        videoName = "RecordVideo_" + System.DateTime.Now.ToString("yyyy:MM:dd:HH:mm:ss").Replace(":", "");
        return videoName;
    }

    /// <summary>
    /// 获取宽高
    /// </summary>
    public void UI_SetRecordResolution(int Index)
    {
        // For example index 2 sets 1280x720 and the notice says "720p"; an index outside 0 to 6
        // keeps the current size but still posts the notice.
        switch (Index)
        {
            case 0:
                width = 854;
                height = 480;
                break;
            case 1:
                width = 1024;
                height = 576;
                break;
            case 2:
                width = 1280;
                height = 720;
                break;
            case 3:
                width = 1600;
                height = 900;
                break;
            case 4:
                width = 1920;
                height = 1080;
                break;
            case 5:
                width = 2560;
                height = 1440;
                break;
            case 6:
                width = 3840;
                height = 2160;
                break;
        }

        Global.Instance.Notifications("视频录制",
            "目标录制分辨率变更为" + height + "p", "Video record", "Target recording resolution changed to " + height + "p",
            "비디오 녹화", "목표 녹화 해상도가 " + height + "로 변경되었습니다.",
            "ビデオ録画", "目標録画解像度が" + height + "に変更されました。");
    }

    /// <summary>
    /// 获取录制帧率
    /// </summary>
    public void UI_SetRecordFrameRate(int Index)
    {
        // Indices 0 to 4 map to 10, 20, 24, 30 and 60 frames per second; any other index keeps the
        // current rate.
        switch (Index)
        {
            case 0:
                rate = 10;
                break;
            case 1:
                rate = 20;
                break;
            case 2:
                rate = 24;
                break;
            case 3:
                rate = 30;
                break;
            case 4:
                rate = 60;
                break;
        }

        Global.Instance.Notifications("视频录制",
            "目标录制帧率变更为" + rate + "帧", "Video record", "Target record frame rate switch to " + rate,
            "비디오 녹화", "목표 녹화 프레임 속도가" + rate + "프레임으로 변경되었습니다.",
            "ビデオ録画", "目標録画フレームレートが" + rate + "フレームに変更されました。");
    }

    /// <summary>
    /// 获取录制比特率
    /// </summary>
    public void UI_SetRecordBitrate(int Index)
    {
        // Goes through the Bitrate property; index 5, for example, gives 6000, and indices outside
        // 0 to 7 keep the current value.
        switch (Index)
        {
            case 0:
                Bitrate = 800;
                break;
            case 1:
                Bitrate = 1200;
                break;
            case 2:
                Bitrate = 2000;
                break;
            case 3:
                Bitrate = 3000;
                break;
            case 4:
                Bitrate = 4000;
                break;
            case 5:
                Bitrate = 6000;
                break;
            case 6:
                Bitrate = 8000;
                break;
            case 7:
                Bitrate = 10000;
                break;
        }

        Global.Instance.Notifications("视频录制",
            "目标录制帧率变更为" + rate + "帧", "Video record", "Target record frame rate switch to " + rate,
            "비디오 녹화", "목표 녹화 프레임 속도가" + rate + "프레임으로 변경되었습니다.",
            "ビデオ録画", "目標録画フレームレートが" + rate + "フレームに変更されました。");
    }

    /// <summary>
    /// 获取录制地点
    /// </summary>
    public void UI_SetSavePath(int Index)
    {
        // Every path ends in "/" so a file name can be appended directly; an index outside 0 to 2
        // keeps the previous folder but still runs the steps below.
        switch (Index)
        {
            case 0:
                // DoNotVerify returns the desktop path without checking it exists; the check below
                // creates it if needed.
                videoPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop, System.Environment.SpecialFolderOption.DoNotVerify) + "/";

                Global.Instance.Notifications("视频录制", "保存路径为桌面路径",
                    "Video record", "File path is desktop path", "비디오 녹화", "저장 경로는 바탕화면 경로입니다.", "ビデオ録画", "保存パスはデスクトップパスです。");
                
                break;
            case 1:
                // This is the process working directory, which can differ from the folder holding
                // the executable.
                videoPath = System.Environment.CurrentDirectory + "/";
                
                Global.Instance.Notifications("视频录制", "保存路径为Metaview根目录路径",
                    "Video record", "File path is metaview root path", "비디오 녹화", "저장 경로는 Metaview 루트 디렉토리 경로입니다.", "ビデオ録画", "保存パスはMetaviewルートディレクトリパスです。");
                
                break;
            case 2:
                videoPath = Application.streamingAssetsPath + "/Recorder/";
                
                Global.Instance.Notifications("视频录制", "保存路径为Metaview录像文件夹路径",
                    "Video record", "File path is recorder folder path", "비디오 녹화", "저장 경로는 Metaview 녹화 폴더 경로입니다.", "ビデオ録画", "保存パスはMetaview録画フォルダパスです。");
                
                break;
        }

        // CreateDirectory also creates any missing parent folders.
        if (!System.IO.Directory.Exists(videoPath))
        {
            System.IO.Directory.CreateDirectory(videoPath);
        }

        // The encoder and the capture component are given the same folder.
        fFmpegEncoder.saveFolderFullPath = videoPath;
        videoCapture.saveFolder = videoPath;
    }

    public void UI_OpenFolder()
    {
        // Opens the platform's file browser at the current save folder.
        FileBrowser.ShowFolder(videoPath);
    }

    public void UI_StartRecording()
    {
        // isRecording decides whether this press starts or stops, so one button serves both.
        if (!isRecording)
        {
            // Tweens the indicator's alpha to full over 0.1 seconds.
            RecordingAnime.DOFade(1, 0.1f);
            // A name is generated only when none is set, so one timestamp name stays in use for
            // later recordings until UI_SetFileName changes it.
            if (string.IsNullOrEmpty(videoName))
            {
                videoName = "RecordVideo_" + System.DateTime.Now.ToString("yyyy:MM:dd:HH:mm:ss").Replace(":", "");
            }

            StartRecord();

            Global.Instance.Notifications("视频录制",
                "开始视频录制,再次点击即可停止录制",
                "Video record", "Start recording video, click again to stop recording",
                "비디오 녹화", "비디오 녹화를 시작합니다. 다시 클릭하면 녹화가 중지됩니다.",
                "ビデオ録画", "ビデオ録画を開始します。再度クリックすると録画が停止します。");
        }
        else
        {
            RecordingAnime.DOFade(0, 0.1f);

            StopRecord();
            Global.Instance.Notifications("视频录制",
                "视频录制已停止",
                "Video record", "Video recording has stopped",
                "비디오 녹화", "비디오 녹화가 중지되었습니다.",
                "ビデオ録画", "ビデオ録画が停止しました。");
        }
    }
    
    
    /// <summary>
    /// FFmpeg下载相关功能
    /// </summary>
    public void UI_CheckFFmpeg()
    {
        // The missing-FFmpeg tip shows only when FFmpegConfig.IsExist is false; the download
        // prompt is shown again and the progress bar hidden.
        NoFFmpegTip.SetActive(!FFmpegConfig.IsExist());
        DownloadTip.SetActive(true);
        ProgressTip.gameObject.SetActive(false);
    }

    public void UI_DownloadFFmpeg()
    {
        // When FFmpeg is not found this method does nothing.
        if (FFmpegConfig.IsExist())
        {
            Global.Instance.Notifications("视频录制", "已检测到FFmpeg,请勿重复下载",
                "Video record", "FFmpeg detected, please do not repeat the download", "비디오 녹화", "FFmpeg이 감지되었습니다. 중복 다운로드하지 마세요.", "ビデオ録画", "FFmpegが検出されました。重複してダウンロードしないでください。");
        }
    }

    /// <summary>
    /// Needs StartCoroutine to run; it swaps the download prompt for the progress bar while the
    /// request is in flight.
    /// </summary>
    private IEnumerator DownloadFFmpegCoroutine(string downloadUrl, string savePath)
    {
        Debug.Log("Download FFmpeg in the background, please wait a few minutes until complete...");
        
        DownloadTip.SetActive(false);
        ProgressTip.gameObject.SetActive(true);
        using (UnityWebRequest webRequest = UnityWebRequest.Get(downloadUrl))
        {
            // DownloadHandlerBuffer holds the whole file in memory until it is written to
            // savePath.
            webRequest.downloadHandler = new DownloadHandlerBuffer();
            var asyncOperation = webRequest.SendWebRequest();
            // Language 0 selects the Chinese text; every other value selects English.
            DownloadingTip.text = MultiLanguage.Instance.CurrentLanguage == 0 ? "正在下载..." : "Downloading...";
            while (!asyncOperation.isDone)
            {
                // Progress from 0 to 1 is scaled to percent, e.g. 0.42 becomes 42, so the slider
                // is expected to span 0 to 100.
                float progress = Mathf.Clamp01(asyncOperation.progress) * 100;
                Debug.Log($"Download progress: {progress}%");
                ProgressTip.mainSlider.value = progress;
                // Yields once per frame, so the bar updates each frame until the request finishes.
                yield return null;
            }
            
            // 检查下载是否成功
            if (webRequest.result != UnityWebRequest.Result.Success)
            {
                // On failure the prompt returns and the bar hides; yield break still leaves the
                // using block and disposes the request.
                Debug.Log("Download FFmpeg failed: " + webRequest.error);
                DownloadTip.SetActive(true);
                ProgressTip.gameObject.SetActive(false);
                yield break;
            }

            // 保存文件到指定路径
            System.IO.File.WriteAllBytes(savePath, webRequest.downloadHandler.data);
        }

        // Reached only after a successful download whose bytes were written to savePath, replacing
        // any file already there.
        Debug.Log("Download FFmpeg complete!");
        ProgressTip.mainSlider.value = 100;
        DownloadingTip.text = MultiLanguage.Instance.CurrentLanguage == 0 ? "正在处理..." : "Processing...";
        // Waits one second before UI_CheckFFmpeg rechecks for FFmpeg and resets the tips.
        yield return new WaitForSeconds(1);
        UI_CheckFFmpeg();
    }
}
