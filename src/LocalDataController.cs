using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Draverix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The local data player's panel: opening a recorded file (the open dialog and the probe), the file
/// chosen to play, the play speed, the play/pause button, the progress and file name texts, the bag
/// video image and the Apollo channel UI. The player (lordalio.LocalDataPlayer) reads and updates
/// it; the transport buttons call the player's Player_* handlers.
/// </summary>
public class LocalDataController : MonoBehaviour
{
    public static LocalDataController Instance;

    /// <summary>
    /// Which panel opened the shared file dialog; its result goes to that panel only.
    /// </summary>
    public enum FileUser
    {
        LocalDataPlayer,
        LiDARCURL
    }

    /// <summary>
    /// The file (or files) chosen to play.
    /// </summary>
    [Serializable]
    public class PointCloudFileDetails
    {
        /// <summary>
        /// Number of frames of the file.
        /// </summary>
        public int PointCloudFrameCount;
        /// <summary>
        /// Full path of the file; for several files, their names each followed by ';'.
        /// </summary>
        public string PointCloudFileFullPath = "";
        /// <summary>
        /// Shows the folder of the chosen files.
        /// </summary>
        public TextMeshProUGUI PointCloudFilePath;
    }

    public PointCloudFileDetails selectedPointCloudFileDetails = new PointCloudFileDetails();
    public PlayingFilesType currentPlayingFilesType = PlayingFilesType.single;
    public FileUser CurrentFileUser = FileUser.LocalDataPlayer;

    /// <summary>
    /// Play speed; 1 is real time, from 2 up frames are skipped.
    /// </summary>
    public float PlaySpeed = 1f;
    /// <summary>
    /// When true, opening another file keeps the camera pose.
    /// </summary>
    public bool DoNotResetPose;

    [Header("Player UI")]
    public Image PlayPause;
    public Sprite Play;
    public Sprite Pause;
    /// <summary>
    /// "[ frame / frames ]".
    /// </summary>
    public TextMeshProUGUI Tip_PlayProgress;
    public TextMeshProUGUI Tip_FileName_Player;

