/*
 * Drives a networked lidar over HTTP: it reads and sets the device's work, reflectance and return
 * modes and its ROI centre, records captures to disk, sends single device commands from a tool
 * panel, and uploads firmware. Settings flow both ways. CheckFlow sends four queries one after
 * another, onRequestFinished drops each reply into shared fields that the coroutine polls, and the
 * values are pushed into the dropdowns and angle fields. User edits go the other way through the
 * Send methods, each calling CheckURI first to rebuild host:port from the active connection.
 * Recording is either a streamed HTTP capture written fragment by fragment, or a toggle of the UDP
 * or pcap recorders. The command tool uses its own IP and port fields, checked by CheckIP, and
 * sends CURL member names as query text.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;

using BestHTTP;
using BestHTTP.Forms;
using BestHTTP.Examples.Websockets;
using UnityEngine;
using UnityEngine.Networking;
using Michsky.UI.Shift;
using TMPro;
using UnityEngine.UI;


/// <summary>
/// HTTP callbacks, coroutines and UI handlers all share the fields below, including one request
/// handle and the two ROI angles, so a change in one path is seen by the others on their next read.
/// </summary>
public class LidarController : MonoBehaviour
{
    /// <summary>
    /// Device host and port as "ip:port". CheckURI rebuilds it before each settings request, and
    /// every settings URL is built from it; URIRecord is CheckURI's working copy.
    /// </summary>
    private string URI = "";
    private string URIRecord = "";
    /// <summary>
    /// Device IP without the port. StartRecordingData hands it to the pcap recorder as the source
    /// address.
    /// </summary>
    private string IP = "";
    /// <summary>
    /// Last work mode actually sent to the device. When the user picks index 0 the dropdown is put
    /// back on this value. The reflectance and return mode fields below do the same for their
    /// modes.
    /// </summary>
    private int WorkModeRecord = 1;
    private int ReflectanceModeRecord = 1;
    private int ReturnModeRecord = 1;
    /// <summary>
    /// Each send overwrites this one handle, so it refers to the most recently built request.
    /// </summary>
    private HTTPRequest request;
    /// <summary>
    /// Replies that contain a comma are split into this array; the others go to responseKeyValue.
    /// CheckFlow polls these two fields to learn that a reply arrived, and clears the one it
    /// consumed before sending the next query.
    /// </summary>
    private string[] responseKeyValues;
    private string responseKeyValue;
    /// <summary>
    /// 1024 × 1024 bytes, used to show the size of a streamed capture in MB.
    /// </summary>
    private const float sizeMB = 1048576f;
    /// <summary>
    /// Names the settings query in flight, so onRequestFinished knows which dropdown or field a
    /// reply belongs to.
    /// </summary>
    private RequestCommands CurrentRequest = RequestCommands.none;
    /// <summary>
    /// When set, the next Send call only refreshes the UI from its argument, then clears the flag
    /// without contacting the device.
    /// </summary>
    bool UpdateUIOnly = false;
    private int RecordMode = 1;//0-Manual,1-SDK
    /// <summary>
    /// Command chosen in the tool dropdown. RespondedCURL below is the one whose reply is currently
    /// shown, and it names the saved reply file.
    /// </summary>
    private CURL SelectedCURL = CURL.get_usage;
    private CURL RespondedCURL = CURL.get_usage;
    /// <summary>
    /// Shown or hidden by TempCloseConnectionFirst.
    /// </summary>
    public GameObject ConnectionFirst;

    // Singleton
    public static LidarController Instance;

    /// <summary>
    /// Set true when a get_mode reply arrives and false when a get_mode request gets no response.
    /// </summary>
    [HideInInspector]
    public bool NowConnectingLidar = false;

    [Header("Lidar Controller")]
    public Michsky.UI.ModernUIPack.CustomDropdown WorkModeDropdown;
    public Michsky.UI.ModernUIPack.CustomDropdown ReflectanceDropdown;
    public Michsky.UI.ModernUIPack.CustomDropdown ReturnModeDropdown;
    /// <summary>
    /// ROI centre angles in degrees, shared by the input fields, both sliders, the draggable marker
    /// and the R+click shortcut.
    /// </summary>
    private float H_Angle = 0;
    private float V_Angle = 0;
    public TMP_InputField H_Angle_IPF;
    public TMP_InputField V_Angle_IPF;
    public SliderManager H_Angle_Slider;
    public SliderManager V_Angle_Slider;
    public RectTransform ROICenter;
    /// <summary>
    /// Seconds accumulated while dragging. One timer serves the marker and both sliders, and a
    /// set_roi request goes out each time it passes 0.2.
    /// </summary>
    private float DragTimer = 0;

    [Header("Lidar LidarCheckFlow")]
    LidarCheckFlow CurrentCheckState = LidarCheckFlow.Standby;
    /// <summary>
    /// Frames waited so far for the current CheckFlow reply; set back to 0 on a reply and on a
    /// timeout.
    /// </summary>
    private int CheckCount = 0;

    [Header("LidarRecorder")]
    public Michsky.UI.ModernUIPack.CustomDropdown FilePathDropdown;
    public Michsky.UI.ModernUIPack.CustomDropdown FileFormatDropdown;
    public SettingsButton FramesOrMiBDescription;
    public TMP_InputField RecordUnitIPF;
    public TMP_InputField FileNameIPF;
    public TextMeshProUGUI FileRecordState;
    /// <summary>
    /// Full record path, folder/name.extension, built by GetCompletePath.
    /// </summary>
    private string LidarRecord_CompletePath;
    /// <summary>
    /// Path the streamed capture is actually written to; OnDataDownloaded sets it on each fragment.
    /// </summary>
    private string LidarRecord_WritePath;
    private string LidarRecord_FilePath;
    /// <summary>
    /// Empty means a default name is chosen at record time, from the capture reply's header or from
    /// a timestamp.
    /// </summary>
    private string LidarRecord_FileName;
    /// <summary>
    /// Also sent as the capture type in manual recording, so it has to be a type the device
    /// accepts.
    /// </summary>
    private string LidarRecord_FileExtension;
    /// <summary>
    /// Meaning depends on mode and format: frames, MiB, channel or count in manual mode, seconds in
    /// SDK mode. SetRecordingUnit keeps it in range and copies it to the UDP recorder.
    /// </summary>
    private int RecordUnit = 1;
    /// <summary>
    /// Bytes written in the current streamed capture. Zero means the next fragment starts a new
    /// file.
    /// </summary>
    private float DataRecordLength = 0;
    /// <summary>
    /// Timer and flag used by ButtonRecover, which counts up only while NeedButtonRecover is set.
    /// </summary>
    private float DataRecordButtonRecoverTimer = 0;
    private bool NeedButtonRecover = false;
    /// <summary>
    /// True while capture fragments keep arriving. FinishRecordingEvent clears it once
    /// RecordFinishTimer runs out, one second after the last fragment.
    /// </summary>
    private bool InRecording = false;
    private float RecordFinishTimer = 0;
    public UDPClient udpClient;
    public RecordPcap recordPcap;
    public GameObject SDKSaveFormatDropdown;
    public GameObject SaveFormatDropdown;
    /// <summary>
    /// Looked up from the two dropdown objects the first time UI_SwitchRecordMode runs; null before
    /// that.
    /// </summary>
    Michsky.UI.ModernUIPack.CustomDropdown SDKSaveDropdown;
    Michsky.UI.ModernUIPack.CustomDropdown SaveDropdown;
    public MainButton RecordButton;

    [Header("LidarGetSetTool")]
    public TMP_InputField SourceLiDARIP;
    public TMP_InputField SourceLiDARPort;
    public TMP_InputField Parameter;
    public TMP_InputField ParameterTips;
    public TextMeshProUGUI FirmwareName;
    /// <summary>
    /// Full path of the firmware image picked through UI_SelectFWFile; the upload reads the whole
    /// file into memory.
    /// </summary>
    private string FirmwarePath;
    public Michsky.UI.ModernUIPack.CustomDropdown LiDARCURLDropDown;
    public GameObject SelectFWObject;
    public GameObject FWNameObject;
    public GameObject ToolBlockObject;
    public GameObject ResponseOutputButton;
    public Michsky.UI.ModernUIPack.TooltipContent ToolTips;
    public FriendsPanelManager ReturnInfoPanel;
    public RectTransform MsgTextRect;
    public TMP_InputField getLidarReturnMsg;
    /// <summary>
    /// Path of the last saved command reply.
    /// </summary>
    string CurlResponseAddress;

    [Header("LidarUpgrade")]
    public ModalWindowManager FirmwareUpgrade;
    public Michsky.UI.ModernUIPack.LaunchURL OpenUpgradePage;
    /// <summary>
    /// Target of GetUpgradeProgress. UI_ExecuteCURL builds its upload URL from the tool's IP field
    /// and does not use this field.
    /// </summary>
    public string LidarURI = "http://10.42.0.91/cgi-bin/firmware_update.cgi";
    private int uploadedBytes = 0;
    private int totalBytes = 0;

    [Header("Color")]
    public HorizontalSelector RenderModeSelector;

    //Enum
    public enum RequestCommands
    {
        /// <summary>
        /// Tags which settings query is in flight; onRequestFinished switches on it.
        /// </summary>
        none,get_mode,get_reflectance_mode, get_return_mode, get_roi, record_data
    }

    public enum CURL
    {
        /// <summary>
        /// Member names are sent verbatim as the command in the query string, and UI_ChangeTool
        /// maps dropdown item names to them ignoring case. Renaming a member therefore changes what
        /// is sent. UpdateChangeToolDropDown relies on the default numbering from 0 in declaration
        /// order, so reordering members changes which dropdown item carries which name.
        /// </summary>
        firmware_update, get_command, get_commands, get_command_line, get_detector_temps, get_enabled, get_error_log, get_error_log_file, get_error_log_size, get_fault_status_, get_frame_rate, get_fw_version, get_inner_faults, get_inner_faults_all_info, get_inner_faults_info, get_inner_faults_info_network, get_lidar_id, get_log_snapshot_status, get_mode, get_model, get_mode_status, get_motor_speeds, get_multiple_return, get_pid, get_reflectance_mode, get_return_mode, get_roi, get_saved_roi_enable, get_saved_roi_center_h, get_saved_roi_center_v, get_sn, get_support, get_sw_version, get_temperature, get_time, get_time_sync_type, get_udp_ip, get_udp_ports_ip, get_uptime, get_usage, set_clear_inner_fault, set_clear_inner_faults, set_frame_sync_disable, set_force_xyz_pointcloud, set_heal_faults_external, set_init_faults_info, set_inner_fault, set_inner_faults, set_mode, set_multiple_return, set_pause, set_reboot, set_reflectance_mode, set_restart, set_restart2, set_resume, set_return_mode, set_set_faults_external, set_stop, set_stop_capture, set_stop_raw_raw_capture, set_sync_fw_faults, set_time_sync_check, set_udp_ports_ip, set_udp_raw_port
    }

    /// <summary>
    /// Steps of CheckFlow, in the order their queries are sent.
    /// </summary>
    private enum LidarCheckFlow
    {
        Standby,CheckWorkingMode_Checking,CheckReflectance_Checking,CheckReturnMode_Checking,CheckROI_Checking
    }

    /// <summary>
    /// Chooses the label shown beside the record unit field.
    /// </summary>
    private enum UnitDescriptions
    {
        Frames,MiB,Channel,ImageCount,File,Time
    }

    /// <summary>
    /// The first instance to wake becomes Instance; later instances leave it unchanged.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

    }
    /// <summary>
    /// Sets recording defaults and composes an initial record path with an empty name, e.g.
    /// .../Desktop/.beltarix_pc. It also syncs the command tool panel to the dropdown's current
    /// item, so tooltip and parameter fields match from the first frame.
    /// </summary>
    void Start()
    {
        LidarRecord_FileExtension = "beltarix_pc";//Default format
        RecordUnit = 1;
        LidarRecord_FilePath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        LidarRecord_FileName = "";
        GetCompletePath();
        UI_ChangeTool();
        // File browser results are subscribed only when SysConfig reports standalone, so selecting
        // a firmware file through onOpenFilesComplete depends on this branch.
        if(SysConfig.Instance.IsStandalone)
        {
            Crosstales.Common.Util.Singleton<Crosstales.FB.FileBrowser>.Instance.OnOpenFilesComplete += onOpenFilesComplete;
            Crosstales.Common.Util.Singleton<Crosstales.FB.FileBrowser>.Instance.OnOpenFoldersComplete += onOpenFoldersComplete;
            Crosstales.Common.Util.Singleton<Crosstales.FB.FileBrowser>.Instance.OnSaveFileComplete += onSaveFileComplete;
        }
    }
    /// <summary>
    /// Handles replies to the four CheckFlow queries. A comma in the reply decides which shared
    /// field receives it, and CheckFlow watches one particular field per step: get_mode and get_roi
    /// replies are expected with commas, reflectance and return mode without. Numeric replies go
    /// through Convert.ToDecimal and an int cast, so "3" becomes 3.
    /// </summary>
    void onRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (response != null)
        {
            if (response.DataAsText.Contains(","))
            {
                // Example: a get_roi reply of "10.5,-2" becomes the two strings "10.5" and "-2",
                // later shown as H and V.
                responseKeyValues = response.DataAsText.Split(',');
            }
            else
            {
                responseKeyValue = response.DataAsText;
            }

            switch (CurrentRequest)
            {
                case RequestCommands.none:
                    break;
                case RequestCommands.get_mode:
                    // Only the get_mode reply marks the device as connected.
                    NowConnectingLidar = true;
                    // The first comma-separated value is taken as the work mode index and shown in
                    // the dropdown.
                    UpdateWorkModeUI((int)Convert.ToDecimal(responseKeyValues[0]));
                    break;
                case RequestCommands.get_reflectance_mode:
                    UpdateReflectanceModeUI((int)Convert.ToDecimal(responseKeyValue));
                    Debug.Log("Lidar response get_reflectance_mode: " + ((int)Convert.ToDecimal(responseKeyValue)).ToString());
                    break;
                case RequestCommands.get_return_mode:
                    UpdateReturnModeUI((int)Convert.ToDecimal(responseKeyValue));
                    Debug.Log("Lidar response get_return_mode: " + ((int)Convert.ToDecimal(responseKeyValue)).ToString());
                    break;
                case RequestCommands.get_roi:
                    // The angle fields receive the reply text as is, without parsing.
                    UpdateROIUI(responseKeyValues[0], responseKeyValues[1]);
                    Debug.Log("Lidar response get_roi: " + responseKeyValues[0] + " , " + responseKeyValues[1]);
                    break;
            }
        }
        else
        {
            // A missing reply changes the connection flag only for get_mode; for other queries
            // CheckFlow simply times out.
            if(CurrentRequest == RequestCommands.get_mode)
            {
                NowConnectingLidar = false;
                Debug.Log("No Lidar response");
            }
        }
    }

    //CURL Response
    void onCURLRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        getLidarReturnMsg.text = "No LiDAR Information For Now...\u200B";
        if (response != null)
        {
            getLidarReturnMsg.text = response.DataAsText;
            RespondedCURL = SelectedCURL;
            ReturnInfoPanel.WindowIn();
            Debug.Log("Lidar response : " + response.DataAsText);
        }
        else
        {
            Debug.Log("No Lidar response");
        }

        // Runs on both outcomes so the message area returns to its top.
        UpdateUtilsInfoLayout();
    }

    //文件的生成与保存
    bool OnDataDownloaded(HTTPRequest request, HTTPResponse response, byte[] dataFragment,int dataFragmentLength)
    {
        if (String.IsNullOrWhiteSpace(LidarRecord_FileName))//If there is no manually defined name, then the default returned file name is used.
        {
            // With no name set, the name comes from the content-disposition header. For
            // filename="cap.pcd", splitting on '=' gives "cap.pcd" in quotes, splitting on '.'
            // keeps the text before the first dot, and removing the quotes leaves cap. The path is
            // then recomposed with the chosen folder and extension.
            var dispositionParts = response.Headers["content-disposition"][0].Split('=');
            var nameParts = dispositionParts[1].Split('.');
            LidarRecord_FileName = Path.GetFileName(nameParts[0].Replace(@"""", ""));
            GetCompletePath();
            Debug.Log("Use default name: " + LidarRecord_FileName);
        }

        if (LidarRecord_CompletePath.Contains("pcd_binary"))
        {
            // pcd_binary captures are saved with a .pcd extension, e.g. .../scan.pcd_binary
            // becomes .../scan.pcd. The replacement acts on the whole path string, and the
            // complete path is changed too so later fragments use the same file.
            LidarRecord_WritePath = LidarRecord_CompletePath.Replace("pcd_binary", "pcd");
            LidarRecord_CompletePath = LidarRecord_CompletePath.Replace("pcd_binary", "pcd");
        }
        else
        {
            LidarRecord_WritePath = LidarRecord_CompletePath;
        }


        // The first fragment of a capture creates or truncates the file, and every later fragment is
        // appended. An existing file with the same name is therefore replaced.
        if (DataRecordLength == 0)
        {
            using (var file = new FileStream(LidarRecord_WritePath, FileMode.Create, FileAccess.Write))
            {
                file.Write(dataFragment, 0, dataFragmentLength);
                file.Close();
                Debug.Log("Create mode ,length: " + dataFragmentLength.ToString());
            }
        }
        else
        {
            using (var file = new FileStream(LidarRecord_WritePath, FileMode.Append, FileAccess.Write))
            {
                file.Write(dataFragment, 0, dataFragmentLength);
                file.Close();
                Debug.Log("Append mode ,length: " + dataFragmentLength.ToString());
            }
        }
        // The size display counts the bytes written.
        UpdateFileRecordState(dataFragmentLength);

        Debug.Log("Message response: " + response.Message);
        return true;
    }

    //ButtonInput Quick Keyboard Key
    void Update()
    {
        SetROIByQuickKey();
        FinishRecordingEvent();
    }

    //CheckFlow
    public void CheckAndUpdateOnceLidarState()
    {
        if(CurrentCheckState != LidarCheckFlow.Standby)
        {
            CurrentCheckState = LidarCheckFlow.Standby;
            responseKeyValues = null;
            responseKeyValue = null;
        }
        StartCoroutine(CheckFlow());
    }
    /// <summary>
    /// Each step sends one query, then waits one frame at a time for its reply field to fill, up to
    /// 100 frames, about 1.7 s at 60 frames per second. A reply clears its field, sends the next
    /// query and advances the state, so the four queries never overlap. On timeout the coroutine
    /// ends with the state left at that step. After a break the next while condition is tested at
    /// once, in the same frame.
    /// </summary>
    IEnumerator CheckFlow()
    {

        if (CurrentCheckState == LidarCheckFlow.Standby)//HTTP Request,CheckWorkingMode->CheckReflectance->CheckReturnMode->CheckROI
        {
            CheckLidarWorkState();
            CurrentCheckState = LidarCheckFlow.CheckWorkingMode_Checking;
        }

        while (CurrentCheckState == LidarCheckFlow.CheckWorkingMode_Checking)
        {
            // The get_mode reply is expected to contain a comma, so it lands in the array.
            if (responseKeyValues != null)
            {
                CheckCount = 0;
                responseKeyValues = null;
                CheckLidarReflectance();
                CurrentCheckState = LidarCheckFlow.CheckReflectance_Checking;
                break;
            }
            else
            {
                if (CheckCount < 100)
                {
                    CheckCount++;
                }
                else
                {
                    // The state stays at this step instead of Standby; the next
                    // CheckAndUpdateOnceLidarState call resets it.
                    Debug.Log("No response, Check Working Mode Failed");
                    CheckCount = 0;
                    yield break;
                }
                yield return null;//next frame
            }
        }

        while (CurrentCheckState == LidarCheckFlow.CheckReflectance_Checking)
        {
            // A reflectance reply without a comma lands in the single-value field.
            if (responseKeyValue != null)
            {
                CheckCount = 0;
                responseKeyValue = null;
                CheckLidarReturnMode();
                CurrentCheckState = LidarCheckFlow.CheckReturnMode_Checking;
                break;
            }
            else
            {
                if (CheckCount < 100)
                {
                    CheckCount++;
                }
                else
                {
                    Debug.Log("No response, something went wrong");
                    CheckCount = 0;
                    yield break;
                }
                yield return null;//next frame
            }
        }

        while (CurrentCheckState == LidarCheckFlow.CheckReturnMode_Checking)
        {
            if (responseKeyValue != null)
            {
                CheckCount = 0;
                responseKeyValue = null;
                CheckLidarROI();
                CurrentCheckState = LidarCheckFlow.CheckROI_Checking;
                break;
            }
            else
            {
                if (CheckCount < 100)
                {
                    CheckCount++;
                }
                else
                {
                    Debug.Log("No response, something went wrong");
                    CheckCount = 0;
                    yield break;
                }
                yield return null;//next frame
            }
        }

        while (CurrentCheckState == LidarCheckFlow.CheckROI_Checking)
        {
            // The ROI reply carries H,V, so it lands in the array; onRequestFinished has already
            // shown the values.
            if (responseKeyValues != null)
            {
                CheckCount = 0;
                responseKeyValues = null;
                // Back to Standby so the next call starts again from the first query.
                CurrentCheckState = LidarCheckFlow.Standby;
                Debug.Log("All lidar check done");
                yield break;
            }
            else
            {
                if (CheckCount < 100)
                {
                    CheckCount++;
                }
                else
                {
                    Debug.Log("No response, something went wrong");
                    CheckCount = 0;
                    yield break;
                }
                yield return null;//next frame
            }
        }
    }
    //Check
    void CheckLidarWorkState()
    {
        if(CheckURI())
        {
            CurrentRequest = RequestCommands.get_mode;
            request = new HTTPRequest(new Uri("http://" + URI + "/command/?get_mode"), onRequestFinished);
            request.Send();
            Debug.Log("Start CheckLidarWorkState");
        }
    }
    void CheckLidarReflectance()
    {
        if(CheckURI())
        {
            CurrentRequest = RequestCommands.get_reflectance_mode;
            request = new HTTPRequest(new Uri("http://" + URI + "/command/?get_reflectance_mode"), onRequestFinished);
            request.Send();
            Debug.Log("Start CheckLidarReflectance");
        }
    }
    void CheckLidarReturnMode()
    {
        if(CheckURI())
        {
            CurrentRequest = RequestCommands.get_return_mode;
            request = new HTTPRequest(new Uri("http://" + URI + "/command/?get_return_mode"), onRequestFinished);
            request.Send();
            Debug.Log("Start CheckLidarReturnMode");
        }
    }
    void CheckLidarROI()
    {
        if(CheckURI())
        {
            CurrentRequest = RequestCommands.get_roi;
            request = new HTTPRequest(new Uri("http://" + URI + "/command/?get_roi"), onRequestFinished);
            request.Send();
            Debug.Log("Start CheckLidarROI");
        }
    }
    /// <summary>
    /// Rebuilds URI from the active connection: the websocket address and port when Global reports
    /// a websocket link to the device, otherwise the UDP client's device IP and port. Any exception
    /// while reading them, such as a missing connection object, is logged and returns false, and
    /// callers then send nothing.
    /// </summary>
    bool CheckURI()
    {
        //Check URI by network protocol
        try
        {
            if (Global.Instance.isWebSocketConnectLidar)
            {
                IP = ws_script.Instance.ip;
                URIRecord = IP + ":" + ws_script.Instance.port;
                URIRecord = URIRecord.Replace("/stream", "");//Bytesender/stream to BytesenderIP:Port
            }
            else
            {
                IP = udpClient.lidarAMsg.LidarIP;
                URIRecord = IP + ":" + udpClient.lidarAMsg.LidarPort;
            }

            if (URIRecord != URI)
            {
                URI = URIRecord;
            }
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("Error URI! " + URIRecord + " " + e.ToString());
            return false;
        }
    }

    //雷达工作模式控制
    public void SendWorkMode(int WorkMode)
    {
        // UpdateUIOnly makes one call only refresh the UI, then clear the flag. Restoring the
        // dropdown from code (ChangeDropdownInfo) raises no event, so the refusal of "None" below
        // does not set the flag: a flag left set would swallow the user's next choice.
        if(!UpdateUIOnly)
        {
            string modeName = "None";
            switch (WorkMode)
            {
                case 0:
                    modeName = "None";
                    break;
                case 1:
                    modeName = "Sleep";
                    break;
                case 2:
                    modeName = "Standby";
                    break;
                case 3:
                    modeName = "Normal";
                    break;
                case 4:
                    modeName = "ShortRange";
                    break;
                case 5:
                    modeName = "Calibration";
                    break;
                case 6:
                    modeName = "Protection";
                    break;
                case 7:
                    modeName = "Quiet";
                    break;
            }

            if (CheckURI())
            {
                // Index 0 ("None") is never sent to the device. Instead, the last value that was
                // sent is restored in the UI.
                if (WorkMode != 0)
                {
                    WorkModeRecord = WorkMode;
                    request = new HTTPRequest(new Uri("http://" + URI + "/command/?set_mode=" + WorkMode.ToString()));
                    request.Send();

                    Global.Instance.Notifications("雷达配置", "工作模式已调整为" + modeName,
                        "Lidar", "Work mode changed to " + modeName,
                        "레이더 구성", "작업 모드가 " + modeName + "로 조정되었습니다",
                        "レーダー設定", "作業モードが" + modeName + "に調整されました", true);
                }
                else
                {
                    // Puts the dropdown back on the last sent mode and sends nothing; e.g. after 3
                    // was sent, picking None shows 3 again.
                    UpdateWorkModeUI(WorkModeRecord);
                    Global.Instance.Notifications("雷达配置", "请勿将工作模式设为None",
                        "Lidar", "Do not set work mode to None",
                        "레이더 구성", "작업 모드를 None으로 설정하지 마세요",
                        "レーダー設定", "作業モードをNoneに設定しないでください", true);
                }
            }
        }
        else//udapte ui only
        {
            // UI-only call: shows the given index without sending, then clears the flag so the
            // following call acts normally.
            UpdateWorkModeUI(WorkMode);
            UpdateUIOnly = false;
            Debug.Log("UpdateUIOnly =" + UpdateUIOnly);
        }

    }

    //雷达反射模式控制
    public void SendReflectance(int ReflectanceMode)
    {
        if(!UpdateUIOnly)
        {
            string modeName = "None";
            switch (ReflectanceMode)
            {
                case 0:
                    modeName = "None";
                    break;
                case 1:
                    modeName = "Intensity";
                    break;
                case 2:
                    modeName = "Reflectivity";
                    break;
            }

            if (CheckURI())
            {
                if (ReflectanceMode != 0)
                {
                    ReflectanceModeRecord = ReflectanceMode;
                    request = new HTTPRequest(new Uri("http://" + URI + "/command/?set_reflectance_mode=" + ReflectanceMode.ToString()));
                    Debug.Log("http://" + URI + "/command/?set_reflectance_mode=" + ReflectanceMode.ToString());
                    request.Send();

                    Global.Instance.Notifications("雷达配置", "反射模式已调整为" + modeName,
                        "Lidar", "Reflectance changed to " + modeName,
                        "레이더 구성","반사 모드가 " + modeName + "로 조정되었습니다",
                        "レーダー設定","反射モードが" + modeName + "に調整されました", true);
                }
                else
                {
                    UpdateReflectanceModeUI(ReflectanceModeRecord);
                    Global.Instance.Notifications("雷达配置", "请勿将反射模式设为None",
                        "Lidar", "Do not set Reflectance to None",
                        "레이더 구성","작업 모드를 None으로 설정하지 마세요",
                        "レーダー設定","作業モードをNoneに設定しないでください", true);
                }
            }
        }
        else//udapte ui only
        {
            UpdateReflectanceModeUI(ReflectanceMode);
            UpdateUIOnly = false;
            Debug.Log("UpdateUIOnly =" + UpdateUIOnly);
        }

    }

    //雷达返回模式控制
    public void SendReturnMode(int ReturnMode)
    {
        if(!UpdateUIOnly)
        {
            string modeName = "None";
            switch (ReturnMode)
            {
                case 0:
                    modeName = "None";
                    break;
                case 1:
                    modeName = "Single";
                    break;
                case 2:
                    modeName = "Strongest";
                    break;
                case 3:
                    modeName = "Strongest & Furthest";
                    break;
            }

            if (CheckURI())
            {
                if (ReturnMode != 0)
                {
                    ReturnModeRecord = ReturnMode;
                    request = new HTTPRequest(new Uri("http://" + URI + "/command/?set_return_mode=" + ReturnMode.ToString()));
                    request.Send();

                    Global.Instance.Notifications("雷达配置", "返回模式已调整为" + modeName,
                        "Lidar", "Change ReturnMode to " + modeName,
                        "레이더 구성","반환 모드가 " + modeName + "로 조정되었습니다",
                        "レーダー設定","戻りモードが" + modeName + "に調整されました", true);
                }
                else
                {
                    UpdateReturnModeUI(ReturnModeRecord);
                    Global.Instance.Notifications("雷达配置", "请勿将返回模式设为None",
                        "Lidar", "Do not set Return Mode to None",
                        "레이더 구성","작업 모드를 None으로 설정하지 마세요",
                        "レーダー設定","作業モードをNoneに設定しないでください", true);
                }
            }
        }
        else//udapte ui only
        {
            UpdateReturnModeUI(ReturnMode);
            UpdateUIOnly = false;
            Debug.Log("UpdateUIOnly =" + UpdateUIOnly);
        }
    }

    //雷达ROI调整
    public void SendROI(float H, float V)
    {
        // This sends the ROI centre as "H,V" in degrees, with a decimal point in any culture.
        if(!UpdateUIOnly)
        {
            H_Angle = H;
            V_Angle = V;

            if (CheckURI())
            {
                // The comma separates H from V in set_roi, e.g. 12.5 and -3 are sent as
                // set_roi=12.5,-3.
                request = new HTTPRequest(new Uri("http://" + URI + "/command/?set_roi=" + H_Angle.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + V_Angle.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                request.Send();
            }
        }
        else//udapte ui only
        {
            UpdateROIUI(H,V);
            UpdateUIOnly = false;
        }
    }
    /// <summary>
    /// Called from one angle field or a button. It parses only the field named by IsHAngle, keeps
    /// the other angle as stored, moves the marker and both sliders to match, then sends both
    /// angles together.
    /// </summary>
    public void SendROI(bool IsHAngle)//Direct calling by H_Angle_IPF && V_Angle_IPF && Function Button
    {
        if(!UpdateUIOnly)
        {
            if (IsHAngle)
            {
                // TryParse writes its result straight into H_Angle, so non-blank text that fails
                // to parse sets it to 0, and that 0 is then sent. Blank text skips the parse and
                // keeps the old angle.
                if (!String.IsNullOrWhiteSpace(H_Angle_IPF.text) && float.TryParse(H_Angle_IPF.text, out H_Angle))
                {
                    Global.Instance.Notifications("雷达配置", "ROI水平角度已调整为" + H_Angle.ToString(),
                        "Lidar", "Change ROI H_Angle to " + H_Angle.ToString(),
                        "레이더 구성","ROI 수평 각도가 " + H_Angle.ToString() + "로 조정되었습니다",
                        "レーダー設定","ROI水平角度が" + H_Angle.ToString() + "に調整されました", true);
                }
            }
            else
            {
                if (!String.IsNullOrWhiteSpace(V_Angle_IPF.text) && float.TryParse(V_Angle_IPF.text, out V_Angle))
                {
                    Global.Instance.Notifications("雷达配置", "ROI垂直角度已调整为" + V_Angle.ToString(),
                        "Lidar", "Change ROI V_Angle to " + V_Angle.ToString(),
                        "레이더 구성","ROI 수직 각도가 " + V_Angle.ToString() + "로 조정되었습니다",
                        "レーダー設定", "ROI垂直角度が" + V_Angle.ToString() + "に調整されました", true);
                }
            }

            // The marker and sliders are brought in line before sending, so all three controls
            // show the angles that go out.
            DragROICenter(false);
            DragHAngleSlider(false);
            DragVAngleSlider(false);

            if (CheckURI())
            {
                request = new HTTPRequest(new Uri("http://" + URI + "/command/?set_roi=" + H_Angle.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + V_Angle.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                request.Send();
            }
        }
        else//udapte ui only
        {
            // UI-only mode rewrites both fields from the stored angles.
            UpdateROIUI(H_Angle.ToString(), V_Angle.ToString());
            UpdateUIOnly = false;
        }
    }
    /// <summary>
    /// Holding R and left-clicking takes the first point-cloud point inside a 10 × 10 pixel box
    /// around the cursor and aims the ROI centre at it.
    /// </summary>
    private void SetROIByQuickKey()
    {
        if (Input.GetKey(KeyCode.R) && Input.GetMouseButtonDown(0))
        {
            Camera mainCamera = Camera.main;
            Vector3 point = MeshesManager.Instance.GetFirstPointsInRect(mainCamera, Input.mousePosition + new Vector3(-5f, 5f, 0f), Input.mousePosition + new Vector3(5f, -5f, 0f));
            // H is the azimuth from the +z axis toward +x, and V the elevation above the x-z
            // plane, both in degrees. E.g. point (1,0,1) gives H 45 and V 0; point (0,1,1) gives H
            // 0 and V 45.
            H_Angle= Mathf.Atan2(point.x,point.z) * Mathf.Rad2Deg;
            V_Angle = Mathf.Atan2(point.y, new Vector2(point.x,point.z).magnitude) * Mathf.Rad2Deg;
            DragROICenter(false);
            DragHAngleSlider(false);
            DragVAngleSlider(false);
            if (CheckURI())
            {
                request = new HTTPRequest(new Uri("http://" + URI + "/command/?set_roi=" + H_Angle.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + V_Angle.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                request.Send();
                // The angle fields are updated only when the request could be built.
                UpdateROIUI(H_Angle.ToString(), V_Angle.ToString());
            }

        }
    }

    //ROI UI HANDLE
    public void DragROICenter(bool IsActive)
    {
        if (IsActive)
        {
            H_Angle = ROICenter.transform.localPosition.x/4.625f;//若FOV更改,需要调整对应的数值
            V_Angle = ROICenter.transform.localPosition.y/5f;//若FOV更改,需要调整对应的数值

            DragHAngleSlider(false);
            DragVAngleSlider(false);

            // Throttles sends during a drag: frame time accumulates until 0.2 s have passed, then
            // one request goes out and the timer restarts, so at most about five requests per
            // second.
            if (DragTimer < 0.2f)
            {
                DragTimer += Time.deltaTime;
            }
            else
            {
                SendROI(H_Angle,V_Angle);
                DragTimer = 0;
            }
            UpdateROIUI(H_Angle, V_Angle);
        }
        else
        {
            ROICenter.transform.localPosition = new Vector3(H_Angle*4.625f, V_Angle*5f, 0);//If FOV change, the corresponding value needs to be adjusted.

            Debug.Log("ROICenter Changed");
        }
    }
    /// <summary>
    /// Sends the last dragged angles and resets the throttle, so the device ends on the released
    /// position even when the final 0.2 s window had not yet fired.
    /// </summary>
    public void EndDragROI()
    {
        DragTimer = 0;
        SendROI(H_Angle, V_Angle);
    }
    /// <summary>
    /// With true, takes H from the slider, moves the marker and sends under the shared 0.2 s
    /// throttle; with false, sets the slider from the stored angle. DragVAngleSlider below does the
    /// same for V.
    /// </summary>
    public void DragHAngleSlider(bool IsActive)
    {
        if (IsActive)
        {
            H_Angle = H_Angle_Slider.mainSlider.value;

            DragROICenter(false);

            if (DragTimer < 0.2f)
            {
                DragTimer += Time.deltaTime;
            }
            else
            {
                SendROI(H_Angle, V_Angle);
                DragTimer = 0;
            }
        }
        else
        {
            H_Angle_Slider.mainSlider.value = H_Angle;

            Debug.Log("H_Angle_Slider Changed");
        }
    }
    public void DragVAngleSlider(bool IsActive)
    {
        if (IsActive)
        {
            V_Angle = V_Angle_Slider.mainSlider.value;

            DragROICenter(false);

            if (DragTimer < 0.2f)
            {
                DragTimer += Time.deltaTime;
            }
            else
            {
                SendROI(H_Angle, V_Angle);
                DragTimer = 0;
            }
        }
        else
        {
            V_Angle_Slider.mainSlider.value = V_Angle;

            Debug.Log("V_Angle_Slider Changed");
        }
    }

    /// <summary>
    /// Centres the ROI at 0,0 and brings the device, both fields, the marker and both sliders in
    /// line.
    /// </summary>
    public void ResetROIController()//功能区按钮调用
    {
        H_Angle = V_Angle = 0;
        SendROI(H_Angle, V_Angle);
        UpdateROIUI(H_Angle, V_Angle);
        DragROICenter(false);
        DragHAngleSlider(false);
        DragVAngleSlider(false);
    }

    //Change the UI information of Controller 
    private void UpdateWorkModeUI(int index)
    {
        WorkModeDropdown.selectedItemIndex = index;
        WorkModeDropdown.ChangeDropdownInfo(index);
    }
    private void UpdateReflectanceModeUI(int index)
    {
        ReflectanceDropdown.selectedItemIndex = index;
        ReflectanceDropdown.ChangeDropdownInfo(index);
    }
    private void UpdateReturnModeUI(int index)
    {
        ReturnModeDropdown.selectedItemIndex = index;
        ReturnModeDropdown.ChangeDropdownInfo(index);
    }
    /// <summary>
    /// Writes the two angle fields without sending anything.
    /// </summary>
    private void UpdateROIUI(string H, string V)
    {
        H_Angle_IPF.text = H;
        V_Angle_IPF.text = V;
    }
    /// <summary>
    /// Number overload; formats with the current culture for display.
    /// </summary>
    private void UpdateROIUI(float H, float V)
    {
        H_Angle_IPF.text = H.ToString();
        V_Angle_IPF.text = V.ToString();

    }


    //File Record Recorder
    public void SetRecordingFormat(int format)//Choose dropdown index when swithching value
    {
        switch (format)
        {
            case 0://pcd
                LidarRecord_FileExtension = "pcd";
                RecordUnitIPF.readOnly = false;
                RecordUnitIPF.textComponent.color = new Color(1f, 1f, 1f, 1f);
                // Caps at 20 frames; e.g. a stored 50 becomes 20 and the field shows 20.
                CheckRecordUnit(20);
                SetUnitDescription(UnitDescriptions.Frames);
                break;
            case 1://pcd_binary
                LidarRecord_FileExtension = "pcd_binary";
                RecordUnitIPF.readOnly = false;
                RecordUnitIPF.textComponent.color = new Color(1f, 1f, 1f, 1f);
                CheckRecordUnit(20);
                SetUnitDescription(UnitDescriptions.Frames);
                break;
            case 2://beltarix_pc
                LidarRecord_FileExtension = "beltarix_pc";
                RecordUnitIPF.readOnly = false;
                RecordUnitIPF.textComponent.color = new Color(1f, 1f, 1f, 1f);
                // The label follows the record mode: frames for manual capture, time for SDK
                // recording.
                if (RecordMode == 0)//Manual
                {
                    SetUnitDescription(UnitDescriptions.Frames);
                }
                else
                {
                    SetUnitDescription(UnitDescriptions.Time);
                }
                udpClient.recordDataType = RecordType.beltarix_pc;
                break;
            case 3://beltarix_pc_xyz
                LidarRecord_FileExtension = "beltarix_pc_xyz";
                RecordUnitIPF.readOnly = false;
                RecordUnitIPF.textComponent.color = new Color(1f, 1f, 1f, 1f);
                CheckRecordUnit(10);
                if (RecordMode == 0)//Manual
                {
                    SetUnitDescription(UnitDescriptions.Frames);
                }
                else
                {
                    SetUnitDescription(UnitDescriptions.Time);
                }
                udpClient.recordDataType = RecordType.beltarix_pc_xyz;
                break;
            case 4://beltarix_raw
                LidarRecord_FileExtension = "beltarix_raw";
                RecordUnitIPF.readOnly = false;
                RecordUnitIPF.textComponent.color = new Color(1f, 1f, 1f, 1f);
                SetUnitDescription(UnitDescriptions.MiB);
                break;
            case 5://beltarix_raw_raw
                LidarRecord_FileExtension = "beltarix_raw_raw";
                // raw raw captures reset the unit to 1 but leave the field editable.
                RecordUnit = 1;
                RecordUnitIPF.readOnly = false;
                RecordUnitIPF.textComponent.color = new Color(1f, 1f, 1f, 1f);
                SetUnitDescription(UnitDescriptions.Channel);
                break;
            case 6://png
                LidarRecord_FileExtension = "png";
                RecordUnit = 1;
                RecordUnitIPF.readOnly = true;
                RecordUnitIPF.textComponent.color = new Color(0.5f,0.5f,0.5f,1f);
                SetUnitDescription(UnitDescriptions.ImageCount);
                break;
            case 7://rosbag
                // The rosbag entry uses the bag extension.
                LidarRecord_FileExtension = "bag";
                RecordUnitIPF.readOnly = false;
                RecordUnitIPF.textComponent.color = new Color(1f, 1f, 1f, 1f);
                SetUnitDescription(UnitDescriptions.Frames);
                break;
            case 8://csv
                LidarRecord_FileExtension = "csv";
                RecordUnitIPF.readOnly = false;
                RecordUnitIPF.textComponent.color = new Color(1f, 1f, 1f, 1f);
                CheckRecordUnit(20);
                SetUnitDescription(UnitDescriptions.Frames);
                break;
            case 9://yaml
                LidarRecord_FileExtension = "yaml";
                RecordUnit = 1;
                RecordUnitIPF.readOnly = true;
                RecordUnitIPF.textComponent.color = new Color(0.5f, 0.5f, 0.5f, 1f);
                SetUnitDescription(UnitDescriptions.File);
                break;
            case 10://pcap
                LidarRecord_FileExtension = "pcap";
                RecordUnitIPF.readOnly = false;
                RecordUnitIPF.textComponent.color = new Color(1f, 1f, 1f, 1f);
                SetUnitDescription(UnitDescriptions.Time);
                break;
        }
        Debug.Log("Set File Extension: " + LidarRecord_FileExtension);
    }
    /// <summary>
    /// Lowers RecordUnit to max when above it and shows the new value in the field. Values at or
    /// below max, including 0 or negatives, are left unchanged.
    /// </summary>
    void CheckRecordUnit(int max)
    {
        if (RecordUnit > max)
        {
            RecordUnit = max;
            RecordUnitIPF.text = RecordUnit.ToString();
            Global.Instance.Notifications("雷达录制", "此格式的最大帧数限制在20",
                "Lidar record", "This format total frames should be at most 20",
                "레이더 구성", "이 형식의 최대 프레임 수는 20으로 제한됩니다",
                "レーダー録画", "この形式の最大フレーム数は20に制限されています", true);
        }
    }
    /// <summary>
    /// Index 0 is the Desktop, 1 StreamingAssets, 2 the folder holding the application's data
    /// folder, and 3 keeps whatever path the folder button set. The new folder takes effect when
    /// GetCompletePath next runs at record start.
    /// </summary>
    public void SetSavePath(int path)//保存路径切换至桌面路径
    {
        switch (path)
        {
            case 0:
                LidarRecord_FilePath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                Global.Instance.Notifications("雷达录制", "保存路径为桌面路径",
                    "Lidar record", "File path is desktop path",
                    "레이더 구성", "저장 경로는 바탕화면 경로입니다",
                    "レーダー録画", "保存パスはデスクトップパスです", true);
                break;
            case 1:
                LidarRecord_FilePath = Application.streamingAssetsPath;
                Global.Instance.Notifications("雷达录制", "保存路径为StreamingAssets路径",
                    "Lidar record", "File path is StreamingAssets path",
                    "레이더 구성", "저장 경로는 StreamingAssets 경로입니다",
                    "レーダー録画", "保存パスはStreamingAssetsパスです", true);
                break;
            case 2:
                // In a standalone build dataPath is the data folder beside the executable, so its
                // parent is the executable's folder.
                LidarRecord_FilePath = Path.GetDirectoryName(Application.dataPath);//paht where double-click exe
                break;
            case 3:
                //Use click button to set file path
                break;
        }
        Debug.Log("Set File SavePath: " + LidarRecord_FilePath);
    }
    /// <summary>
    /// Limits depend on the mode. In manual mode, pcd and csv allow 1 to 20, beltarix_pc_xyz allows 1
    /// to 10, and other formats allow 1 to 100000. In SDK mode the value is seconds, from 1 to
    /// 3600. Values of zero or less become 1.
    /// </summary>
    public void SetRecordingUnit(TMP_InputField TotalCountsIPF)//录制单位设置
    {
        // TryParse writes into RecordUnit directly; on failure it leaves 0 there until the else
        // branch sets 1.
        if (int.TryParse(TotalCountsIPF.text, out RecordUnit))
        {
            if (RecordMode == 0)
            {
                // The comparison is exact, so pcd_binary falls under the general range below.
                if (LidarRecord_FileExtension == "pcd" || LidarRecord_FileExtension == "csv" )//20 frames
                {
                    if (RecordUnit is > 0 and <= 20)
                    {
                        Debug.Log("Target unit: " + RecordUnit.ToString());
                    }else if (RecordUnit > 20)
                    {
                        RecordUnit = 20;
                        TotalCountsIPF.text = "20";
                        Global.Instance.Notifications("雷达录制", "最大帧数或大小限制在20",
                            "Lidar record", "Frames or MiB should be at most 20",
                            "레이더 녹화", "최대 프레임 수 또는 크기 제한은 20입니다.",
                            "レーダー録画", "最大フレーム数またはサイズ制限は20です。", true);
                    }else{
                        RecordUnit = 1;
                        TotalCountsIPF.text = "1";
                        Global.Instance.Notifications("雷达录制", "请设置正确单位!",
                            "Lidar record", "Please set the correct unit",
                            "레이더 녹화", "올바른 단위를 설정하세요!",
                            "レーダー録画", "正しい単位を設定してください！", true);
                    }
                }
                else if(LidarRecord_FileExtension == "beltarix_pc_xyz")//10 frames
                {
                    if (RecordUnit is > 0 and <= 10)
                    {
                        Debug.Log("Target unit: " + RecordUnit.ToString());
                    }
                    else if (RecordUnit > 10)
                    {
                        RecordUnit = 10;
                        TotalCountsIPF.text = "10";
                        Global.Instance.Notifications("雷达录制", "最大帧数或大小限制在10",
                            "Lidar record", "Frames or MiB should be at most 10",
                            "레이더 녹화", "최대 프레임 수 또는 크기 제한은 10입니다.",
                            "レーダー録画", "最大フレーム数またはサイズ制限は10です。", true);
                    }
                    else
                    {
                        RecordUnit = 1;
                        TotalCountsIPF.text = "1";
                        Global.Instance.Notifications("雷达录制", "请设置正确单位!",
                            "Lidar record", "Please set the correct unit",
                            "레이더 녹화", "올바른 단위를 설정하세요!",
                            "レーダー録画", "正しい単位を設定してください！", true);
                    }
                }
                else//others 100000
                {
                    if (RecordUnit is > 0 and <= 100000)
                    {
                        Debug.Log("Target unit: " + RecordUnit.ToString());
                    }
                    else if (RecordUnit > 100000)
                    {
                        RecordUnit = 100000;
                        TotalCountsIPF.text = "100000";
                        Global.Instance.Notifications("雷达录制", "最大帧数或大小限制在100000",
                            "Lidar record", "Frames or MiB should be at most 100000",
                            "레이더 녹화", "최대 프레임 수 또는 크기 제한은 100000입니다.",
                            "レーダー録画", "最大フレーム数またはサイズ制限は100000です。", true);
                    }
                    else
                    {
                        RecordUnit = 1;
                        TotalCountsIPF.text = "1";
                        Global.Instance.Notifications("雷达录制", "请设置正确单位!",
                            "Lidar record", "Please set the correct unit",
                            "레이더 녹화", "올바른 단위를 설정하세요!",
                            "レーダー録画", "正しい単位を設定してください！", true);
                    }
                }
            }
            else
            {
                // SDK mode counts seconds whatever the format; e.g. 5000 becomes 3600 and the
                // field shows 3600.
                if (RecordUnit is > 0 and <= 3600)
                {
                    Debug.Log("Target unit: " + RecordUnit.ToString());
                }
                else if (RecordUnit > 3600)
                {
                    RecordUnit = 3600;
                    TotalCountsIPF.text = "3600";
                    Global.Instance.Notifications("雷达录制", "最大录制时长限制在3600秒",
                        "Lidar record", "The maximum record limited to 3600 seconds",
                        "레이더 녹화", "최대 녹화 시간은 3600초로 제한됩니다.",
                        "レーダー録画", "最大録画時間は3600秒に制限されています。", true);
                }
                else
                {
                    RecordUnit = 1;
                    TotalCountsIPF.text = "1";
                    Global.Instance.Notifications("雷达录制", "请设置正确单位!",
                        "Lidar record", "Please set the correct unit",
                        "레이더 녹화", "올바른 단위를 설정하세요!",
                        "レーダー録画", "正しい単位を設定してください！", true);
                }
            }

        }
        else
        {
            // The field keeps the text as typed; only the stored value becomes 1.
            RecordUnit = 1;
            Global.Instance.Notifications("雷达录制", "请设置正确单位!",
                "Lidar record", "Please set the correct unit",
                "레이더 녹화", "올바른 단위를 설정하세요!",
                "レーダー録画", "正しい単位を設定してください！", true);
            Debug.LogError("Error record unit: " + RecordUnit.ToString());
        }

        // Every path through this method ends here, so after the call the UDP recorder's limit
        // matches RecordUnit.
        udpClient.recordDataMaxTimes = RecordUnit;
    }
    /// <summary>
    /// Stores a non-blank name as typed. A blank field clears the name, and the default is then
    /// chosen at record time: the name from the device's reply header for manual capture, a
    /// timestamp name in SDK mode.
    /// </summary>
    public void SetFileName(TMP_InputField fileNameField)
    {
        if (!String.IsNullOrWhiteSpace(fileNameField.text))
        {
            LidarRecord_FileName = fileNameField.text;
            Global.Instance.Notifications("雷达录制", "文件名修改为" + LidarRecord_FileName,
                "Lidar record", "File name has been changed to " + LidarRecord_FileName,
                "레이더 녹화", "파일명이 " + LidarRecord_FileName + "로 변경되었습니다.",
                "レーダー録画", "ファイル名が" + LidarRecord_FileName + "に変更されました。", true);
        }
        else
        {
            // Clears both the stored name and the field.
            LidarRecord_FileName = fileNameField.text = "";
            Global.Instance.Notifications("雷达录制", "文件名将使用默认名称",
                "Lidar record", "Filename will use default name",
                "레이더 녹화", "파일명은 기본 이름을 사용합니다.",
                "レーダー録画", "ファイル名はデフォルト名を使用します。", true);
        }
    }

    /// <summary>
    /// Writes the label into the visible text and both title fields of the settings button. Only
    /// Chinese and English are handled here; for any other language the label stays as it was.
    /// </summary>
    void SetUnitDescription(UnitDescriptions UnitDescription)
    {
        switch (MultiLanguage.Instance.CurrentLanguage)
        {
            case MultiLanguage.PresetLanguage.Chinese://中文
                switch (UnitDescription)
                {
                    case UnitDescriptions.Frames:
                        FramesOrMiBDescription.buttonTitleObj.text = FramesOrMiBDescription.buttonTitle = FramesOrMiBDescription.title = "录制帧数";
                        break;
                    case UnitDescriptions.MiB:
                        FramesOrMiBDescription.buttonTitleObj.text = FramesOrMiBDescription.buttonTitle = FramesOrMiBDescription.title = "录制大小";
                        break;
                    case UnitDescriptions.Channel:
                        FramesOrMiBDescription.buttonTitleObj.text = FramesOrMiBDescription.buttonTitle = FramesOrMiBDescription.title = "录制通道:";
                        break;
                    case UnitDescriptions.ImageCount:
                        FramesOrMiBDescription.buttonTitleObj.text = FramesOrMiBDescription.buttonTitle = FramesOrMiBDescription.title = "图片数量:";
                        break;
                    case UnitDescriptions.File:
                        FramesOrMiBDescription.buttonTitleObj.text = FramesOrMiBDescription.buttonTitle = FramesOrMiBDescription.title = "文件数量:";
                        break;
                    case UnitDescriptions.Time:
                        FramesOrMiBDescription.buttonTitleObj.text = FramesOrMiBDescription.buttonTitle = FramesOrMiBDescription.title = "录制时间";
                        break;
                }
                break;
            case MultiLanguage.PresetLanguage.English://英文
                switch (UnitDescription)
                {
                    case UnitDescriptions.Frames:
                        FramesOrMiBDescription.buttonTitleObj.text = FramesOrMiBDescription.buttonTitle = FramesOrMiBDescription.title = "Frame(s):";
                        break;
                    case UnitDescriptions.MiB:
                        FramesOrMiBDescription.buttonTitleObj.text = FramesOrMiBDescription.buttonTitle = FramesOrMiBDescription.title = "MiB:";
                        break;
                    case UnitDescriptions.Channel:
                        FramesOrMiBDescription.buttonTitleObj.text = FramesOrMiBDescription.buttonTitle = FramesOrMiBDescription.title = "Channel #:";
                        break;
                    case UnitDescriptions.ImageCount:
                        FramesOrMiBDescription.buttonTitleObj.text = FramesOrMiBDescription.buttonTitle = FramesOrMiBDescription.title = "ImageCount:";
                        break;
                    case UnitDescriptions.File:
                        FramesOrMiBDescription.buttonTitleObj.text = FramesOrMiBDescription.buttonTitle = FramesOrMiBDescription.title = "File:";
                        break;
                    case UnitDescriptions.Time:
                        FramesOrMiBDescription.buttonTitleObj.text = FramesOrMiBDescription.buttonTitle = FramesOrMiBDescription.title = "Times:";
                        break;
                }
                break;
        }
    }
    /// <summary>
    /// This builds "&lt;folder&gt;/&lt;name&gt;.&lt;ext&gt;". For example, Desktop, "scan" and
    /// "pcd" give ".../Desktop/scan.pcd". LidarRecord_WritePath is reset to the folder here, but
    /// OnDataDownloaded overwrites it with the file path.
    /// </summary>
    void GetCompletePath()
    {
        LidarRecord_CompletePath = LidarRecord_FilePath + "/" + LidarRecord_FileName + "." + LidarRecord_FileExtension;
        LidarRecord_WritePath = LidarRecord_FilePath;
    }
    //功能区按钮可开始录制
    public void StartRecordingData()
    {
        if (CheckURI())
        {
            if (RecordMode == 0)
            {
                // The path is composed before the name check below. If the name is then cleared,
                // OnDataDownloaded recomposes the path from the header name on the first fragment.
                GetCompletePath();
                // Zero makes the first fragment create or truncate the file.
                DataRecordLength = 0;
                FileRecordState.text = "0 MB";
                if (String.IsNullOrWhiteSpace(FileNameIPF.text))
                {
                    LidarRecord_FileName = "";
                }

                // E.g. type pcd and RecordUnit 20 request /capture/?type=pcd&duration=20 from the
                // device's host:port.
                request = new HTTPRequest(new Uri("http://" + URI + "/capture/?type="
                + LidarRecord_FileExtension + "&duration=" + RecordUnit.ToString()), HTTPMethods.Get);
                // Callback will called when a DataFragment received
                request.OnStreamingData += OnDataDownloaded;
                request.AddHeader("Access-Control-Request-Private-Network", "true");
                request.AddHeader("Access-Control-Allow-Origin", "*");
                request.Send();
                Debug.Log("Start Recording Data -----http://" + URI + "/capture/?type=" + LidarRecord_FileExtension + "&duration=" + RecordUnit.ToString());

            }
            else
            {
                // A blank field or the placeholder text gets a timestamp name: fourteen digits of
                // local date and time to the second, then _metaview.
                if (String.IsNullOrWhiteSpace(FileNameIPF.text)||FileNameIPF.text == "{DateTime_metaview}")
                {
                    LidarRecord_FileName = System.DateTime.Now.ToString("yyyyMMddHHmmss") + "_metaview";
                }

                if (LidarRecord_FileExtension == "pcap")
                {
                    // pcap recording needs the user's password. Without one it asks for it and
                    // returns, so the user has to press record again afterwards.
                    if(Global.Instance.UserPW == "")
                    {
                        Global.Instance.PW_GetUserPassword();
                        return;
                    }

                    // A null recordPcap.p starts a pcap recording to the freshly composed path
                    // with RecordUnit; otherwise the call ends the running one. The button label
                    // flips to match.
                    if (recordPcap.p == null)
                    {
                        GetCompletePath();
                        recordPcap.StartPcapRecord(LidarRecord_CompletePath, RecordUnit);
                        recordPcap.sourceAddress = IP;
                        FileRecordState.text ="0 s";
                        SwitchRecordButtonText(false);
                    }
                    else
                    {
                        recordPcap.EndPcapRecord();
                        SwitchRecordButtonText(true);
                    }
                }
                else
                {
                    // Non-pcap SDK recording requires the connection indicator to be active. A
                    // null udpClient.fs_recordData starts a recording to the composed path;
                    // otherwise the call ends it.
                    if (ws_script.Instance.ConnectedInfo.activeSelf)
                    {
                        if (udpClient.fs_recordData == null)
                        {
                            GetCompletePath();
                            udpClient.fileName = LidarRecord_CompletePath;
                            udpClient.StartSDKRecord();
                            SwitchRecordButtonText(false);
                        }
                        else
                        {
                            udpClient.EndSDKRecord();
                            SwitchRecordButtonText(true);
                        }
                    }
                    else 
                    {
                        Global.Instance.Notifications("录制提示", "请先通过UDP连接雷达后再进行录制，您可以通过单击功能区右下角的网络设置按钮来设置连接。", 
                        "Data Recording", "Please connect to the LiDAR via UDP before recording. You can set up the connection by clicking the network settings button in the lower right corner of the function area.",
                        "데이터 녹화", "녹화를 시작하기 전에 UDP를 통해 레이더에 연결하세요. 기능 영역의 오른쪽 하단에 있는 네트워크 설정 버튼을 클릭하여 연결을 설정할 수 있습니다.",
                        "データ録音", "録音を行う前に、UDPを介してレーダーに接続してください。右下の機能エリアにあるネットワーク設定ボタンをクリックして接続を設定できます。",true);
                    }

                }
            }


        }
    }

    /// <summary>
    /// Adds one fragment's bytes and shows the total in MB, e.g. 3145728 bytes shows 3 MB. Each
    /// fragment also rearms the one-second timer that keeps InRecording true.
    /// </summary>
    void UpdateFileRecordState(int length)
    {
        DataRecordLength += length;
        FileRecordState.text = (DataRecordLength / sizeMB).ToString() + " MB";
        RecordFinishTimer = 1f;
        InRecording = true;
    } 
    //录制完成事件事件
    void FinishRecordingEvent()
    {
        if(InRecording)
        {
            if(RecordFinishTimer > 0)
            {
                RecordFinishTimer -= Time.deltaTime;
            }
            else
            {
                InRecording = false;
            }
        }
    }

    /// <summary>
    /// While NeedButtonRecover is set, counts up by frame time; once the count exceeds TimeLimit it
    /// returns to 0 and clears the flag.
    /// </summary>
    void ButtonRecover(float TimeLimit)
    {
        if (NeedButtonRecover)
        {
            if(DataRecordButtonRecoverTimer <= TimeLimit)
            {
                DataRecordButtonRecoverTimer += Time.deltaTime;
            }
            else
            {
                DataRecordButtonRecoverTimer = 0;
                NeedButtonRecover = false;
            }
        }
    }



    //录制完成后,打开录制纪录文件夹
    public void OpenFileFolder()
    {
        Crosstales.FB.FileBrowser.ShowFolder(LidarRecord_CompletePath);
        Debug.Log("LidarRecord_CompleteFolderPath: " + LidarRecord_CompletePath);
    }

    /// <summary>
    /// Shows the format dropdown for the chosen mode and hides the other.
    /// </summary>
    public void UI_SwitchRecordMode(int index)//Manual 0 , SDK 1
    {
        RecordMode = index;
        SaveFormatDropdown.SetActive(RecordMode == 0);
        SDKSaveFormatDropdown.SetActive(RecordMode == 1);
        // The component lookups are cached on first use and reused afterwards.
        if (SDKSaveDropdown == null)//Only in here can access avoid the reference null
        {
            SDKSaveDropdown = SDKSaveFormatDropdown.GetComponent<Michsky.UI.ModernUIPack.CustomDropdown>();
            SaveDropdown = SaveFormatDropdown.GetComponent<Michsky.UI.ModernUIPack.CustomDropdown>();
        }
        if (RecordMode == 0)
        {
            // Re-invokes the current item's selection event as though it were picked again, so
            // settings tied to that format are re-applied under the new mode. Unit labels, for
            // instance, depend on RecordMode, which is already set above.
            SaveDropdown.dropdownItems[SaveDropdown.index].OnItemSelection.Invoke();//Same OnSelection()
            // Status text starts at zero in the mode's unit: MB for streamed captures, seconds for
            // SDK recording.
            FileRecordState.text = "0 MB";
        }
        else
        {
            SDKSaveDropdown.dropdownItems[SDKSaveDropdown.index].OnItemSelection.Invoke();//Same OnSelection()
            FileRecordState.text = "0 s";
        }
    }
    /// <summary>
    /// true shows the start label and false the stop label, in Chinese or English. The same text
    /// goes to the normal, highlighted and pressed states so the button reads alike in each.
    /// </summary>
    public void SwitchRecordButtonText(bool StartRecord)
    {
        bool isChinese = MultiLanguage.Instance.CurrentLanguage == MultiLanguage.PresetLanguage.Chinese;
        RecordButton.buttonText = StartRecord ? isChinese ? "开始录制" : "Start Record" : isChinese ? "停止录制" : "Stop Record";
        RecordButton.normalText.text =  RecordButton.highlightedText.text = RecordButton.pressedText.text = RecordButton.buttonText;
    }


    //Lidar Get Set Command 雷达命令
    private bool CheckIP()
    {
        string ipString = SourceLiDARIP.text;
        string[] ipSegments = ipString.Split('.'); // 将字符串拆分为网段
        if (ipSegments.Length != 4)
        {
            print("源IP不合法");
            return false;
        }
        // Everything before the last dot, i.e. the first three parts.
        string idString = ipString.Substring(0, ipString.LastIndexOf('.'));
        IPAddress ip;
        if (IPAddress.TryParse(ipString, out ip))
        {
            if (ip.ToString() == "0.0.0.0")
            {
                print("不合法IP");
                return false;
            }
            else
            {
                // Adapters that are down or lack IPv4 are skipped, and the first matching address
                // returns true.
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (adapter.OperationalStatus == OperationalStatus.Up && adapter.Supports(NetworkInterfaceComponent.IPv4))
                    {
                        foreach (UnicastIPAddressInformation ipInfo in adapter.GetIPProperties().UnicastAddresses)
                        {
                            if (ipInfo.Address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                print("IPv4 Address: " + ipInfo.Address);
                                var adapterIP = ipInfo.Address;
                                string adapterId = adapterIP.ToString().Substring(0, adapterIP.ToString().LastIndexOf('.'));
                                if (idString == adapterId)
                                {
                                    print("合法IP,是属于同一网段");
                                    return true;
                                }
                            }
                        }
                    }
                }

                print("不合法IP,和本机不属于同一网段");
                return false;
            }
        }
        else
        {
            print("不合法IP");
            return false;
        }

    }
    /// <summary>
    /// Sends the selected command to the tool's IP and port once CheckIP passes; every CURL member
    /// is handled by one of the four cases. Replies go to onCURLRequestFinished, except the
    /// firmware upload, which reports to OnUploadFinished.
    /// </summary>
    public void UI_ExecuteCURL()
    {
        if(CheckIP())
        {
            switch (SelectedCURL)
            {
                case CURL.get_command:
                case CURL.get_commands:
                case CURL.get_command_line:
                case CURL.get_detector_temps:
                case CURL.get_enabled:
                case CURL.get_error_log_file:
                case CURL.get_error_log_size:
                case CURL.get_frame_rate:
                case CURL.get_fw_version:
                case CURL.get_inner_faults:
                case CURL.get_inner_faults_all_info:
                case CURL.get_inner_faults_info:
                case CURL.get_inner_faults_info_network:
                case CURL.get_lidar_id:
                case CURL.get_log_snapshot_status:
                case CURL.get_mode:
                case CURL.get_model:
                case CURL.get_mode_status:
                case CURL.get_motor_speeds:
                case CURL.get_multiple_return:
                case CURL.get_pid:
                case CURL.get_reflectance_mode:
                case CURL.get_return_mode:
                case CURL.get_roi:
                case CURL.get_saved_roi_enable:
                case CURL.get_saved_roi_center_h:
                case CURL.get_saved_roi_center_v:
                case CURL.get_sn:
                case CURL.get_support:
                case CURL.get_sw_version:
                case CURL.get_temperature:
                case CURL.get_time:
                case CURL.get_time_sync_type:
                case CURL.get_udp_ip:
                case CURL.get_udp_ports_ip:
                case CURL.get_uptime:
                case CURL.get_usage:
                case CURL.set_clear_inner_faults:
                case CURL.set_frame_sync_disable:
                case CURL.set_init_faults_info:
                case CURL.set_inner_faults:
                case CURL.set_pause:
                case CURL.set_restart:
                case CURL.set_restart2:
                case CURL.set_resume:
                case CURL.set_stop:
                case CURL.set_sync_fw_faults:
                    // Plain query, e.g. /command/?get_sn.
                    request = new HTTPRequest(new Uri("http://" + SourceLiDARIP.text + ":" + SourceLiDARPort.text + "/command/?" + SelectedCURL.ToString()), onCURLRequestFinished);
                    break;
                case CURL.get_fault_status_:
                    // The parameter is appended with no separator, e.g. get_fault_status_ with 1
                    // becomes ?get_fault_status_1.
                    request = new HTTPRequest(new Uri("http://" + SourceLiDARIP.text + ":" + SourceLiDARPort.text + "/command/?" + SelectedCURL.ToString() + Parameter.text), onCURLRequestFinished);
                    break;
                case CURL.get_error_log:
                case CURL.set_clear_inner_fault:
                case CURL.set_force_xyz_pointcloud:
                case CURL.set_heal_faults_external:
                case CURL.set_inner_fault:
                case CURL.set_mode:
                case CURL.set_multiple_return:
                case CURL.set_reboot:
                case CURL.set_reflectance_mode:
                case CURL.set_return_mode:
                case CURL.set_set_faults_external:
                case CURL.set_stop_capture:
                case CURL.set_stop_raw_raw_capture:
                case CURL.set_time_sync_check:
                case CURL.set_udp_ports_ip:
                case CURL.set_udp_raw_port:
                    // The parameter follows an equals sign, e.g. set_mode with 3 becomes
                    // ?set_mode=3.
                    request = new HTTPRequest(new Uri("http://" + SourceLiDARIP.text + ":" + SourceLiDARPort.text + "/command/?" + SelectedCURL.ToString() + "=" + Parameter.text), onCURLRequestFinished);
                    break;
                case CURL.firmware_update:
                    // The upload first drops the live connection and opens the upgrade page a
                    // second later, both as coroutines running beside the upload.
                    StartCoroutine(DelayCloseConnectBehaviour());
                    HTTPMultiPartForm form = new HTTPMultiPartForm();
                    // The whole firmware file is read into memory and sent as a multipart field
                    // named filetobeuploaded, under the shown file name.
                    form.AddBinaryData("filetobeuploaded", File.ReadAllBytes(FirmwarePath), FirmwareName.text, "application/octet-stream");
                    // The upload posts to the device's IP without the tool's port field.
                    request = new HTTPRequest(new Uri("http://" + SourceLiDARIP.text + "/cgi-bin/firmware_update.cgi"), HTTPMethods.Post, OnUploadFinished);
                    request.SetForm(form);
                    StartCoroutine(UI_OpenFirmwareUpgradePage());
                    Debug.Log("FW文件： " + FirmwareName.text + " 正在上传中,指令为: http://" + SourceLiDARIP.text + "/cgi-bin/firmware_update.cgi FirmwarePath: "+ "@\"" + FirmwarePath + "\"");
                    break;
            }

            // Single send point for all four cases.
            request.Send();
            Debug.Log("Finish Execute Sending " + SelectedCURL);
        }
    }
    /// <summary>
    /// Syncs SelectedCURL to the dropdown's current item by name, ignoring case; a name that
    /// matches no member keeps the previous command. It then sets the tooltip text in Chinese or
    /// English, fills the parameter hint and starting value, and swaps the parameter fields for the
    /// firmware picker when firmware_update is chosen.
    /// </summary>
    public void UI_ChangeTool()
    {
        if(Enum.TryParse(LiDARCURLDropDown.dropdownItems[LiDARCURLDropDown.selectedItemIndex].itemName, true, out CURL command))
        {
            SelectedCURL = command;
        }

        bool isChinese = MultiLanguage.Instance.CurrentLanguage == MultiLanguage.PresetLanguage.Chinese;
        switch (SelectedCURL)
        {
            case CURL.get_usage:
                ToolTips.description = isChinese ? "获取PCS Command的使用描述" : "Get the usage description of PCS Command";
                SwitchSupportToolBlock();
                break;
            case CURL.get_command:
            case CURL.get_commands:
                ToolTips.description = isChinese ? "获取PCS支持的Command" : "Gets the commands supported by PCS";
                SwitchSupportToolBlock();
                break;
            case CURL.get_sw_version:
                ToolTips.description = isChinese ? "获取PCS的SDK版本,SDK Tag,SDK Build Time,API版本,API Tag,API Build Time" : "Get the SDK version, SDK Tag, SDK Build Time, API version, API Tag, API Build Time of PCS";
                SwitchSupportToolBlock();
                break;
            case CURL.get_pid:
                ToolTips.description = isChinese ? "获取PCS的进程ID(PID)" : "Get the process ID(PID) of the PCS";
                SwitchSupportToolBlock();
                break;
            case CURL.get_time:
                ToolTips.description = isChinese ? "获取雷达本地时间,时间戳" : "Get the LiDAR local time and timestamp";
                SwitchSupportToolBlock();
                break;
            case CURL.get_uptime:
                ToolTips.description = isChinese ? "获取PCS运行时间,单位秒" : "Get the PCS running time in seconds";
                SwitchSupportToolBlock();
                break;
            case CURL.get_command_line:
                ToolTips.description = isChinese ? "获取PCS启动的命令行" : "Gets the command line for PCS to start";
                SwitchSupportToolBlock();
                break;
            case CURL.get_lidar_id:
                ToolTips.description = isChinese ? "获取雷达ID,该ID默认为0,可以在PCS启动时指定参数 --lidar-id ${LIDAR_ID}" : "Get the LiDAR ID, which defaults to 0 and can be specified when PCS is started --lidar-id ${LIDAR_ID}";
                SwitchSupportToolBlock();
                break;
            case CURL.get_udp_ip:
                ToolTips.description = isChinese ? "获取PCS向外部发送InnoDataPacket,BeltarixStatusPacket,BeltarixMessagePacket数据的地址(UDP地址)" : "Get the PCS send external BeltarixDataPacket BeltarixStatusPacket, BeltarixMessagePacket data address address (UDP)";
                SwitchSupportToolBlock();
                break;
            case CURL.get_udp_ports_ip:
                ToolTips.description = isChinese ? "获取PCS UDP 端口和IP信息,返回的数据依次是:数据包发送端口,状态包发送端口,Message包发送端口" : "Get the UDP port and IP information of PCS, and the returned data are: data packet sending port, status packet sending port, Message packet sending port";
                SwitchSupportToolBlock();
                break;
            case CURL.get_support:
                ToolTips.description = isChinese ? "获取支持信息(该信息),该信息由多种命令信息进行组合" : "Gets the supporting information (the information), which is combined from multiple command information";
                SwitchSupportToolBlock();
                break;
            case CURL.get_error_log:
                ToolTips.description = isChinese ? "获取错误日志(包含Warn)" : "Get the error log (including Warn)";
                // get_error_log shows a three-choice hint but starts with 0 in the parameter
                // field.
                SwitchSupportToolBlock("0 or 100 or 500", "0");
                break;
            case CURL.get_error_log_size:
                ToolTips.description = isChinese ? "获取错误日志信息,包含:错误日志的offset,Warn的行数,Error的行数" : "Get Error log information, including: the offset of the error log, the number of lines in Warn, and the number of lines in error";
                SwitchSupportToolBlock();
                break;
            case CURL.get_error_log_file:
                ToolTips.description = isChinese ? "获取所有的错误日志文件中的错误日志信息" : "Get the error log information in all error log files";
                SwitchSupportToolBlock();
                break;
            case CURL.get_time_sync_type:
                ToolTips.description = isChinese ? "获取时间同步的类型,值的具体含义在InnoTimestampSyncType" : "Gets the type of time synchronization, the specific meaning of the value in BeltarixTimestampSyncType";
                SwitchSupportToolBlock();
                break;
            case CURL.get_inner_faults:
                ToolTips.description = isChinese ? "获取雷达内部当前的错误信息" : "Get the current error information inside the LiDAR";
                SwitchSupportToolBlock();
                break;
            case CURL.get_inner_faults_all_info:
                ToolTips.description = isChinese ? "获取雷达所有的错误信息" : "Get all the LiDAR error information";
                SwitchSupportToolBlock();
                break;
            case CURL.get_log_snapshot_status:
                ToolTips.description = isChinese ? "获取日志快照状态" : "Get the log snapshot status";
                SwitchSupportToolBlock();
                break;
            case CURL.get_fw_version:
                ToolTips.description = isChinese ? "获取FW的版本信息" : "Get the version information for FW";
                SwitchSupportToolBlock();
                break;
            case CURL.get_sn:
                ToolTips.description = isChinese ? "获取雷达的SN号" : "Get the SN of the LiDAR";
                SwitchSupportToolBlock();
                break;
            case CURL.get_model:
                ToolTips.description = isChinese ? "获取雷达型号" : "Get LiDAR model";
                SwitchSupportToolBlock();
                break;
            case CURL.get_mode:
            case CURL.get_mode_status:
                ToolTips.description = isChinese ? "获取工作模式信息,信息分别表示:当前的工作模式,之前的工作模式,模式状态(BeltarixLidarStatus\u200B),上一次模式转换使用的时间" : "Gets the mode information, which indicates the current mode, previous mode, mode status (BeltarixLidarStatus), and the time of the last mode transition";
                SwitchSupportToolBlock();
                break;
            case CURL.get_roi:
                ToolTips.description = isChinese ? "获取roi中心点的信息,信息分别表示:horz_angle\u200B,vert_angle\u200B" : "Gets the information of the center point of the roi, and the information is expressed as horz_angle and vert_angle";
                SwitchSupportToolBlock();
                break;
            case CURL.get_frame_rate:
                ToolTips.description = isChinese ? "获取雷达帧率" : "Get the LiDAR frame rate";
                SwitchSupportToolBlock();
                break;
            case CURL.get_reflectance_mode:
                ToolTips.description = isChinese ? "获取雷达reflectance_mode" : "Get the LiDAR reflectance mode";
                SwitchSupportToolBlock();
                break;
            case CURL.get_multiple_return:
            case CURL.get_return_mode:
                ToolTips.description = isChinese ? "获取雷达的return_mode" : "Get the LiDAR return mode";
                SwitchSupportToolBlock();
                break;
            case CURL.get_enabled:
                ToolTips.description = isChinese ? "获取PCS是否在处理雷达数据" : "Get whether the PCS is processing LiDAR data";
                SwitchSupportToolBlock();
                break;
            case CURL.get_saved_roi_enable:
                ToolTips.description = isChinese ? "雷达重启后是否保存roi值" : "Whether to save roi value after LiDAR restart";
                SwitchSupportToolBlock();
                break;
            case CURL.get_saved_roi_center_h:
                ToolTips.description = isChinese ? "获取保存的horz_angle\u200B" : "Get the saved horz_angle";
                SwitchSupportToolBlock();
                break;
            case CURL.get_saved_roi_center_v:
                ToolTips.description = isChinese ? "获取保存的vert_angle\u200B" : "Get the saved vert_angle";
                SwitchSupportToolBlock();
                break;
            case CURL.get_temperature:
                ToolTips.description = isChinese ? "获取温度信息" : "Get the temperature information";
                SwitchSupportToolBlock();
                break;
            case CURL.get_detector_temps:
                ToolTips.description = isChinese ? "获取detector温度信息" : "Get the detector temperature information";
                SwitchSupportToolBlock();
                break;
            case CURL.get_motor_speeds:
                ToolTips.description = isChinese ? "获取motor转速信息" : "Get the motor speed information";
                SwitchSupportToolBlock();
                break;
            case CURL.get_inner_faults_info:
                ToolTips.description = isChinese ? "获取Fault信息" : "Get the fault information";
                SwitchSupportToolBlock();
                break;
            case CURL.get_inner_faults_info_network:
                ToolTips.description = isChinese ? "获取Fault信息" : "Get the fault information";
                SwitchSupportToolBlock();
                break;
            case CURL.get_fault_status_:
                ToolTips.description = isChinese ? "获取所有的Fault信息" : "Get all the fault information";
                SwitchSupportToolBlock("1");
                break;
            case CURL.set_stop:
                ToolTips.description = isChinese ? "让PCS退出(exit),但是会被重新拉起" : "Let the PCS exit, but it will be pulled back";
                SwitchSupportToolBlock();
                break;
            case CURL.set_restart2:
                ToolTips.description = isChinese ? "停止PCS,让PCS正常流程退出(不是直接exit)" : "Stop PCS and let PCS exit in normal process (not directly exit)";
                SwitchSupportToolBlock();
                break;
            case CURL.set_pause:
                ToolTips.description = isChinese ? "停止PCS处理雷达数据流,将没有点云输出" : "Stop PCS processing LiDAR data stream, there will be no point cloud output";
                SwitchSupportToolBlock();
                break;
            case CURL.set_resume:
                ToolTips.description = isChinese ? "恢复PCS处理雷达数据流" : "The recovered PCS processes the LiDAR data stream";
                SwitchSupportToolBlock();
                break;
            case CURL.set_restart:
                ToolTips.description = isChinese ? "重新启动PCS处理雷达数据流(重启操作,先stop,后start)" : "Restart PCS processing LiDAR data stream (restart operation, first stop, then start)";
                SwitchSupportToolBlock();
                break;
            case CURL.set_udp_ports_ip:
                ToolTips.description = isChinese ? "设置PCS发送数据的端口和IP,设置的分别是,数据端口,message端口,状态数据包端口,ip,一般情况下,只有PCS启动时设置了无效的IP地址,才能允许Client修改IP,否则将不会处理该接口" : "Set the port and IP for PCS to send data, including data port, message port, status packet port and ip. In general, only if the IP address is invalid when PCS is started, can the Client be allowed to modify the IP address; otherwise, the interface will not be processed";
                // The hint is also the starting value: data, message and status ports, then IP.
                SwitchSupportToolBlock("8010,8010,8010,10.42.0.92");
                break;
            case CURL.set_udp_raw_port:
                ToolTips.description = isChinese ? "设置raw udp port,该port不能与数据端口,Message端口,状态包端口冲突" : "Set raw udp port, this port should not conflict with data port, Message port, status packet port";
                SwitchSupportToolBlock("8088");
                break;
            case CURL.set_inner_fault:
                ToolTips.description = isChinese ? "手动注入fault" : "Manually injecting fault";
                SwitchSupportToolBlock("10");
                break;
            case CURL.set_inner_faults:
                ToolTips.description = isChinese ? "手动注入所有InnoLidarInFault\u200B" : "Manually inject all BeltarixLidarInFault";
                SwitchSupportToolBlock();
                break;
            case CURL.set_clear_inner_fault:
                ToolTips.description = isChinese ? "手动恢复雷达Fault " : "Manually recover the LiDAR fault";
                SwitchSupportToolBlock("10");
                break;
            case CURL.set_clear_inner_faults:
                ToolTips.description = isChinese ? "手动恢复所有Fault" : "Manually recover all LiDAR Fault";
                SwitchSupportToolBlock();
                break;
            case CURL.set_stop_capture:
            case CURL.set_stop_raw_raw_capture:
                ToolTips.description = isChinese ? "停止当前的raw raw捕获任务" : "Stop the current raw raw capture task";
                SwitchSupportToolBlock("1");
                break;
            case CURL.set_time_sync_check:
                ToolTips.description = isChinese ? "设置接收PTP信息包(time_sync_packet)\u200B的IP和端口与发送PTP信息包的IP和端口" : "Set the IP and port for receiving the PTP packet (time_sync_packet) and the IP and port for sending the PTP packet";
                SwitchSupportToolBlock("127.0.0.1,8000,eth0,8000");
                break;
            case CURL.set_multiple_return:
            case CURL.set_return_mode:
                ToolTips.description = isChinese ? "设置雷达return mode" : "Set the LiDAR return mode";
                SwitchSupportToolBlock("1");
                break;
            case CURL.set_reflectance_mode:
                ToolTips.description = isChinese ? "设置雷达reflectance mode" : "Set the LiDAR reflectance mode";
                SwitchSupportToolBlock("1");
                break;
            case CURL.set_mode:
                ToolTips.description = isChinese ? "设置雷达工作模式" : "Set the LiDAR work mode";
                SwitchSupportToolBlock("3");
                break;
            case CURL.set_force_xyz_pointcloud:
                ToolTips.description = isChinese ? "设置雷达非标定模式下,发送出来的点云是否需要转换成xyz,0表示不转换,1表示转换" : "Set whether the sent point cloud needs to be converted into xyz in the LiDAR uncalibration mode,0 means no conversion, and 1 means conversion";
                SwitchSupportToolBlock("0");
                break;
            case CURL.set_reboot:
                ToolTips.description = isChinese ? "重启雷达" : "Reboot LiDAR";
                SwitchSupportToolBlock("1");
                break;
            case CURL.set_heal_faults_external:
                ToolTips.description = isChinese ? "清除fw和pcs的fault" : "Clear the faults of fw and pcs";
                SwitchSupportToolBlock("10");
                break;
            case CURL.set_set_faults_external:
                ToolTips.description = isChinese ? "设置外部Fault" : "Set the external fault";
                SwitchSupportToolBlock("10");
                break;
            case CURL.set_sync_fw_faults:
                ToolTips.description = isChinese ? "同步FW的Fault" : "Sync the firmware faults";
                SwitchSupportToolBlock();
                break;
            case CURL.set_init_faults_info:
                ToolTips.description = isChinese ? "初始化Fault信息" : "Initialize the fault information";
                SwitchSupportToolBlock();
                break;
            case CURL.set_frame_sync_disable:
                ToolTips.description = isChinese ? "关闭frame_sync" : "Close frame_sync";
                SwitchSupportToolBlock();
                break;
            case CURL.firmware_update:
                ToolTips.description = isChinese ? "更新firmware" : "Update firmware";
                SwitchSupportToolBlock();
                break;
        }

        SwitchSupportTool(SelectedCURL != CURL.firmware_update);
    }

    [ContextMenu("UpdateChangeToolDropDown")]
    public void UpdateChangeToolDropDown()
    {
        var values = Enum.GetValues(typeof(CURL));
        for (int i = 0; i < values.Length; i++)
        {
            LiDARCURLDropDown.dropdownItems[i].itemName = Enum.GetName(typeof(CURL), i);
        }

        Debug.Log("LiDARGetSet Total " + values + " Types");
    }
    /// <summary>
    /// true shows the parameter and hint fields and hides the firmware file picker and name; false
    /// does the reverse.
    /// </summary>
    private void SwitchSupportTool(bool UseParameter)
    {
        Parameter.transform.parent.gameObject.SetActive(UseParameter);
        ParameterTips.transform.parent.gameObject.SetActive(UseParameter);
        SelectFWObject.SetActive(!UseParameter);
        FWNameObject.SetActive(!UseParameter);
    }
    /// <summary>
    /// If only hint is given, it is used both as the hint and as the default value. If
    /// defaultValue is also given, it is the default value. With no hint, the tool block is shown.
    /// firmware_update, member 0, always clears both fields.
    /// </summary>
    private void SwitchSupportToolBlock(string hint = "", string defaultValue = "")
    {
        if (SelectedCURL != CURL.firmware_update)
        {
            bool hasHint = !string.IsNullOrEmpty(hint);

            ToolBlockObject.SetActive(!hasHint);

            if (string.IsNullOrEmpty(defaultValue))
            {
                ParameterTips.text = Parameter.text = hint;
            }
            else
            {
                ParameterTips.text = hint;
                Parameter.text = defaultValue;
            }
        }
        else
        {
            ToolBlockObject.SetActive(false);
            ParameterTips.text = Parameter.text = "";
        }
    }
    /// <summary>
    /// Opens an asynchronous file dialog limited to .img files and marks the command tool as the
    /// file browser's current user, so onOpenFilesComplete accepts the chosen file.
    /// </summary>
    public void UI_SelectFWFile()
    {
        Crosstales.FB.ExtensionFilter[] extensions = new Crosstales.FB.ExtensionFilter[]
        {
            new Crosstales.FB.ExtensionFilter("Firmware File","img")
        };
        Crosstales.Common.Util.Singleton<Crosstales.FB.FileBrowser>.Instance.OpenSingleFileAsync("Open file", "", "", extensions);
        LocalDataController.Instance.CurrentFileUser = LocalDataController.FileUser.LiDARCURL;
    }

    //For Upgrade Progress Panel
    [ContextMenu("GetUpgradeProgress")]
    public void GetUpgradeProgress()
    {
        request = new HTTPRequest(new Uri(LidarURI), HTTPMethods.Get, OnRequestFinished);
        request.Send();
    }

    /// <summary>
    /// After CheckIP passes, runs the reboot sequence and tells the user to reconnect manually
    /// later.
    /// </summary>
    public void UI_RebootLiDAR()
    {
        if(CheckIP())
        {
            StartCoroutine(DelayRebootBehaviour());
            Global.Instance.Notifications("雷达重启中", "雷达正在重启,请稍后手动在网络控制中重新连接",
                "LiDAR Rebooting", "The LiDAR is rebooting, please manually reconnect the LiDAR in network control later",
                "레이더 재시작 중", "레이더가 재시작 중입니다. 잠시 후 네트워크 제어에서 수동으로 다시 연결하세요",
                "レーダー再起動中", "レーダーが再起動中です。しばらくしてからネットワーク制御で手動で再接続してください", true);
        }
    }
    /// <summary>
    /// Fills the tool's address from the websocket connection only when the IP field is empty. A
    /// port such as 8010/stream keeps only the text before the first slash, 8010.
    /// </summary>
    public void UI_AutoFillIPPort()
    {
        if(string.IsNullOrEmpty(SourceLiDARIP.text) && ws_script.Instance.connected)
        {
            SourceLiDARIP.text = ws_script.Instance.ip;
            SourceLiDARPort.text = ws_script.Instance.port;

            if (SourceLiDARPort.text.Contains("/"))
            {
                string[] portParts = SourceLiDARPort.text.Split('/');
                SourceLiDARPort.text = portParts[0];
            }
        }
    }

    /// <summary>
    /// Fires the network switch's off events, waits 0.3 s, sends set_reboot=1 to the tool's IP and
    /// port, and shows the reply panel. After 0.7 s more, one second in all, it opens the Net
    /// panel.
    /// </summary>
    IEnumerator DelayRebootBehaviour()
    {
        GlobalRef.Instance.NetSwitch.OffEvents.Invoke();
        yield return new WaitForSeconds(0.3f);
        request = new HTTPRequest(new Uri("http://" + SourceLiDARIP.text + ":" + SourceLiDARPort.text + "/command/?" + "set_reboot" + "=1"), onCURLRequestFinished);
        request.AddHeader("Access-Control-Request-Private-Network", "true");
        request.AddHeader("Access-Control-Allow-Origin", "*");
        request.Send();

        ReturnInfoPanel.WindowIn();

        yield return new WaitForSeconds(0.7f);
        PanelState.Instance.OpenFunction("Net");
        //Can't close the connect window cuz it's external.
    }
    /// <summary>
    /// Same disconnect and Net panel steps as the reboot sequence, with a single one-second wait
    /// and no request.
    /// </summary>
    IEnumerator DelayCloseConnectBehaviour()
    {
        GlobalRef.Instance.NetSwitch.OffEvents.Invoke();
        yield return new WaitForSeconds(1f);
        PanelState.Instance.OpenFunction("Net");
        //Can't close the connect window cuz it's external.
    }

    /// <summary>
    /// Scrolls the message area back to its top, then moves the text start 0.1 s later instead of
    /// in the same frame as the text change.
    /// </summary>
    void UpdateUtilsInfoLayout()
    {
        MsgTextRect.anchoredPosition = new Vector2(MsgTextRect.anchoredPosition.x, 0);
        StartCoroutine(DelayToFixRect());
    }
    IEnumerator DelayToFixRect()
    {
        yield return new WaitForSeconds(0.1f);
        getLidarReturnMsg.MoveTextStart(false);
    }

    /// <summary>
    /// Saves the shown reply, unless it is empty or the placeholder, to CURL_&lt;command&gt;.txt in
    /// the working directory, e.g. CURL_get_sn.txt, replacing any earlier file for that command. It
    /// then shows the file. The name uses RespondedCURL, so it matches the reply even if the
    /// dropdown has changed since.
    /// </summary>
    public void UI_SaveAndOpenCURLResponse()
    {
        if (getLidarReturnMsg.text != "No LiDAR Information For Now...\u200B" && !string.IsNullOrEmpty(getLidarReturnMsg.text))
        {
            CurlResponseAddress = Path.Combine(Environment.CurrentDirectory, "CURL_" + RespondedCURL.ToString() + ".txt");
            FileStream fs = new FileStream(CurlResponseAddress, FileMode.Create);
            // Encoding.Default is the system's default text encoding.
            StreamWriter sw = new StreamWriter(fs, Encoding.Default);
            sw.Write(getLidarReturnMsg.text);
            sw.Close();
            fs.Close();
            Crosstales.FB.FileBrowser.ShowFile(CurlResponseAddress);
            Debug.Log("Finish Save CURL Response");
        }
        else
        {
            Debug.Log("No CURL Response");
        }
    }
    /// <summary>
    /// Clears the reply text, which also keeps UI_SaveAndOpenCURLResponse from saving until a new
    /// reply arrives, and shows or hides the output button.
    /// </summary>
    public void UI_OpenCURLResponseOutPut(bool Open)
    {
        getLidarReturnMsg.text = "";
        ResponseOutputButton.SetActive(Open);
    }

    //Upgrade

    IEnumerator UI_OpenFirmwareUpgradePage()
    {
        // Points both language links of the launcher at index.cgi on the tool's IP, then opens the
        // upgrade window after one second.
        OpenUpgradePage.ChineseURL = OpenUpgradePage.EnglishURL = "http://" + SourceLiDARIP.text + "/cgi-bin/index.cgi";
        yield return new WaitForSeconds(1f);
        FirmwareUpgrade.ModalWindowIn();
    }

    /// <summary>
    /// Ignores results meant for other users of the shared file browser. For the command tool it
    /// stores the full path for the upload and shows only the file name.
    /// </summary>
    private void onOpenFilesComplete(bool selected, string singleFile, string[] files)
    {

        if(LocalDataController.Instance.CurrentFileUser != LocalDataController.FileUser.LiDARCURL)
        {
            return;
        }

        FirmwarePath = singleFile;
        FirmwareName.text = Path.GetFileName(FirmwarePath);
    }
    private void onOpenFoldersComplete(bool selected, string singleFolder, string[] folders) { }
    private void onSaveFileComplete(bool selected, string file) { }

    /// <summary>
    /// Percent of bytes sent. The float cast comes first, so 512 of 2048 gives 25.00 instead of 0
    /// from integer division.
    /// </summary>
    void OnUploadProgress(HTTPRequest originalRequest, long uploaded, long length)
    {
        float percent = (float)uploaded / length * 100.0f;
        Debug.Log("文件上传进度: " + percent.ToString("F2") + "%");
    }

    /// <summary>
    /// Logs every response header on success, or the status code and message on failure.
    /// </summary>
    void OnUploadFinished(HTTPRequest req, HTTPResponse resp)
    {
        if (resp.IsSuccess)
        {
            foreach (var header in resp.Headers)
            {
                Debug.Log(string.Format("{0}: {1}", header.Key, header.Value));
            }
        }
        else
        {
            Debug.LogError(string.Format("Request failed with status code {0}: {1}", resp.StatusCode, resp.Message));
        }
        Debug.Log("文件上传结束！");
    }

    /// <summary>
    /// Logging-only callback for GetUpgradeProgress, separate from onRequestFinished, which drives
    /// the settings UI.
    /// </summary>
    private void OnRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (response.IsSuccess)
        {
            Debug.Log("Response Data: " + response.DataAsText);
        }
        else
        {
            Debug.LogError("Request Failed: " + response.StatusCode.ToString() + " Message: " + response.Message);
        }
    }


    //Color
    public void StandaloneReflectanceCheck(string address)
    {
        // Queries reflectance from an explicit host:port with its own callback. CurrentRequest and
        // the shared reply fields stay untouched, so a running CheckFlow is not disturbed.
        request = new HTTPRequest(new Uri("http://" + address + "/command/?get_reflectance_mode"), onReflectanceRequestFinished);
        request.Send();
        Debug.Log("Start CheckLidarReflectance");
    }

    /// <summary>
    /// The locals here shadow the reply fields of the same names, so CheckFlow's fields stay
    /// unchanged. A reply of 2 with the render selector at 1 moves it to 0, and a reply of 1 with
    /// the selector at 0 moves it to 1. Any other pairing leaves the render mode as it is.
    /// </summary>
    void onReflectanceRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (response != null)
        {
            if (response.DataAsText.Contains(","))
            {
                string[] responseKeyValues = response.DataAsText.Split(',');
            }
            else
            {
                string responseKeyValue = response.DataAsText;

                int reflectanceMode = (int)Convert.ToDecimal(responseKeyValue);
                if (RenderModeSelector.index == 1 && reflectanceMode == 2)//reflectivity only lock intensity mode
                {
                    RenderModeSelector.index = 0;
                    RenderModeSelector.UpdateUI();
                    Global.Instance.Color_ChangeRenderMode(0);
                }
                else if (RenderModeSelector.index == 0 && reflectanceMode == 1)
                {
                    RenderModeSelector.index = 1;
                    RenderModeSelector.UpdateUI();
                    Global.Instance.Color_ChangeRenderMode(1);
                }

                Debug.Log("Lidar response get_reflectance_mode: " + ((int)Convert.ToDecimal(responseKeyValue)).ToString());

            }
        }
        else
        {
            Debug.Log("No Lidar response");
        }
    }


    /// <summary>
    /// Acts only while the network switch is off: hides ConnectionFirst when IsOn is true and shows
    /// it when false.
    /// </summary>
    public void TempCloseConnectionFirst(bool IsOn)
    {
        if(!GlobalRef.Instance.NetSwitch.isOn)
            ConnectionFirst.SetActive(!IsOn);
    }
}
