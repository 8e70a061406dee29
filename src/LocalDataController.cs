using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The local data player's panel: the file chosen to play, the play speed, the play/pause button,
/// the progress and file name texts, the bag video image and the Apollo channel UI. The player
/// (lordalio.LocalDataPlayer) reads and updates it.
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

    private void Awake()
    {
        Instance = this;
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
    }

    /// <summary>
    /// Plays the file named on the command line.
    /// </summary>
    public void PlayData_ByCommondLine(string filePath)
    {
    }
}