    [Header("Bag video and Apollo")]
    /// <summary>
    /// The panel that shows the bag's images; images are decoded only while it is open.
    /// </summary>
    public Michsky.UI.Shift.FriendsPanelManager BagVideoPanel;
    public RawImage VideoImage;
    /// <summary>
    /// Opens the Apollo channel settings; shown while Apollo records play.
    /// </summary>
    public GameObject ApolloButton;
    /// <summary>
    /// The Apollo record's point-cloud channels; the one chosen is played.
    /// </summary>
    public Michsky.UI.Shift.HorizontalSelector ApolloPointCloudChannelSelector;
    /// <summary>
    /// The Apollo record's box channels; the one chosen is drawn.
    /// </summary>
    public Michsky.UI.Shift.HorizontalSelector ApolloBoxChannelSelector;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        Crosstales.Common.Util.Singleton<Crosstales.FB.FileBrowser>.Instance.OnOpenFilesComplete += onOpenFilesComplete;
    }

    /// <summary>
    /// The open button: the file dialog for one recorded file, or several PCD files or Apollo
    /// records played as one.
    /// </summary>
    public void UI_OpenLocalFile()
    {
        CurrentFileUser = FileUser.LocalDataPlayer;
        Crosstales.FB.ExtensionFilter[] extensions =
        {
            new Crosstales.FB.ExtensionFilter("Point cloud files", "beltarix_pc", "beltarix_pc_xyz", "pcap", "bag", "pcd", "csv", "record"),
            new Crosstales.FB.ExtensionFilter("All files", "*"),
        };
        Crosstales.Common.Util.Singleton<Crosstales.FB.FileBrowser>.Instance.OpenFilesAsync("Open file", "", "", true, extensions);
    }

    private void onOpenFilesComplete(bool selected, string singleFile, string[] files)
    {
        // The dialog is shared with other panels; only this panel's picks are played here.
        if (CurrentFileUser != FileUser.LocalDataPlayer || !selected)
        {
            return;
        }
        OpenFiles(files != null && files.Length > 0 ? files : new[] { singleFile });
    }

    /// <summary>
    /// Makes the chosen files the player's source: probes them, fills the file details, the file
    /// name and progress texts, and leaves the player paused at its first frame.
    /// </summary>
    private bool OpenFiles(string[] files)
    {
        lordalio.LocalDataPlayer player = lordalio.LocalDataPlayer.Instance;
        player.Player_Pause();
        MeshesManager.Instance.ClearAllMeshData();
        player.currentApolloFileIndex = 0;
        player.ReadFileOffset = 0;

        string folder = Path.GetDirectoryName(Path.GetFullPath(files[0]));
        int frames;
        bool isBag = false;
        if (files.Length > 1)
        {
            // Several files play one after another, one slider step per PCD file or one record
            // after another; the full path lists their names each followed by ';'.
            currentPlayingFilesType = files.All(f => f.ToLower().EndsWith(".pcd")) ? PlayingFilesType.multiPcd : PlayingFilesType.multiRecord;
            selectedPointCloudFileDetails.PointCloudFileFullPath = string.Concat(files.Select(f => Path.GetFileName(f) + ";"));
            frames = files.Length;
            Tip_FileName_Player.text = Path.GetFileName(files[0]);
        }
        else
        {
            currentPlayingFilesType = PlayingFilesType.single;
            string path = files[0];
            string format = Path.GetExtension(path).TrimStart('.').ToLower();
            if (format == "bag")
            {
                LocalDataConverterUIController.Instance.ClearBagTopics();
            }
            LocalFileMsg msg = player.GetLocalFileMsg(format, path);
            frames = msg.frames;
            selectedPointCloudFileDetails.PointCloudFileFullPath = path;
            player.FilePath = path;
            Tip_FileName_Player.text = Path.GetFileName(path);
            isBag = format == "bag";
            // An Apollo record lists its channels at its first play.
            player.apolloIsFirstTimePlay = msg.isApollo;
            ApolloButton.SetActive(msg.isApollo);
        }
        selectedPointCloudFileDetails.PointCloudFilePath.text = folder;
        player.MaxFrameCount = frames;
        if (currentPlayingFilesType == PlayingFilesType.single)
        {
            // A bag's frame count follows the topics chosen in the selectors.
            frames = player.GetMaxFrameCount();
            if (isBag)
            {
                LocalDataConverterUIController.Instance.ShowBagTopics();
            }
        }
        ShowFrameCount(frames);
        Player_ResetPlaySpeed();
        if (!DoNotResetPose)
        {
            MouseRViz.Instance.ResetPose();
        }
        return frames > 0;
    }

    /// <summary>
    /// After another bag topic or Apollo channel is chosen: the player pauses at the first frame
    /// of the new frame count.
    /// </summary>
    public void Player_RecountFrames()
    {
        lordalio.LocalDataPlayer player = lordalio.LocalDataPlayer.Instance;
        player.Player_Pause();
        if (player.FilePath.ToLower().EndsWith(".bag"))
        {
            ShowFrameCount(player.GetMaxFrameCount());
        }
        else
        {
            ShowFrameCount(player.MaxFrameCount = player.GetMaxCount_ApolloByMsgChannelName(player.FilePath, player.selectChannelName_PointCloud));
        }
    }

    private void ShowFrameCount(int frames)
    {
        lordalio.LocalDataPlayer player = lordalio.LocalDataPlayer.Instance;
        selectedPointCloudFileDetails.PointCloudFrameCount = frames;
        player.realFrameid = player.FrameIndex_ForRecord = 0;
        player.Slider_DataPlayer.mainSlider.minValue = 1;
        player.Slider_DataPlayer.mainSlider.maxValue = Mathf.Max(frames, 1);
        player.Slider_DataPlayer.mainSlider.value = 1;
        Tip_PlayProgress.text = $"[ {(frames > 0 ? 1 : 0)} / {frames} ]";
    }

    /// <summary>
    /// The speed buttons: 1 is real time, below 1 slower, from 2 up frames are skipped.
    /// </summary>
    public void Player_ChangePlaySpeed(float speed)
    {
        if (speed > 0)
        {
            PlaySpeed = speed;
        }
    }

    /// <summary>
    /// Back to real-time speed.
    /// </summary>
    public void Player_ResetPlaySpeed()
    {
        PlaySpeed = 1f;
    }

    /// <summary>
    /// Fills the Apollo channel choices with the point-cloud and box channels of the record
    /// played; null clears them.
    /// </summary>
    public void Apollo_InitializeUI(List<string> pointCloudChannels, List<string> boxChannels)
    {
        FillChannels(ApolloPointCloudChannelSelector, pointCloudChannels, channel =>
        {
            lordalio.LocalDataPlayer.Instance.selectChannelName_PointCloud = channel;
            Player_RecountFrames();
        });
        FillChannels(ApolloBoxChannelSelector, boxChannels, channel => lordalio.LocalDataPlayer.Instance.selectChannelName_Box = channel);
    }

    private static void FillChannels(Michsky.UI.Shift.HorizontalSelector selector, List<string> channels, Action<string> choose)
    {
        selector.itemList.Clear();
        selector.index = 0;
        foreach (string channel in channels ?? new List<string>())
        {
            selector.CreateNewItem(channel);
            selector.itemList[selector.itemList.Count - 1].onValueChanged.AddListener(() => choose(channel));
        }
    }

    /// <summary>
    /// Plays the file named on the command line.
    /// </summary>
    public void PlayData_ByCommondLine(string filePath)
    {
        if (OpenFiles(new[] { filePath }))
        {
            lordalio.LocalDataPlayer.Instance.Player_PlayPause();
        }
    }
}
