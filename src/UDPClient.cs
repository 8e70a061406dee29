/*
 * Connects to up to four LiDAR sensors through the native innolidarsdkclient library, or takes
 * LiDAR A's packets from a WebSocket source, and turns their data packets into point-cloud frames
 * for PointCloud to draw. It also records packets to a file and runs the connection UI. Data
 * passes through three stages that share one LidarMessage per sensor. First, the SDK data callback
 * copies a packet, converts it into a pooled 65535-byte buffer and queues it. Second, a
 * long-running ParseData task drains that queue, groups points by frame ID and queues each
 * finished frame together with its XYZ bytes. Third, the PlayPointCloud coroutine on the main
 * thread dequeues those pairs and hands them on. The callback also tunes the shared SleepTime that
 * the parse loops sleep between drains, and while recording it writes raw or converted packets
 * until Update's timer passes recordDataMaxTimes.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Draverix;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using System.Net;
using DG.Tweening;
using Crosstales.FB;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using Michsky.UI.Shift;
using BestHTTP.Examples.Websockets;



/// <summary>
/// A singleton MonoBehaviour. Per-sensor state lives in the four LidarMessage objects, while
/// SleepTime, rawPacket, the record stream and the log writer are single fields that every sensor
/// uses.
/// </summary>
public class UDPClient : MonoBehaviour
{
    #region SDK CALLfunction

    /// <summary>
    /// Each entry point binds to the native library on first call. If the library can't be loaded,
    /// the call throws DllNotFoundException, which SDKExsitCheck and the connect coroutine look for
    /// in the exception text.
    /// </summary>
    [DllImport("innolidarsdkclient")]
    private static extern int beltarix_lidar_open_live(string name, string lidar_ip, ushort port,BeltarixLidarProtocol protocol,int udp_port);
    [DllImport("innolidarsdkclient")]
    private static extern int beltarix_lidar_start(int handle);
    [DllImport("innolidarsdkclient")]
    private static extern int beltarix_lidar_stop(int handle);
    [DllImport("innolidarsdkclient")]
    private static extern int beltarix_lidar_close(int handle);
    [DllImport("innolidarsdkclient")]
    private static extern int beltarix_lidar_set_reflectance_mode(int handle, BeltarixReflectanceMode mode);
    [DllImport("innolidarsdkclient")]
    private static extern int beltarix_lidar_set_mode(int handle, BeltarixLidarMode mode, BeltarixLidarMode mode_before_change, BeltarixLidarStatus status);
    [DllImport("innolidarsdkclient")]
    private static extern int beltarix_lidar_get_attribute_string(int handle, string attribute, string buffer, int buffer_len);
    [DllImport("innolidarsdkclient")]
    private static extern int beltarix_lidar_set_attribute_string(int handle, string attribute, string buffer);
    [DllImport("innolidarsdkclient")]
    private static extern int beltarix_lidar_set_config_name_value(int handle, string attribute, string buffer);
    [DllImport("innolidarsdkclient")]
    private static extern int beltarix_lidar_get_data_packet_size(BeltarixItemType type, uint item_count, BeltarixMultipleReturnMode mode);
    [DllImport("innolidarsdkclient")]
    private static extern int beltarix_lidar_get_max_points_count(BeltarixDataPacket pkt);
    [DllImport("innolidarsdkclient")]
    public static extern bool beltarix_lidar_convert_to_xyz_pointcloud(byte[] src, byte[] dest, int dest_size, bool append);
    /// <summary>
    /// Takes the per-sensor angle table as well. The data callback chooses it when
    /// LidarMessage.HaveTable was set at connect.
    /// </summary>
    [DllImport("innolidarsdkclient")]
    public static extern bool beltarix_lidar_convert_to_xyz_pointcloud2(byte[] src, byte[] dest, int dest_size, bool crc_disable, byte[] hvangle_table);
    [DllImport("innolidarsdkclient")]
    private static extern int beltarix_lidar_get_ring_id(int handle, BeltarixLidarMode mode, uint scan_direction, uint scan_id, uint ch);
    [DllImport("innolidarsdkclient")]
    private static extern void beltarix_lidar_log_callback(BeltarixLogCallback log_callback, IntPtr ctx);
    /// <summary>
    /// Fills a caller-sized StringBuilder. The connect coroutine treats a negative return as
    /// failing to reach the sensor.
    /// </summary>
    [DllImport("innolidarsdkclient")]
    private static extern int beltarix_lidar_get_model(int handle, StringBuilder buffer, int buffer_len);
    /// <summary>
    /// Returns a pointer to a native ANSI string, read with Marshal.PtrToStringAnsi. SDKExsitCheck
    /// also calls it just to probe whether the library loads.
    /// </summary>
    [DllImport("innolidarsdkclient", CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr beltarix_api_version();

    /// <summary>
    /// Fills a caller-allocated buffer; a return of 0 sets HaveTable. The recorder reads the
    /// table's own 32-bit length at offset 10 of the filled buffer.
    /// </summary>
    [DllImport("innolidarsdkclient")]
    private static extern int beltarix_lidar_get_anglehv_table(int handle, byte[] anglehv_table);

    #endregion
    /// <summary>
    /// Recording limit in seconds. It is compared with fileRecordTime, which Update advances by
    /// Time.deltaTime, and Awake resets it to 1.
    /// </summary>
    [HideInInspector]
    public float recordDataMaxTimes = 1;
    #region Instance
    /// <summary>
    /// Assigned in Awake.
    /// </summary>
    public static UDPClient Instance;
    #endregion

    #region Delegate && CallBack
    /// <summary>
    /// These are the native callback signatures. The marshaler turns such delegates into function
    /// pointers, so the instances handed to the SDK are kept in fields and stay reachable by the
    /// garbage collector while the SDK may still call them.
    /// </summary>
    private delegate int BeltarixMessageCallback(int lidar_handle, IntPtr ctx, uint from_remote, BeltarixMessageLevel level,BeltarixMessageCode code, string errorMsg);
    private BeltarixMessageCallback messageCallback;
    private delegate void BeltarixDataPacketCallback(int lidar_handle, IntPtr context, IntPtr data);
    private BeltarixDataPacketCallback dataCallback;
    private delegate int BeltarixStatusPacketCallback(int lidar_handle, IntPtr ctx, En_BeltarixDataPacket pkt);
    private delegate int BeltarixHosttimeCallback(int lidar_handle, IntPtr ctx);
    /// <summary>
    /// The connect coroutine passes null for the status and host-time callbacks and IntPtr.Zero as
    /// context. The data callback therefore finds its sensor by handle instead.
    /// </summary>
    [DllImport("innolidarsdkclient", CallingConvention = CallingConvention.Cdecl)]
    private static extern int beltarix_lidar_set_callbacks(int handle, BeltarixMessageCallback message_callback,BeltarixDataPacketCallback data_callback, BeltarixStatusPacketCallback status_callback, BeltarixHosttimeCallback get_host_time, IntPtr callback_context);
    /// <summary>
    /// A process-wide log hook rather than a per-handle one. It is registered on connect and set to
    /// null on any disconnect.
    /// </summary>
    private delegate void BeltarixLogCallback(IntPtr ctx, BeltarixLogLevel level, string header1, string header2, string msg);
    private BeltarixLogCallback beltarixLogCallback;
    #endregion

    #region NetConfigUI Variabile
    /// <summary>
    /// Protocol passed to every open_live call; all sensors share it.
    /// </summary>
    public BeltarixLidarProtocol beltarixLidarProtocolType = BeltarixLidarProtocol.BELTARIX_LIDAR_PROTOCOL_PCS_UDP;

    public GameObject NetSwitchBlocker;

    /// <summary>
    /// Read on the SDK callback thread; while true, incoming packets are dropped before any copy.
    /// Pause toggles it.
    /// </summary>
    public bool ifPause = false;
    /// <summary>
    /// Holds the last formatted SDK log line. SDK_Logs_Temp keeps the running concatenation of
    /// every line since start.
    /// </summary>
    public string SDK_Log_Temp;
    public string SDK_Logs_Temp;
    /// <summary>
    /// Writer for the SDKLogs file. There is one field for all sensors, so each new connection
    /// replaces it and any disconnect closes it.
    /// </summary>
    StreamWriter sw_log;
    private string LogFilePath;
    /// <summary>
    /// When false, DisConnectLidarOpenLive deletes the log file written during the session.
    /// </summary>
    public bool RecordLogMsg;
    /// <summary>
    /// When set, k_mean and noise_threshold are sent to the SDK on connect. The data callback then
    /// queues raw packets without XYZ conversion.
    /// </summary>
    public bool useAverageFramePointPos = false;

    #endregion

    #region DataRecord Variabile
    /// <summary>
    /// Gates both the recording switch in the data callback and RecordDataToLocalFile.
    /// StartSDKRecord sets it and EndSDKRecord clears it.
    /// </summary>
    private bool UseSDKRecord = false;
    [HideInInspector]
    public FileStream fs_recordData;
    [HideInInspector]
    public float fileRecordTime;
    /// <summary>
    /// Chooses what the data callback writes: raw packets for beltarix_pc and converted packets for
    /// beltarix_pc_xyz. The pcd, pcd_binary and csv cases write nothing here.
    /// </summary>
    public RecordType recordDataType;
    [HideInInspector]
    public string fileName;

    #endregion

    #region MultiLiDAR Variabile
    /// <summary>
    /// Awake creates A. B to D are created only by UI_InitializeLiDARMessage, so they may be null
    /// until then.
    /// </summary>
    public LidarMessage lidarAMsg;
    public LidarMessage lidarBMsg;
    public LidarMessage lidarCMsg;
    public LidarMessage lidarDMsg;

    /// <summary>
    /// Each state Transform uses two children: child 0 is shown when disconnected and child 1 when
    /// connected.
    /// </summary>
    public Transform LiDARAState;
    public Transform LiDARBState;
    public Transform LiDARCState;
    public Transform LiDARDState;

    public Animator LiDARAAnime;
    public Animator LiDARBAnime;
    public Animator LiDARCAnime;
    public Animator LiDARDAnime;
    /// <summary>
    /// Forward/backward flags that UI_MoreConfig flips for each sensor's panel animation.
    /// </summary>
    bool LiDARAAnimeState = false;
    bool LiDARBAnimeState = false;
    bool LiDARCAnimeState = false;
    bool LiDARDAnimeState = false;
    /// <summary>
    /// Changed only by the UI connect and disconnect handlers, and passed to PointCloud with every
    /// frame. When it drops back to 0 the single-net blockers are hidden.
    /// </summary>
    private int MultiLiDARCount = 0;// 雷达连接总数
    #endregion

    #region Maintenance Variabile
    /// <summary>
    /// Cleared when a DllNotFoundException naming the SDK library is caught.
    /// </summary>
    public bool SDKExsit = true;
    //DEBUG
    public string k_mean = "5";
    /// <summary>
    /// k_mean and noise_threshold are sent as strings through set_attribute_string only when
    /// useAverageFramePointPos is set.
    /// </summary>
    public string noise_threshold="0.5";
    public string send_pkt_type = "0";
    #endregion

    #region Common Variabile
    private long preFrameID;
    private ushort tempPreSubindex;
    private uint lostPackate;
    /// <summary>
    /// Size of the current packet, read from offset 10 of its header. beltarix_pc_xyz recording
    /// reuses it for the converted packet's size.
    /// </summary>
    private int datapacketSize;
    /// <summary>
    /// Milliseconds each ParseData loop sleeps before draining its queue. The data callback keeps
    /// it between 10 and 33 according to queue depth, and one value serves all sensors.
    /// </summary>
    private int SleepTime = 33;
    /// <summary>
    /// Counts consecutive callbacks that saw fewer than 50 queued packets.
    /// </summary>
    private int lowQueueCounter = 0;
    private int frameCount;
    private int framePointCount;
    private int extraPointCount;
    private int extraIndex;
    private int channel;


    private int is_roi;
    private int scan_idx;
    private int scan_id;
    private uint refs;
    private ConverterByteFloat c0;
    private ConverterByteFloat c1;
    private ConverterByteFloat c;
    private float x, y, z, r;
    /// <summary>
    /// Holds the head of delayedDataQueue while PlayPointCloud checks it against Time.time.
    /// </summary>
    private float dueTime;
    [HideInInspector]
    public int recordstate;//0未启用 1执行 2结束

    /// <summary>
    /// Allocates 500 arrays of 65535 bytes up front, 32,767,500 bytes in all. The callback rents
    /// one per packet and ParseData returns it after parsing.
    /// </summary>
    ByteArrayPool byteArrayPool = new ByteArrayPool(65535, 500);

    #endregion

    /// <summary>
    /// Creates the callback delegates before any connection can register them. It also creates
    /// LiDAR A's message with a default address and port 8010, which Start may override.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        recordDataMaxTimes = 1;
        GenerateDelegates();
        lidarAMsg = new LidarMessage("203.0.113.10", "8010", 101, "lidar1");

    }


    /// <summary>
    /// Restores LiDAR A's saved "ip:port" from SysConfig, split on ':' into IP (index 0) and port
    /// (index 1), and mirrors both into the UI input fields.
    /// </summary>
    private void Start()
    {
        if (!string.IsNullOrWhiteSpace(SysConfig.Instance.LiDARAIP_Port))
        {
            var config = SysConfig.Instance.LiDARAIP_Port.Split(":");
            lidarAMsg.LidarIP = GlobalRef.Instance.LiDARIP_A.text = config[0];
            lidarAMsg.LidarPort = GlobalRef.Instance.LiDARPort_A.text = config[1];
        }
    }

    /// <summary>
    /// Stores each delegate in a field so the same instance lives as long as the SDK holds its
    /// function pointer. A delegate created inline at the call could be collected while native code
    /// still calls it.
    /// </summary>
    void GenerateDelegates()
    {
        messageCallback = new BeltarixMessageCallback(In_MessageCallback);
        dataCallback = new BeltarixDataPacketCallback(In_BeltarixDataPacketCallback);
        beltarixLogCallback = new BeltarixLogCallback(LogCallback);
    }
    /// <summary>
    /// Probes the library by calling beltarix_api_version. Only an exception whose text names a
    /// DllNotFoundException for innolidarsdkclient clears SDKExsit; any other exception is ignored.
    /// </summary>
    public void SDKExsitCheck()
    {
        try
        {
            beltarix_api_version();
        }
        catch (Exception ex)
        {
            if (ex.ToString().Contains("System.DllNotFoundException: innolidarsdkclient"))
            {
                SDKExsit = false;
            }

        }
    }

    /// <summary>
    /// Defaults to LiDAR A. StartCoroutine runs the connect coroutine up to its first yield before
    /// returning, so the connecting state and any teardown of an earlier session happen before the
    /// SDK version below is read.
    /// </summary>
    public void EnConnectBeltarixLidarOpenLive(LidarMessage LM = null)
    {
        if (LM == null)
        {
            LM = lidarAMsg;
        }

        StartCoroutine(Coroution_EnConnectBeltarixLidarOpenLive(LM));
        try
        {

            // Saves the SDK version string to the config file and substitutes it for the
            // UnknownSDK placeholder in the description text.
            SysConfig.Instance.SDK = Marshal.PtrToStringAnsi(beltarix_api_version());
            SysConfig.Instance.RewriteConfig();
            if (GlobalRef.Instance.DevelopmentInfo.descriptionText.Contains("UnknownSDK"))
            {
                GlobalRef.Instance.DevelopmentInfo.descriptionText = GlobalRef.Instance.DevelopmentInfo.descriptionText.Replace("UnknownSDK", SysConfig.Instance.SDK);
            }
        }
        catch (Exception ex)
        {
            throw;
        }


    }

    /// <summary>
    /// Connects one sensor in this order: ping, open the live session, fetch the angle table, start
    /// the parse task, check the model, open the log file, register callbacks, start the stream,
    /// start the draw coroutine.
    /// </summary>
    public IEnumerator Coroution_EnConnectBeltarixLidarOpenLive(LidarMessage LM)
    {
        // State 1 hides both indicator children of this sensor.
        MultiLiDARStateSwitch(1, LM);
        // Reconnecting an active sensor closes its old session first, which also stops its parse
        // loop and draw coroutine.
        if (LM.canRecvMsg == true)
        {
            DisConnectLidarOpenLive(LM);
            LM.canRecvMsg = false;
        }

        var PingIP = new Ping(LM.LidarIP);
        var PingCount = 0;
        // Waits at most about 0.6 s. Each pass waits 0.1 s; on the sixth pass PingCount reaches 6,
        // so the ping is destroyed, the error is shown and the loop ends.
        while (!PingIP.isDone && PingCount <= 5)
        {
            yield return new WaitForSeconds(0.1f);
            PingCount++;
            if (PingCount > 5)
            {
                PingIP.DestroyPing();
                Global.Instance.Notifications("网络连接异常", "无法连接到IP地址 " + LM.LidarIP + " ，请检查网络连接或IP地址是否正确。", "Connection Error", "Can't connect to the IP " + LM.LidarIP + ". Check your network or IP address.", "네트워크 연결 이상", "IP 주소 " + LM.LidarIP + " 에 연결할 수 없습니다. 네트워크 연결 또는 IP 주소가 올바른지 확인하세요.", "ネットワーク接続異常", "IPアドレス " + LM.LidarIP + " に接続できません。ネットワーク接続またはIPアドレスが正しいか確認してください。");
                Debug.Log("目标网络无法连接");
                DisConnectSDKServerState();
            }
        }
        // If the ping never finished, the else branch only resets the connection UI and nothing is
        // opened.
        if (PingIP.isDone)
        {
            try
            {
                // Stays -1 until ParseData reads the item type from byte 38 of a packet.
                LM.BeltarixItemType = -1;
                /**1. 输入lidar的htter服务器所在IP
                2. 打开lidar实况
                */
                LM.Handel_id = beltarix_lidar_open_live(LM.LidarName, LM.LidarIP, UInt16.Parse(LM.LidarPort), beltarixLidarProtocolType, UInt16.Parse(LM.LidarPort));
               
                if (useAverageFramePointPos)
                {
                    beltarix_lidar_set_attribute_string(LM.Handel_id, "k_mean", k_mean);
                    beltarix_lidar_set_attribute_string(LM.Handel_id, "noise_threshold",noise_threshold);
                }


                // The 300000-byte buffer is created here only when LidarMessage left it null; the
                // SDK fills it in place.
                if(LM.AngleHV_Table == null)
                {
                    LM.AngleHV_Table = new byte[300000];
                    Debug.LogError("不是，table这个参数还真能变成空啊?!");
                }
                    
                try
                {
                    // A return of 0 marks the table as present. A library without this export
                    // throws, and the catch treats that as having no table.
                    LM.HaveTable = beltarix_lidar_get_anglehv_table(LM.Handel_id, LM.AngleHV_Table) == 0 ? true : false;

                }
                catch (Exception ex)
                {
                    LM.HaveTable = false;
                    Debug.Log("Currrent SDK don't support beltarix_lidar_get_anglehv_table API");
                    Debug.LogError(ex);
                }

                Debug.Log("Currrent Data have " + (LM.HaveTable ? "" : "No ") + "Table");
                MultiLiDARStateSwitch(2, LM);
                // Set before the parse task starts so its loop runs. If open_live throws, the flag
                // stays false and the task exits at once.
                LM.canRecvMsg = true;

            }
            catch (Exception e)
            {
                if (e.ToString().Contains("System.DllNotFoundException: innolidarsdkclient"))
                {
                    SDKExsit = false;
                }
                Debug.LogError(e);
            }
            // The parse task started below captures LM and runs ParseData until that LM's
            // canRecvMsg turns false.
            LM.cancellationToken = LM.tokenSource.Token;
            {
                // Its own thread: the parse loop never returns while connected, so on the shared pool it
                // would hold a worker that the ping and HTTP tasks of the next LiDAR wait for.
                LM.ParseDataTask = Task.Factory.StartNew(() => ParseData(LM), TaskCreationOptions.LongRunning);
            }

            // Uses a 32-character buffer for the model name. A negative result shows an error,
            // resets the UI and clears canRecvMsg, which also ends the parse task just started.
            int lidarTypeBufferLength = 32;
            StringBuilder lidarTypeBuffer = new StringBuilder(lidarTypeBufferLength);
            if (beltarix_lidar_get_model(LM.Handel_id, lidarTypeBuffer, lidarTypeBufferLength) >= 0)
            {
                Debug.Log("lidarTypeBuffer: " + lidarTypeBuffer.ToString() + " UDP connect success!");
            }
            else
            {
                Debug.Log("Failed to get model...");
                Global.Instance.Notifications("无法获取雷达状态", "请检查输入雷达端口", "Failed to get model", "Please Check the port", "레이더 상태를 가져올 수 없습니다", "입력한 레이더 포트를 확인하세요.", "レーダーの状態を取得できません", "入力したレーダーポートを確認してください");
                DisConnectSDKServerState();
                LM.canRecvMsg = false;
            }

            // 检查文件夹，不存在就创建
            string folderPath = Path.Combine(
                Directory.GetParent(Application.dataPath).FullName,
                "SDKLogs"
            );
            // SDKLogs is created in the parent folder of Application.dataPath if it doesn't exist
            // yet.
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }


            // 将文件名中的/替换为-，并规范格式
            string timestamp = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");

            // Each connection names its file by local time to the second plus log.txt. Two
            // connections in the same second share one file, because the writer opens in append
            // mode.
            LogFilePath = Path.Combine(folderPath, timestamp + "log.txt");

            sw_log = new System.IO.StreamWriter(LogFilePath, true);

            // The hook is global, so SDK messages from every sensor reach LogCallback and the
            // current sw_log.
            beltarix_lidar_log_callback(beltarixLogCallback, IntPtr.Zero);
            // The same delegate instances serve every sensor; the data callback tells sensors
            // apart by lidar_handle.
            beltarix_lidar_set_callbacks(LM.Handel_id, messageCallback, dataCallback, null, null, IntPtr.Zero);
            beltarix_lidar_set_config_name_value(LM.Handel_id, "LidarClient_StageClientRead/misorder_correct_enable", "1");
            beltarix_lidar_start(LM.Handel_id);
            Debug.Log("handle: " + LM.Handel_id);
            // Kept so DisConnectLidarOpenLive can stop this coroutine.
            LM.PlayCoroutine = StartCoroutine(PlayPointCloud(LM));


        }
        else
        {
            DisConnectSDKServerState();
        }


    }
    /// <summary>
    /// States are 0 disconnected, 1 connecting and 2 connected. With no sensor given, it drives the
    /// shared ws_script indicators, skipping the work when state equals ws_script's
    /// ConnectionState. With a sensor given, it toggles that sensor's two children, so state 1
    /// hides both.
    /// </summary>
    private void MultiLiDARStateSwitch(int state,LidarMessage LM = null)
    {
        if(LM == null && state == ws_script.Instance.ConnectionState)
        {
            return;
        }
        if (LM == null)
        {
            ws_script.Instance.ConnectedInfo.SetActive(state == 2);
            ws_script.Instance.ConnectingInfo.SetActive(state == 1);
            ws_script.Instance.DisconnectedInfo.SetActive(state == 0);
            return;
        }
        // These are reference comparisons, so the B to D branches never match while those messages
        // are null.
        if(LM == lidarAMsg)
        {
            LiDARAState.GetChild(0).gameObject.SetActive(state == 0);
            LiDARAState.GetChild(1).gameObject.SetActive(state == 2);
        }
        if (LM == lidarBMsg)
        {
            LiDARBState.GetChild(0).gameObject.SetActive(state == 0);
            LiDARBState.GetChild(1).gameObject.SetActive(state == 2);
        }
        if (LM == lidarCMsg)
        {
            LiDARCState.GetChild(0).gameObject.SetActive(state == 0);
            LiDARCState.GetChild(1).gameObject.SetActive(state == 2);
        }
        if (LM == lidarDMsg)
        {
            LiDARDState.GetChild(0).gameObject.SetActive(state == 0);
            LiDARDState.GetChild(1).gameObject.SetActive(state == 2);
        }
    }
    /// <summary>
    /// Tears down one sensor, LiDAR A by default. canRecvMsg is cleared first, so the data callback
    /// stops queuing and ParseData leaves its loop after its current drain. The native handle is
    /// stopped, closed and zeroed, so a repeated call skips the SDK.
    /// </summary>
    public void DisConnectLidarOpenLive(LidarMessage LM = null)
    {
        if (LM == null)
        {
            LM = lidarAMsg;
        }
        LM.canRecvMsg = false;
        LM.tokenSource.Cancel();

        // Only the reference is dropped; the task ends by itself once it sees canRecvMsg false.
        LM.ParseDataTask = null;

        if (LM.PlayCoroutine != null)
        {
            StopCoroutine(LM.PlayCoroutine);
        }

        if (LM.Handel_id != 0)
        {
            beltarix_lidar_stop(LM.Handel_id);
            beltarix_lidar_close(LM.Handel_id);
            LM.Handel_id = 0;
        }
        // Empties the packet, XYZ and frame queues so a reconnect starts without stale frames.
        LM.PointBytesArrayQueue.Clear();
        LM.XyzrQueue.Clear();
        LM.CframeQueue.Clear();
        MultiLiDARStateSwitch(0, LM);
        DisConnectSDKServerState();
        // Unregistering the global log hook affects every connected sensor, not only this one.
        beltarix_lidar_log_callback(null, IntPtr.Zero);

        // The file is deleted after DisConnectSDKServerState has closed its writer.
        if (!RecordLogMsg)
        {
            DeleteFile(LogFilePath);
        }
        // Lets the next drawn frame run the reflectance check again.
        ws_script.Instance.ConnectionReflectanceCheck = false;
    }

    /// <summary>
    /// Logs a warning for a missing file. IO and other exceptions are logged, not thrown.
    /// </summary>
    public void DeleteFile(string filePath)
    {
        try
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
                UnityEngine.Debug.Log("文件已删除: " + filePath);
            }
            else
            {
                UnityEngine.Debug.LogWarning("文件不存在: " + filePath);
            }
        }
        catch (System.IO.IOException ioEx)
        {
            UnityEngine.Debug.LogError("删除文件时发生IO异常: " + ioEx.Message);
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError("删除文件时发生异常: " + ex.Message);
        }
    }

    /// <summary>
    /// Disconnects every sensor message that exists, so each native handle is stopped and closed
    /// before exit.
    /// </summary>
    void OnApplicationQuit()
    {
        if (lidarAMsg != null)
        {
            DisConnectLidarOpenLive(lidarAMsg);
        }
        if (lidarBMsg != null)
        {
            DisConnectLidarOpenLive(lidarBMsg);
        }
        if (lidarCMsg != null)
        {
            DisConnectLidarOpenLive(lidarCMsg);
        }
        if (lidarDMsg != null)
        {
            DisConnectLidarOpenLive(lidarDMsg);
        }

    }
    /// <summary>
    /// Acknowledges SDK messages without acting on them; SDK text reaches the app through
    /// LogCallback instead.
    /// </summary>
    private int In_MessageCallback(int lidar_handle, System.IntPtr ctx, uint from_remote, BeltarixMessageLevel level, BeltarixMessageCode code, string errorMsg)
    {
        return 0;
    }
    /// <summary>
    /// Staging buffer for the native packet, sized to the largest packet the callback accepts. One
    /// buffer serves all sensors.
    /// </summary>
    byte[] rawPacket = new byte[65535];

    /// <summary>
    /// Runs on an SDK thread for each data packet, and synchronously from WebSocketPacket. It
    /// copies and converts the packet into a pooled buffer, queues it for ParseData, tunes
    /// SleepTime from queue depth and, while recording, writes to the record file.
    /// </summary>
    private void In_BeltarixDataPacketCallback(int lidar_handle, IntPtr context, IntPtr pData)
    {
        LidarMessage LM = GetLidarMessageFromHandle(lidar_handle);
        if (ifPause == false && LM != null)
        {
            byte[] xyzPacket = byteArrayPool.Rent();

            // Only the 70-byte header is copied first, because the total size is read from it.
            Marshal.Copy(pData, rawPacket, 0, 70);
            // Packets without this 16-bit value at offset 0 are ignored.
            if (Draverix.Utils.Instance.Beltarix_BitConvertToUint16(rawPacket, 0) == 0x176A)
            {
                // Reads the 32-bit total size at offset 10 and accepts 70 to 65535 bytes. A size
                // of 1086 copies 1086 bytes; 80000 is rejected and its buffer is returned to the
                // pool.
                datapacketSize = (int)Draverix.Utils.Instance.Beltarix_BitConvertToUint32(rawPacket, 10);
                if (datapacketSize < 70 || datapacketSize > rawPacket.Length)
                {
                    byteArrayPool.Return(xyzPacket);
                    Debug.LogWarning("Invalid packet size: " + datapacketSize);
                    return;
                }
                DataMonitor.Instance.Overall_FrameReceived += datapacketSize;
                Marshal.Copy(pData, rawPacket, 0, datapacketSize);

                // In averaging mode the raw bytes pass on unchanged. Otherwise the SDK converts
                // into xyzPacket, using the table-based converter when the angle table was fetched
                // at connect.
                if(useAverageFramePointPos)
                {
                    Buffer.BlockCopy(rawPacket, 0, xyzPacket, 0, datapacketSize);
                }
                else if (!LM.HaveTable)
                {
                    beltarix_lidar_convert_to_xyz_pointcloud(rawPacket, xyzPacket, xyzPacket.Length, false);
                }
                else
                {
                    beltarix_lidar_convert_to_xyz_pointcloud2(rawPacket, xyzPacket, xyzPacket.Length, false, LM.AngleHV_Table);
                }
                

                if (LM.canRecvMsg)
                {
                    // Caps the queue at 10000 packets. Beyond that the buffer goes back to the
                    // pool and the packet is lost.
                    if (LM.PointBytesArrayQueue.Count < 10000)
                    {
                        LM.PointBytesArrayQueue.Enqueue(xyzPacket);

                       
                        // Paces ParseData by depth. Above 200 queued, SleepTime falls by 2 (33 to
                        // 31, floor 10); below 50 on ten callbacks in a row, it rises by 2
                        // (ceiling 33). From 50 to 74 it rises by 1 and from 75 to 200 it falls by
                        // 1, so depth 60 at 20 ms gives 21 ms.
                        if (LM.PointBytesArrayQueue.Count > 200)
                        {
                            SleepTime = Math.Max(10, SleepTime - 2);
                            lowQueueCounter = 0;
                        }
                        else if (LM.PointBytesArrayQueue.Count < 50)
                        {
                            lowQueueCounter++;

                            // 队列数量连续10次低于50才增加SleepTime
                            if (lowQueueCounter >= 10)
                            {
                                SleepTime = Math.Min(33, SleepTime + 2);
                                lowQueueCounter = 0; // 重置计数器
                            }
                        }
                        // 队列数量在50-200之间，SleepTime保持不变
                        else
                        {
                            lowQueueCounter = 0; // 重置计数器
                            // 微调SleepTime
                            if (LM.PointBytesArrayQueue.Count < 75)
                            {
                                SleepTime = Math.Min(33, SleepTime + 1);
                            }
                            else if (LM.PointBytesArrayQueue.Count >= 75)
                            {
                                SleepTime = Math.Max(10, SleepTime - 1);
                            }
                        }


                    }
                    else
                    {
                        byteArrayPool.Return(xyzPacket);
                        Debug.LogError("Maybe process jam, over 10000 packet!");
                    }
                }
                // Recording writes happen on this callback thread, after the packet has been
                // queued.
                if (UseSDKRecord)
                {

                    switch (recordDataType)
                    {
                        case RecordType.pcd:
                            break;
                        case RecordType.pcd_binary:
                            break;
                        case RecordType.csv:
                            break;
                        case RecordType.beltarix_pc:

                            // The item type is sampled once per recording, from byte 38 of the
                            // first raw packet. Types 13 and 16 first write the angle table, sized
                            // by its own 32-bit length at offset 10, so the file begins with it.
                            if (LM.BeltarixItemType_Record == -1)
                            {
                                LM.BeltarixItemType_Record = rawPacket[38];
                                if(LM.BeltarixItemType_Record == 13 || LM.BeltarixItemType_Record == 16)
                                {
                                    beltarix_lidar_get_anglehv_table(LM.Handel_id, LM.AngleHV_Table);
                                    int tableLen = (int)Draverix.Utils.Instance.Beltarix_BitConvertToUint32(LM.AngleHV_Table, 10);
                                    RecordDataToLocalFile(LM.AngleHV_Table, 0, tableLen, "beltarix_pc");
                                }
                            }
                            // Raw packets whose type isn't in this list are skipped, not written.
                            if (LM.BeltarixItemType_Record != 0x05 && LM.BeltarixItemType_Record != 0x07 && LM.BeltarixItemType_Record != 0x09 && LM.BeltarixItemType_Record != 0x0B && LM.BeltarixItemType_Record != 0x0D && LM.BeltarixItemType_Record != 0x0E && LM.BeltarixItemType_Record != 0x10 && LM.BeltarixItemType_Record != 0x01)
                            {
                                break;
                            }
                            RecordDataToLocalFile(rawPacket, 0, datapacketSize, "beltarix_pc");
                            break;
                        case RecordType.beltarix_pc_xyz:


                            // In this mode the type comes from byte 38 of the converted packet
                            // instead.
                            if (LM.BeltarixItemType_Record == -1)
                            {
                                LM.BeltarixItemType_Record = xyzPacket[38];
                            }
                            // These types are written whole, using the converted packet's own size
                            // at offset 10.
                            if (
                                LM.BeltarixItemType_Record == 0x06 ||
                                LM.BeltarixItemType_Record == 0x08 ||
                                LM.BeltarixItemType_Record == 0x0A ||
                                LM.BeltarixItemType_Record == 0x0C ||
                                LM.BeltarixItemType_Record == 0x0F ||
                                LM.BeltarixItemType_Record == 0x10 ||
                                LM.BeltarixItemType_Record == 0x0D
                                )//XYZ-PCD
                            {
                                datapacketSize = (int)Draverix.Utils.Instance.Beltarix_BitConvertToUint32(xyzPacket, 10);
                                RecordDataToLocalFile(xyzPacket, 0, datapacketSize, "beltarix_pc_xyz");
                            }
                            // The 16-bit size at offset 10 is reduced by 16 and stored back as 4
                            // bytes, so a size of 1086 becomes 1070. Then the 54-byte header and
                            // the items from offset 70 onward are written, leaving out bytes 54 to
                            // 69.
                            if (LM.BeltarixItemType_Record == 0x04)
                            {
                                Array.Copy(BitConverter.GetBytes(Draverix.Utils.Instance.Beltarix_BitConvertToUint16(xyzPacket, 10) - 16), 0, xyzPacket, 10, 4);
                                RecordDataToLocalFile(xyzPacket, 0, 54, "beltarix_pc_xyz");
                                // 24-bit little-endian item count from bytes 39 to 41: bytes 0x10,
                                // 0x02, 0x00 give 0x000210 = 528.
                                int itemCount = xyzPacket[41] << 0x10 | xyzPacket[40] << 0x08 | xyzPacket[39];
                                int itemSize = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(xyzPacket, 42);
                                RecordDataToLocalFile(xyzPacket, 70, itemSize * itemCount, "beltarix_pc_xyz");
                            }

                            break;
                        default:
                            break;

                    }

                }
            }
        }
    }
    /// <summary>
    /// Rejects ranges outside data and opens the file on the first write, resetting the timer. It
    /// writes while fileRecordTime is below recordDataMaxTimes and ends the recording on the first
    /// write after the limit.
    /// </summary>
    private void RecordDataToLocalFile(byte[] data, int offset, int size, string fileType)
    {
        if (UseSDKRecord)
        {
            if (data == null || offset < 0 || size < 0 || offset > data.Length || size > data.Length - offset)
            {
                Debug.LogWarning("Invalid record data range.");
                return;
            }
            if (fs_recordData == null)
            {
                fs_recordData = new FileStream(fileName, FileMode.Create, FileAccess.Write);
                fileRecordTime = 0;
            }
            if (fileRecordTime < recordDataMaxTimes)
            {
                fs_recordData.Write(data, offset, size);
            }
            else
            {
                EndSDKRecord();
            }
        }
    }
    /// <summary>
    /// Requires the sensor (A by default) to be receiving. Both item types are reset to -1 so the
    /// next packet decides what gets recorded, and recordstate 1 makes Update start timing; the
    /// file itself opens on the first write.
    /// </summary>
    public void StartSDKRecord(LidarMessage LM = null)
    {
        if (LM == null) { LM = lidarAMsg; }
        if (!LM.canRecvMsg)
        {
            Global.Instance.Notifications("注意", "请先通过UDP连接网络", "Attention", "Please connect to the network through UDP first", "주의", "먼저 UDP로 네트워크에 연결하세요.", "注意", "まずUDPでネットワークに接続してください。");
            return;
        }
        UseSDKRecord = true;
        LM.BeltarixItemType = LM.BeltarixItemType_Record = -1;
        recordstate = 1;
        fileRecordTime = 0;
    }
    /// <summary>
    /// Does nothing unless recording. The stream is closed and dropped so the next recording opens
    /// fileName afresh.
    /// </summary>
    public void EndSDKRecord()
    {
        if (UseSDKRecord)
        {
            UseSDKRecord = false;
            fs_recordData?.Close();
            fs_recordData = null;
            recordstate = 0;
            Debug.Log("录制已停止");
        }

    }
    /// <summary>
    /// Shared reset for failures and disconnects. It closes the log writer, shows connecting or
    /// disconnected according to the NetSwitch toggle, clears all meshes and ends recording.
    /// </summary>
    private void DisConnectSDKServerState()
    {
        if (sw_log != null)
        {
            sw_log.Close();
            sw_log = null;
        }
        ws_script.Instance.ConnectedInfo.SetActive(false);
        ws_script.Instance.ConnectingInfo.SetActive(GlobalRef.Instance.NetSwitch.isOn);
        ws_script.Instance.DisconnectedInfo.SetActive(!GlobalRef.Instance.NetSwitch.isOn);
        MeshesManager.Instance.ClearAllMeshData();

        EndSDKRecord();
    }
    /// <summary>
    /// Flips ifPause and sets the button text to resume or pause; the data callback drops packets
    /// while paused.
    /// </summary>
    public void Pause(TextMeshProUGUI textmesh)
    {

        ifPause = !ifPause;
        if (ifPause)
        {
            textmesh.text = "继续播放";
        }
        else
        {
            textmesh.text = "暂停播放";
        }

    }
    //传callback函数之前先通过callback函数，创建委托
    private int StatusCallback(int lidar_handle, IntPtr ctx, En_BeltarixDataPacket pkt)
    {
        return 0;
    }

    private int GetHostTimeCallback(int lidar_handle, IntPtr ctx)
    {
        return 0;
    }
    //传callback函数之前先通过callback函数，创建委托
    private void LogCallback(IntPtr ctx, BeltarixLogLevel level, string header1, string header2, string msg)
    {
        // Runs on SDK threads. A failed UDP bind or a bad descriptor on receive raises a user
        // notification. Every message is then formatted as level:header1:header2:msg, appended to
        // SDK_Logs_Temp and written to sw_log when a log file is open.
        if (msg.Contains("bind_udp_port_ failed, port is"))
        {
            Debug.Log(msg);
            Global.Instance.Notifications("端口被占用", "请检查输入的UDP端口", "Port is occupied", "Please check the entered UDP port", "포트가 사용 중입니다", "입력한 UDP 포트를 확인하세요.", "ポートが使用中です", "入力したUDPポートを確認してください");
        }
        else if (msg.Contains("strerror: 'Bad file descriptor' recv port="))
        {
            Debug.Log(msg);
            Global.Instance.Notifications("雷达UDP端口可能异常", "请检查雷达输出的UDP端口", "Lidar output port error", "Please check Lidar output UDP port", "레이더 UDP 포트가 이상할 수 있습니다", "레이더 출력의 UDP 포트를 확인하세요.", "レーダーのUDPポートが異常かもしれません", "レーダー出力のUDPポートを確認してください");
        }

        SDK_Log_Temp = $"{level}:{header1}:{header2}:{msg}";
        SDK_Logs_Temp += Environment.NewLine + SDK_Log_Temp;
        if (sw_log != null)
        {
            sw_log.WriteLine(SDK_Log_Temp);
        }

    }
    /// <summary>
    /// Opens the latest connection's log file through the file browser plugin.
    /// </summary>
    public void OpenSDKLog()
    {
        Crosstales.FB.FileBrowser.OpenFile(LogFilePath);
    }
    /// <summary>
    /// Main-thread consumer for one sensor. It processes queued frames back to back within one
    /// Unity frame, yielding only when the queue is empty or the head frame isn't due yet.
    /// ParseData queues a frame and its XYZ bytes together, so dequeuing them together keeps them
    /// paired.
    /// </summary>
    private IEnumerator PlayPointCloud(LidarMessage LM)
    {
        frameCount = 0;

        while (true)
        {
            if (LM.CframeQueue.Count == 0)
                yield return null;
            else
            {
                // In color mode 4 without camera delay, each frame waits until Time.time reaches
                // its due time. A frame stamped at 10.0 s with a PointCloudDelay of 0.2 s shows at
                // 10.2 s.
                if (Global.Instance.ColorMode == 4 && !CamViewConfig.Instance.UseCamDelay && LM.delayedDataQueue.Count > 0)
                {
                    dueTime = LM.delayedDataQueue.Peek();

                    if (Time.time < dueTime)
                    {
                        yield return null;
                        continue;
                    }
                    else
                    {
                        LM.delayedDataQueue.Dequeue();
                    }
                }
                //处理的帧的队列
                LM.item = LM.CframeQueue.Dequeue();
                LM.message0 = LM.XyzrQueue.Dequeue();
                if (LM.item.item_number > 0)
                {
                    beltarix_point_pcd[] points = LM.item.pcd_cpoints;
                    // Copies facet, intensity and the second-return flag into the attribute arrays
                    // in parallel. Each index is written by exactly one iteration.
                    Parallel.For(0, LM.item.item_number, (i) =>
                    {
                        LM.pa.byteAttributeDic["facet"][i] = points[i].facet;
                        LM.pa.intAttributeDic["intensity"][i] = points[i].intensity;
                        LM.pa.intAttributeDic["is_2nd_return"][i] = points[i].is_2nd_return;
                    });
                    
                    DataMonitor.Instance.Frequency_DynamicData++;
                    DataMonitor.Instance.Frequency_GeneralData++;
                    frameCount++;
                    framePointCount = (int)LM.item.item_number;
                    extraPointCount = 0;

                    
                    // Packs four values per point into extra: channel, scan_id, scan_idx, roi.
                    // Point i uses indices 4i to 4i+3, and extraPointCount ends equal to
                    // framePointCount.
                    for (int i = 0; i < framePointCount; i++) {
                        extraIndex = extraPointCount * 4;
                        extraPointCount++;

                        LM.reflectance_POINTs[i] = LM.item.pcd_cpoints[i].refl;
                        LM.extra[extraIndex] = LM.item.pcd_cpoints[i].channel;
                        LM.extra[extraIndex + 1] = LM.item.pcd_cpoints[i].scan_id;
                        LM.extra[extraIndex + 2] = LM.item.pcd_cpoints[i].scan_idx;
                        LM.extra[extraIndex + 3] = LM.item.pcd_cpoints[i].roi;

                    }
                    // Marks the shared indicator as connected once frames arrive; the method skips
                    // the work when ConnectionState is already 2.
                    MultiLiDARStateSwitch(2);
                    // Runs once per connection with LiDAR A's address; DisConnectLidarOpenLive
                    // resets the flag.
                    if(!ws_script.Instance.ConnectionReflectanceCheck)
                    {
                        LidarController.Instance.StandaloneReflectanceCheck(lidarAMsg.LidarIP + ":" + lidarAMsg.LidarPort);
                        ws_script.Instance.ConnectionReflectanceCheck = true;
                    }


                    if (extraPointCount > 0)
                    {
                        
                        //for循环结束
                        LM.pa.timestamp = LM.item.ts_us_start;
                        // Byte counts are 16 per point for XYZ data and 4 per point for extras, so
                        // 1000 points pass 16000 and 4000.
                        PointCloud.Instance.LoadMeshFromWSWithTopic(LM.message0, framePointCount * 16, LM.extra, extraPointCount * 4, LM.LidarTopic, 0, (int)LM.item.frame_id, LM.reflectance_POINTs, true,LM.pa,MultiLiDARCount);
                    }
                }

                // Swaps the direction-marker mesh when requested, using the LidarType that
                // ParseData read from byte 15. Type 0x01 picks mesh 1, 0x02 picks mesh 2, and
                // every other value picks mesh 0.
                if (DirectionMarker.Instance.NeedChangeMesh)
                {
                    switch (LM.LidarType)
                    {
                        //EMX
                        case 0x00:
                        //EMX2
                        case 0x03:
                        //EMX2V
                        case 0x04:
                        default:
                            DirectionMarker.Instance.SwitchLiDARMesh(0);
                            break;
                        //W1
                        case 0x01:
                            DirectionMarker.Instance.SwitchLiDARMesh(1);
                            break;
                        //W1C
                        case 0x02:
                            DirectionMarker.Instance.SwitchLiDARMesh(2);
                            break;
                    }
                    DirectionMarker.Instance.NeedChangeMesh = false;
                }
            }
        }
    }
    private int PointCloudDelayCounter;
    /// <summary>
    /// Caches Time.time for ParseData, which runs off the main thread and so reads currentTime
    /// instead of Unity's Time API. It also drives the record timer.
    /// </summary>
    private void Update()
    {
        currentTime = Time.time;

        // While recording, shows elapsed seconds with two decimals, such as "1.25 s". Past
        // recordDataMaxTimes it calls StartRecordingData once and returns to state 0; state 2
        // makes the same call at once.
        if (recordstate == 1)
        {
            fileRecordTime += Time.deltaTime;
            LidarController.Instance.FileRecordState.text = fileRecordTime.ToString("F2") + " s";
            if (fileRecordTime > recordDataMaxTimes)
            {
                LidarController.Instance.StartRecordingData();
                recordstate = 0;
                return;
            }
        }
        else if (recordstate == 2)
        {
            LidarController.Instance.StartRecordingData();
            recordstate = 0;
        }
    }

    private float currentTime;
    public Coroutine ProcessDelayedDataCor;
    /// <summary>
    /// With no sensor given, clears the XYZ, frame and delay queues of all four, so B to D must
    /// already exist. With one given, it clears only that sensor's queues. PointBytesArrayQueue is
    /// left untouched.
    /// </summary>
    public void ClearAllDataQueue(LidarMessage LM = null)
    {
        if (LM == null)
        {
            lidarAMsg.XyzrQueue.Clear();
            lidarAMsg.CframeQueue.Clear();
            lidarAMsg.delayedDataQueue.Clear();

            lidarBMsg.XyzrQueue.Clear();
            lidarBMsg.CframeQueue.Clear();
            lidarBMsg.delayedDataQueue.Clear();

            lidarCMsg.XyzrQueue.Clear();
            lidarCMsg.CframeQueue.Clear();
            lidarCMsg.delayedDataQueue.Clear();

            lidarDMsg.XyzrQueue.Clear();
            lidarDMsg.CframeQueue.Clear();
            lidarDMsg.delayedDataQueue.Clear();
        }
        else
        {
            LM.XyzrQueue.Clear();
            LM.CframeQueue.Clear();
            LM.delayedDataQueue.Clear();
        }
    }


    /// <summary>
    /// Worker loop for one sensor. It sleeps SleepTime ms, drains PointBytesArrayQueue and appends
    /// each packet's points to the current frame. A finished frame is published only when a packet
    /// with a new frame ID arrives, and every dequeued buffer is returned to the pool.
    /// </summary>
    private void ParseData(LidarMessage LM = null)
    {
        byte[] packet;
        uint frame_id = 0;

        uint itemCount;
        int itemSize;
        uint pointCount = 0;

        // Scratch buffers reused across frames, sized from SysConfig (MAXPOINTS structs, MAXBYTES
        // XYZ bytes). Points beyond either limit are dropped by the bound checks below.
        beltarix_point_pcd[] pcd_cpoints = new beltarix_point_pcd[SysConfig.Instance.MAXPOINTS];
        beltarix_cframe_pcd curFrame = new beltarix_cframe_pcd();

        byte[] point_bytes = new byte[SysConfig.Instance.MAXBYTES];
        int point_bytes_offset = 0;
        
        // Reflectance mode for the current frame, decided at each frame change. Until the first
        // change it stays NONE, so type 0x04 points store their 9-bit value as intensity.
        BeltarixReflectanceMode refMode = BeltarixReflectanceMode.BELTARIX_REFLECTANCE_MODE_NONE;

        while (LM.canRecvMsg)
        {

            Thread.Sleep(SleepTime);

            while (LM.PointBytesArrayQueue.Count > 0)
            {
                // A failed dequeue ends the whole task, not just this drain.
                if (!LM.PointBytesArrayQueue.TryDequeue(out packet))
                {
                    Debug.LogWarning("Failed to dequeue from PointBytesArrayQueue.");
                    return;
                }


                if (Utils.Instance.Beltarix_BitConvertToUint16(packet, 0) == 0x176A)
                {
                    // Reads the header: byte 2 is the major version, byte 15 the LiDAR type and
                    // byte 38 the item type. The 64-bit frame ID at offset 26 is truncated to 32
                    // bits.
                    LM.major_version = packet[2];

                    LM.LidarType = packet[15];

                    LM.BeltarixItemType = packet[38];

                    frame_id = (uint)Utils.Instance.Beltarix_BitConvertToUint64(packet, 26);
                    // A current frame ID of 0 means no frame has started, so the first packet
                    // opens a frame without publishing anything.
                    if (frame_id != curFrame.frame_id && curFrame.frame_id != 0)
                    {
                        
                        curFrame.item_number = pointCount;
                        curFrame.pcd_cpoints = new beltarix_point_pcd[pointCount];
                        // The points are copied into a new array of exactly pointCount entries so
                        // the scratch array can be reused.
                        Array.Copy(pcd_cpoints, curFrame.pcd_cpoints, pointCount);

                        DataMonitor.Instance.Overall_FrameProcessed += (int)curFrame.size;
                        DataMonitor.Instance.Dynamic_FrameProcessedFlow += (int)curFrame.size;

                    // 创建point_bytes的深拷贝
                        byte[] deepCopiedPointBytes = new byte[pointCount * 16];
                        // Takes 16 bytes per point, so 500 points copy 8000 bytes.
                        Buffer.BlockCopy(point_bytes, 0, deepCopiedPointBytes, 0, deepCopiedPointBytes.Length);

                        // A due time is queued only under the same condition that PlayPointCloud
                        // checks, keeping one due time per delayed frame.
                        if (Global.Instance.ColorMode == 4 && !CamViewConfig.Instance.UseCamDelay)
                        {
                            LM.delayedDataQueue.Enqueue(currentTime + CamViewConfig.Instance.PointCloudDelay);
                        }

                    // 将深拷贝的point_bytes添加到XyzrQueue中
                        LM.XyzrQueue.Enqueue(deepCopiedPointBytes);
                        LM.CframeQueue.Enqueue(curFrame);

                        curFrame = new beltarix_cframe_pcd();
                        pointCount = 0;
                        point_bytes_offset = 0;
                        // Bit 1 of byte 48 in the packet that opens the new frame selects
                        // reflectivity; when clear, the mode is BELTARIX_GRAY.
                        refMode = (packet[48] & 0x02) == 0x02 ? BeltarixReflectanceMode.BELTARIX_REFLECTANCE_MODE_REFLECTIVITY : BeltarixReflectanceMode.BELTARIX_REFLECTANCE_MODE_BELTARIX_GRAY;
                    }

                    //BELTARIX2数据格式
                    curFrame.frame_id = frame_id;


                    beltarix_point_pcd newPoint = new beltarix_point_pcd();
                    // 24-bit little-endian item count from bytes 39 to 41, with the 16-bit item
                    // stride at offset 42. Items start at offset 0x46 (70).
                    itemCount = (uint)packet[41] << 0x10 | (uint)packet[40] << 0x8 | packet[39];
                    itemSize = Utils.Instance.Beltarix_BitConvertToUint16(packet, 42);
                    // Top bit of byte 49; it adds 4 to the channel of type 0x04 points.
                    byte is2ndBaseFlag = (byte)(packet[49] >> 7 & 0x01);
                    curFrame.ts_us_start = BitConverter.ToDouble(packet, 16);
                    curFrame.frame_id = (uint)Utils.Instance.Beltarix_BitConvertToUint64(packet, 26);
                    // The frame size sums each packet's 16-bit size field, so three packets of
                    // 1086 bytes give 3258.
                    curFrame.size += Utils.Instance.Beltarix_BitConvertToUint16(packet, 10);
                    int binaryOffset = 0x46;
                    uint timestamp;
                    switch (LM.BeltarixItemType)
                    {
                        // For these types each item yields 16 bytes of XYZ data plus fields at
                        // fixed offsets, with 40 bytes read per item. The loop stops early when
                        // any buffer would overflow.
                        case 0x06:
                        case 0x08:
                        case 0x0A:
                        case 0x0C:
                        case 0x0F:
                            for (int i = 0; i < itemCount; i++)
                            {
                                if (pointCount >= pcd_cpoints.Length || point_bytes_offset + 16 > point_bytes.Length || binaryOffset < 0 || binaryOffset + 40 > packet.Length)
                                {
                                    break;
                                }
                                newPoint = new beltarix_point_pcd();
                                // 将packet的16字节数据逐字节写入point_bytes中
                                Buffer.BlockCopy(packet, binaryOffset, point_bytes, point_bytes_offset, 16);

                                // 更新偏移量
                                point_bytes_offset += 16;

                                // 16-bit per-point time offset, added as units of 10 µs to the
                                // frame start converted to seconds. A start of 1,500,000 and an
                                // offset of 250 give 1.5 + 0.0025 = 1.5025.
                                timestamp = Utils.Instance.Beltarix_BitConvertToUint16(packet, binaryOffset + 16);

                                newPoint.scan_id = Utils.Instance.Beltarix_BitConvertToUint16(packet, binaryOffset + 18);
                                newPoint.scan_idx = Utils.Instance.Beltarix_BitConvertToUint16(packet, binaryOffset + 20);
                                newPoint.refl = Utils.Instance.Beltarix_BitConvertToUint16(packet, binaryOffset + 30);
                                newPoint.intensity = Utils.Instance.Beltarix_BitConvertToUint16(packet, binaryOffset + 32);
                                newPoint.facet = packet[binaryOffset + 34];
                                newPoint.channel = packet[binaryOffset + 35];
                                newPoint.roi = packet[binaryOffset + 37];
                                newPoint.is_2nd_return = packet[binaryOffset + 38];
                                newPoint.multi_return = packet[binaryOffset + 39];

                                //使用subindex  修正
                                newPoint.ts_us_start = curFrame.ts_us_start / 1000000 + ((double)timestamp / 100000);

                                newPoint.frame_id = curFrame.frame_id;
                                pcd_cpoints[pointCount] = newPoint;
                                pointCount++;
                                // Advances by the stride from the header, not by the 40 bytes
                                // read.
                                binaryOffset += itemSize;
                            }
                            break;

                        // Type 0x04 items pack their fields into bit words, with 26 bytes read per
                        // item.
                        case 0x04:
                            for (int i = 0; i < itemCount; i++)
                            {
                                if (pointCount >= pcd_cpoints.Length || point_bytes_offset + 16 > point_bytes.Length || binaryOffset < 0 || binaryOffset + 26 > packet.Length)
                                {
                                    break;
                                }
                                newPoint = new beltarix_point_pcd();
                                // 将packet的16字节数据逐字节写入point_bytes中
                                Buffer.BlockCopy(packet, binaryOffset, point_bytes, point_bytes_offset, 16);

                                // 更新偏移量
                                point_bytes_offset += 16;

                                timestamp = Utils.Instance.Beltarix_BitConvertToUint16(packet, binaryOffset + 16);

                                // scanWord bits 0–8 hold scan_id, 9–10 roi and 11–13 facet; bit 14
                                // (bit 6 of byte 19) holds multi_return.
                                ushort scanWord = (ushort)(packet[binaryOffset + 18] | (packet[binaryOffset + 19] << 8));
                                newPoint.scan_id = (ushort)(scanWord & 0x01FF);
                                newPoint.roi = (byte)(scanWord >> 9 & 0x03);
                                newPoint.facet = (byte)(scanWord >> 11 & 0x07);
                                newPoint.multi_return = (byte)(packet[binaryOffset + 19] >> 0x06 & 0x01);

                                // 32-bit little-endian word from bytes 20 to 23. Bit 0 is the
                                // second return, bits 1–14 scan_idx, bits 15–23 a 9-bit value
                                // stored as refl or intensity by refMode, bits 24–25 type, 26–29
                                // elongation and 30–31 channel.
                                uint pointWord = packet[binaryOffset + 20] | (uint)packet[binaryOffset + 21] << 8 | (packet[binaryOffset + 22] | (uint)packet[binaryOffset + 23] << 8) << 16;
                                newPoint.is_2nd_return = (byte)(pointWord & 0x01);
                                newPoint.scan_idx = (ushort)(pointWord >> 1 & 0x3FFF);
                                if (refMode == BeltarixReflectanceMode.BELTARIX_REFLECTANCE_MODE_REFLECTIVITY)
                                {
                                    newPoint.refl = (ushort)(pointWord >> 15 & 0x01FF);
                                }
                                else
                                {
                                    newPoint.intensity = (ushort)(pointWord >> 15 & 0x01FF);
                                }

                                newPoint.ts_us_start = curFrame.ts_us_start / 1000000 + ((double)timestamp / 100000);

                                newPoint.type = (byte)(pointWord >> 24 & 0x03);
                                newPoint.elongation = (byte)(pointWord >> 26 & 0x0F);
                                // Channel bits of 2 with is2ndBaseFlag 1 give channel 6.
                                newPoint.channel = (byte)((pointWord >> 30 & 0x03) + 4 * is2ndBaseFlag);

                                newPoint.ring_id = Utils.Instance.Beltarix_BitConvertToUint16(packet, binaryOffset + 24);
                                newPoint.frame_id = curFrame.frame_id;
                                pcd_cpoints[pointCount] = newPoint;
                                pointCount++;

                                binaryOffset += itemSize;
                            }
                            break;
                    }
                }

                // Runs even when the magic value didn't match, so the buffer goes back whichever
                // branch ran.
                byteArrayPool.Return(packet);
            }

        }
        return;
    }


    /// <summary>
    /// The WebSocket source (ws_script): one packet of LiDAR A's stream takes the way of the SDK's
    /// data callback (convert, parse task, draw coroutine); the task and coroutine start with the
    /// first packet and end with DisConnectLidarOpenLive.
    /// </summary>
    public unsafe void WebSocketPacket(byte[] packet)
    {
        // Drops packets shorter than the 70-byte header, or whose declared size at offset 10
        // exceeds the array.
        if (packet.Length < 70 || Draverix.Utils.Instance.Beltarix_BitConvertToUint32(packet, 10) > packet.Length)
        {
            return;
        }
        // The first packet that arrives while A isn't receiving starts A's parse task and draw
        // coroutine.
        if (!lidarAMsg.canRecvMsg)
        {
            lidarAMsg.canRecvMsg = true;
            lidarAMsg.ParseDataTask = Task.Factory.StartNew(() => ParseData(lidarAMsg), TaskCreationOptions.LongRunning);
            lidarAMsg.PlayCoroutine = StartCoroutine(PlayPointCloud(lidarAMsg));
        }
        // Pins the managed array so its address stays fixed while the callback copies from it.
        // Passing A's handle makes the callback resolve to LiDAR A.
        fixed (byte* p = packet)
        {
            In_BeltarixDataPacketCallback(lidarAMsg.Handel_id, IntPtr.Zero, (IntPtr)p);
        }
    }

    public void SwitchNetTypeUI(bool UseWS)
    {

    }
    public void CheckSDKEnv()
    {

    }

    /// <summary>
    /// Lists libinnolidarsdkclient.so.* files in the folder, ignoring Unity .meta files, and
    /// returns the file name with the longest path. A name carrying an extra suffix segment wins
    /// over a shorter one. Returns an empty string when nothing matches.
    /// </summary>
    private string CheckSDKNameEnv(string filePath)
    {
        string searchDirectory = filePath;
        string searchPattern = "libinnolidarsdkclient.so.*";

        // Get the list of files that match the search pattern and do not end with '.meta'
        string[] files = Directory.GetFiles(searchDirectory, searchPattern)
                                  .Where(file => !file.EndsWith(".meta"))
                                  .ToArray();

        if (files.Length > 0)
        {
            // Find the file with the longest name
            string longestFileName = Path.GetFileName(files.OrderByDescending(file => file.Length).First());
            UnityEngine.Debug.Log("Longest filename: " + longestFileName);
            return longestFileName;
        }
        else
        {
            UnityEngine.Debug.Log("No matching files found.");
            return "";
        }
    }





    /// <summary>
    /// Runs sudo -S, which reads the password from standard input, to echo Check. Disposing the
    /// writer closes the input. Finding Check in the output means sudo accepted the password.
    /// </summary>
    public bool CheckPasswordIsWright()
    {
        ProcessStartInfo processStartInfo = new ProcessStartInfo();
        processStartInfo.FileName = "sudo";
        processStartInfo.Arguments = "-S echo Check";
        processStartInfo.UseShellExecute = false;
        processStartInfo.RedirectStandardInput = true;
        processStartInfo.RedirectStandardOutput = true;

        Process process = new Process();
        process.StartInfo = processStartInfo;
        process.Start();

        using (StreamWriter writer = process.StandardInput)
        {
            if (writer.BaseStream.CanWrite)
            {
                writer.WriteLine(Global.Instance.UserPW);
            }
        }

        string result = "";
        using (StreamReader reader = process.StandardOutput)
        {
            if (reader.BaseStream.CanRead)
            {
                result = reader.ReadToEnd();
            }
        }

        return result.Contains("Check");
    }
    /// <summary>
    /// Closes the modal on success. Otherwise it notifies the user and clears the password field.
    /// </summary>
    public void ConfirmEnterPassword(ModalWindowManager modalWindowManager)
    {
        if (CheckPasswordIsWright())
        {
            Debug.Log("Right Password");
            modalWindowManager.ModalWindowOut();
        }
        else
        {
            Debug.Log("Wrong Password");
            Global.Instance.Notifications("注意", "密码不正确,请重新输入", "Attention", "Password Is Not Right, Please Try Again!", "주의", "비밀번호가 올바르지 않습니다. 다시 입력하세요.", "注意", "パスワードが正しくありません。再入力してください。");
            GlobalRef.Instance.PWInputField.text = null;
        }
    }
    IEnumerator QuitApplication()
    {
        // Quits after a 3-second wait.
        yield return new WaitForSeconds(3);
        Application.Quit();
    }
    /// <summary>
    /// Installs the .deb package shipped under StreamingAssets with sudo -S dpkg -i run through
    /// bash, feeding the user password on standard input. stderr is logged, and the notification
    /// asks for a restart.
    /// </summary>
    public void InstallTcpDump()
    {
        string arguments = "";
        string packagePath = Path.Combine(Application.streamingAssetsPath, "tcpdump/tcpdump_4.9.3-0ubuntu0.18.04.3_amd64.deb");


        arguments = "-c \"sudo -S dpkg -i '" + packagePath + "'\"";
        Debug.Log("-----------00000000000-----------------");
        Debug.Log(CreateProcess(arguments, Global.Instance.UserPW).Item2 + "-----------2222--------------");
        Global.Instance.Notifications("注意", "即将安装TcpDump,请重启MetaView", "Attention", "Please install TcpDump,and restart metaview to use", "주의", "TcpDump를 설치할 예정입니다. MetaView를 재시작하세요.", "注意", "TcpDumpをインストールします。MetaViewを再起動してください。");
    }

    /// <summary>
    /// Starts bash with the given arguments, writes input as one line and closes standard input. It
    /// then reads all of stdout, then all of stderr, and waits for exit; returns the pair (output,
    /// error).
    /// </summary>
    Tuple<string, string> CreateProcess(string args = null, string input = null)
    {
        // Create a new process to execute the command
        Process process = new Process();
        process.StartInfo.FileName = "/bin/bash"; //开个bash交互窗口 
        process.StartInfo.Arguments = args;
        process.StartInfo.UseShellExecute = false;
        process.StartInfo.RedirectStandardInput = true;
        process.StartInfo.RedirectStandardOutput = true;
        process.StartInfo.RedirectStandardError = true;
        process.StartInfo.CreateNoWindow = true;

        process.Start();

        process.StandardInput.WriteLine(input);
        process.StandardInput.Close();

        string output = process.StandardOutput.ReadToEnd();
        string error = process.StandardError.ReadToEnd();

        process.WaitForExit();

        return Tuple.Create(output, error);
    }

    /// <summary>
    /// Maps an SDK handle to its sensor. B to D use ?. so sensors not yet created never match, and
    /// an unknown handle returns null.
    /// </summary>
    private LidarMessage GetLidarMessageFromHandle(int lidar_handle)
    {
        if (lidar_handle == lidarAMsg.Handel_id)
        {
            return lidarAMsg;
        }
        else if (lidar_handle == lidarBMsg?.Handel_id)
        {
            return lidarBMsg;
        }
        else if (lidar_handle == lidarCMsg?.Handel_id)
        {
            return lidarCMsg;
        }
        else if (lidar_handle == lidarDMsg?.Handel_id)
        {
            return lidarDMsg;
        }
        Debug.Log("No match handle!");
        return null;
    }



    #region UI
    /// <summary>
    /// Dispatches on the input field's name. A valid entry updates that sensor and its saved
    /// "ip:port"; an invalid one only notifies. The config file is rewritten in every case.
    /// </summary>
    public void UI_UpdateLiDARMessage(TMP_InputField inputField)
    {

        switch (inputField.name)
        {
            case "IPInputFieldA":
                {
                    string lidarIP = UI_IsValidIP(inputField.text);
                    if (lidarIP != "invalid")
                    {
                        lidarAMsg.LidarIP = lidarIP;
                        SysConfig.Instance.LiDARAIP_Port = lidarIP + ":" + lidarAMsg.LidarPort;
                        break;

                    }
                    Global.Instance.Notifications("雷达信息更新", "雷达A IP无效", "Update LiDAR Message", "LiDAR A IP Invalid", "레이더 정보 업데이트", "레이더 A IP가 유효하지 않습니다.", "レーダー情報の更新", "レーダーAのIPが無効です。");
                    break;
                }
            case "PortInputFieldA":
                {
                    string lidarPort = UI_IsValidPort(inputField.text);
                    if (lidarPort != "invalid")
                    {
                        lidarAMsg.LidarPort = lidarPort;
                        SysConfig.Instance.LiDARAIP_Port = lidarAMsg.LidarIP + ":" + lidarPort;
                        break;
                    }
                    Global.Instance.Notifications("雷达信息更新", "雷达A Port无效", "Update LiDAR Message", "LiDAR A Port Invalid", "레이더 정보 업데이트", "레이더 A Port가 유효하지 않습니다.", "レーダー情報の更新", "レーダーAのPortが無効です。");
                    break;
                }
            case "IPInputFieldB":
                {
                    string lidarIP = UI_IsValidIP(inputField.text);
                    if (lidarIP != "invalid")
                    {
                        lidarBMsg.LidarIP = lidarIP;
                        SysConfig.Instance.LiDARBIP_Port = lidarIP + ":" + lidarBMsg.LidarPort;
                        break;
                    }
                    Global.Instance.Notifications("雷达信息更新", "雷达B IP无效", "Update LiDAR Message", "LiDAR B IP Invalid", "레이더 정보 업데이트", "레이더 B IP가 유효하지 않습니다.", "レーダー情報の更新", "レーダーBのIPが無効です。");
                    break;
                }
            case "PortInputFieldB":
                {
                    string lidarPort = UI_IsValidPort(inputField.text);
                    if (lidarPort != "invalid")
                    {
                        lidarBMsg.LidarPort = lidarPort;
                        SysConfig.Instance.LiDARBIP_Port = lidarBMsg.LidarIP + ":" + lidarPort;
                        break;
                    }
                    Global.Instance.Notifications("雷达信息更新", "雷达B Port无效", "Update LiDAR Message", "LiDAR B Port Invalid", "레이더 정보 업데이트", "레이더 B Port가 유효하지 않습니다.", "レーダー情報の更新", "レーダーBのPortが無効です。");
                    break;
                }
            case "IPInputFieldC":
                {
                    string lidarIP = UI_IsValidIP(inputField.text);
                    if (lidarIP != "invalid")
                    {
                        lidarCMsg.LidarIP = lidarIP;
                        SysConfig.Instance.LiDARCIP_Port = lidarIP + ":" + lidarCMsg.LidarPort;
                        break;
                    }
                    Global.Instance.Notifications("雷达信息更新", "雷达C IP无效", "Update LiDAR Message", "LiDAR C IP Invalid", "레이더 정보 업데이트", "레이더 C IP가 유효하지 않습니다.", "レーダー情報の更新", "レーダーCのIPが無効です。");
                    break;
                }
            case "PortInputFieldC":
                {
                    string lidarPort = UI_IsValidPort(inputField.text);
                    if (lidarPort != "invalid")
                    {
                        lidarCMsg.LidarPort = lidarPort;
                        SysConfig.Instance.LiDARCIP_Port = lidarCMsg.LidarIP + ":" + lidarPort;
                        break;
                    }
                    Global.Instance.Notifications("雷达信息更新", "雷达C Port无效", "Update LiDAR Message", "LiDAR C Port Invalid", "레이더 정보 업데이트", "레이더 C Port가 유효하지 않습니다.", "レーダー情報の更新", "レーダーCのPortが無効です。");
                    break;
                }
            case "IPInputFieldD":
                {
                    string lidarIP = UI_IsValidIP(inputField.text);
                    if (lidarIP != "invalid")
                    {
                        lidarDMsg.LidarIP = lidarIP;
                        SysConfig.Instance.LiDARDIP_Port = lidarIP + ":" + lidarDMsg.LidarPort;
                        break;
                    }
                    Global.Instance.Notifications("雷达信息更新", "雷达D IP无效", "Update LiDAR Message", "LiDAR D IP Invalid", "레이더 정보 업데이트", "레이더 D IP가 유효하지 않습니다.", "レーダー情報の更新", "レーダーDのIPが無効です。");
                    break;
                }
            case "PortInputFieldD":
                {
                    string lidarPort = UI_IsValidPort(inputField.text);
                    if (lidarPort != "invalid")
                    {
                        lidarDMsg.LidarPort = lidarPort;
                        SysConfig.Instance.LiDARDIP_Port = lidarDMsg.LidarIP + ":" + lidarPort;
                    }
                    else
                    {
                        Global.Instance.Notifications("雷达信息更新", "雷达D Port无效", "Update LiDAR Message", "LiDAR D Port Invalid", "레이더 정보 업데이트", "레이더 D Port가 유효하지 않습니다.", "レーダー情報の更新", "レーダーDのPortが無効です。");
                    }
                    break;
                }
        }
        SysConfig.Instance.RewriteConfig();


    }
    /// <summary>
    /// Creates the message for B, C or D once, chosen by the block button's name, and loads any
    /// saved "ip:port". The blocker is hidden even when the message already exists.
    /// </summary>
    public void UI_InitializeLiDARMessage(GameObject blocker)
    {

        switch (blocker.name)
        {
            case "LiDARBBlockButton":
                if (lidarBMsg == null)
                {
                    lidarBMsg = new LidarMessage("203.0.113.11", "8010", 102, "lidar2");

                    if (!string.IsNullOrWhiteSpace(SysConfig.Instance.LiDARBIP_Port))
                    {
                        var config = SysConfig.Instance.LiDARBIP_Port.Split(":");
                        lidarBMsg.LidarIP = GlobalRef.Instance.LiDARIP_B.text = config[0];
                        lidarBMsg.LidarPort = GlobalRef.Instance.LiDARPort_B.text = config[1];
                    }

                    Global.Instance.Notifications("雷达融合", "雷达B已完成初始化", "LiDAR Fusion", "LiDAR B Initialized", "레이더 융합", "레이더 B가 초기화를 완료했습니다.", "レーダー融合", "レーダーBが初期化を完了しました。");
                    Debug.Log("Initialize LiDAR B done");
                }
                break;
            case "LiDARCBlockButton":
                if (lidarCMsg == null)
                {
                    lidarCMsg = new LidarMessage("203.0.113.12", "8010", 103, "lidar3");
                    if (!string.IsNullOrWhiteSpace(SysConfig.Instance.LiDARCIP_Port))
                    {
                        var config = SysConfig.Instance.LiDARCIP_Port.Split(":");
                        lidarCMsg.LidarIP = GlobalRef.Instance.LiDARIP_C.text = config[0];
                        lidarCMsg.LidarPort = GlobalRef.Instance.LiDARPort_C.text = config[1];
                    }
                    Global.Instance.Notifications("雷达融合", "雷达C已完成初始化", "LiDAR Fusion", "LiDAR C Initialized", "레이더 융합", "레이더 C가 초기화를 완료했습니다.", "レーダー融合", "レーダーCが初期化を完了しました。");
                    Debug.Log("Initialize LiDAR C done");
                }

                break;
            case "LiDARDBlockButton":
                if (lidarDMsg == null)
                {
                    lidarDMsg = new LidarMessage("203.0.113.13", "8010", 104, "lidar4");
                    if (!string.IsNullOrWhiteSpace(SysConfig.Instance.LiDARDIP_Port))
                    {
                        var config = SysConfig.Instance.LiDARDIP_Port.Split(":");
                        lidarDMsg.LidarIP = GlobalRef.Instance.LiDARIP_D.text = config[0];
                        lidarDMsg.LidarPort = GlobalRef.Instance.LiDARPort_D.text = config[1];
                    }
                    Global.Instance.Notifications("雷达融合", "雷达D已完成初始化", "LiDAR Fusion", "LiDAR D Initialized", "레이더 융합", "레이더 D가 초기화를 완료했습니다.", "レーダー融合", "レーダーDが初期化を完了しました。");
                    Debug.Log("Initialize LiDAR D done");
                }

                break;

        }
        blocker.SetActive(false);
    }
    /// <summary>
    /// LiDAR A reads its IP and port from the input fields before connecting; B to D use the values
    /// that UI_UpdateLiDARMessage stored. The fields are then locked, the count raised, the
    /// single-net blockers shown, and the panel three levels up faded to full opacity in 0.3 s.
    /// </summary>
    public void UI_ConnectExtraLiDAR(SwitchManager switchManager)
    {
        switch (switchManager.gameObject.name)
        {
            case "NetSwitchA":
                lidarAMsg.LidarIP = GlobalRef.Instance.LiDARIP_A.text;
                lidarAMsg.LidarPort = GlobalRef.Instance.LiDARPort_A.text;
                EnConnectBeltarixLidarOpenLive(lidarAMsg);
                GlobalRef.Instance.LiDARIP_A.readOnly = true;
                GlobalRef.Instance.LiDARPort_A.readOnly = true;
                break;
            case "NetSwitchB":
                EnConnectBeltarixLidarOpenLive(lidarBMsg);
                GlobalRef.Instance.LiDARIP_B.readOnly = true;
                GlobalRef.Instance.LiDARPort_B.readOnly = true;
                break;
            case "NetSwitchC":
                EnConnectBeltarixLidarOpenLive(lidarCMsg);
                GlobalRef.Instance.LiDARIP_C.readOnly = true;
                GlobalRef.Instance.LiDARPort_C.readOnly = true;
                break;
            case "NetSwitchD":
                EnConnectBeltarixLidarOpenLive(lidarDMsg);
                GlobalRef.Instance.LiDARIP_D.readOnly = true;
                GlobalRef.Instance.LiDARPort_D.readOnly = true;
                break;
        }
        MultiLiDARCount++;
        GlobalRef.Instance.SingleNetBlock1.SetActive(true);
        GlobalRef.Instance.SingleNetBlock2.SetActive(true);
        switchManager.transform.parent.parent.parent.GetComponent<CanvasGroup>().DOFade(1, 0.3f);
    }
    /// <summary>
    /// Disconnects, unlocks the fields and lowers the count. The blockers are hidden when the count
    /// reaches 0, and the panel fades to half opacity.
    /// </summary>
    public void UI_DisconnectExtraLiDAR(SwitchManager switchManager)
    {
        switch (switchManager.gameObject.name)
        {
            case "NetSwitchA":
                DisConnectLidarOpenLive(lidarAMsg);
                GlobalRef.Instance.LiDARIP_A.readOnly = false;
                GlobalRef.Instance.LiDARPort_A.readOnly = false;
                break;
            case "NetSwitchB":
                DisConnectLidarOpenLive(lidarBMsg);
                GlobalRef.Instance.LiDARIP_B.readOnly = false;
                GlobalRef.Instance.LiDARPort_B.readOnly = false;
                break;
            case "NetSwitchC":
                DisConnectLidarOpenLive(lidarCMsg);
                GlobalRef.Instance.LiDARIP_C.readOnly = false;
                GlobalRef.Instance.LiDARPort_C.readOnly = false;
                break;
            case "NetSwitchD":
                DisConnectLidarOpenLive(lidarDMsg);
                GlobalRef.Instance.LiDARIP_D.readOnly = false;
                GlobalRef.Instance.LiDARPort_D.readOnly = false;
                break;
        }
        MultiLiDARCount--;
        if (MultiLiDARCount == 0)
        {
            GlobalRef.Instance.SingleNetBlock1.SetActive(false);
            GlobalRef.Instance.SingleNetBlock2.SetActive(false);
        }
        switchManager.transform.parent.parent.parent.GetComponent<CanvasGroup>().DOFade(0.5f, 0.3f);

    }
    /// <summary>
    /// Returns the input text unchanged when IPAddress.TryParse accepts it; otherwise returns the
    /// sentinel "invalid" that callers compare against.
    /// </summary>
    private string UI_IsValidIP(string ip)
    {
        IPAddress address;
        if (IPAddress.TryParse(ip, out address))
        {
            return ip;
        }
        else
        {
            return "invalid";
        }
    }
    /// <summary>
    /// Accepts integers from 0 to 65535 inclusive: "8010" passes, while "70000" or "abc" return
    /// "invalid".
    /// </summary>
    private string UI_IsValidPort(string portText)
    {
        int port;
        if (int.TryParse(portText, out port) && port >= 0 && port <= 65535)
        {
            return portText;
        }
        else
        {
            return "invalid";
        }
    }

    /// <summary>
    /// Flips the sensor's flag and plays Forword or Backword from the start of the clip. Indexes
    /// outside 0 to 3 do nothing.
    /// </summary>
    public void UI_MoreConfig(int index)
    {
        switch (index)
        {
            default:
                break;
            case 0:
                LiDARAAnimeState = !LiDARAAnimeState;
                LiDARAAnime.Play(LiDARAAnimeState ? "Forword" : "Backword", 0, 0);
                break;
            case 1:
                LiDARBAnimeState = !LiDARBAnimeState;
                LiDARBAnime.Play(LiDARBAnimeState ? "Forword" : "Backword", 0, 0);
                break;
            case 2:
                LiDARCAnimeState = !LiDARCAnimeState;
                LiDARCAnime.Play(LiDARCAnimeState ? "Forword" : "Backword", 0, 0);
                break;
            case 3:
                LiDARDAnimeState = !LiDARDAnimeState;
                LiDARDAnime.Play(LiDARDAnimeState ? "Forword" : "Backword", 0, 0);
                break;
        }
    }
    /// <summary>
    /// Sets the topic that PlayPointCloud passes with each frame. int.Parse throws FormatException
    /// on non-numeric text.
    /// </summary>
    public void UI_SetLiDARID(TMP_InputField inputField)
    {
        switch (inputField.name)
        {
            case "LiDARATopic":
                lidarAMsg.LidarTopic = int.Parse(inputField.text);
                break;
            case "LiDARBTopic":
                lidarBMsg.LidarTopic = int.Parse(inputField.text);
                break;
            case "LiDARCTopic":
                lidarCMsg.LidarTopic = int.Parse(inputField.text);
                break;
            case "LiDARDTopic":
                lidarDMsg.LidarTopic = int.Parse(inputField.text);
                break;
        }
    }
    /// <summary>
    /// Sets the sensor's upperLimit in the point attributes that are passed with each frame;
    /// parsing works as in UI_SetLiDARID.
    /// </summary>
    public void UI_SetLiDARLimit(TMP_InputField inputField)
    {
        switch (inputField.name)
        {
            case "LiDARALimit":
                lidarAMsg.pa.upperLimit = int.Parse(inputField.text);
                break;
            case "LiDARBLimit":
                lidarBMsg.pa.upperLimit = int.Parse(inputField.text);
                break;
            case "LiDARCLimit":
                lidarCMsg.pa.upperLimit = int.Parse(inputField.text);
                break;
            case "LiDARDLimit":
                lidarDMsg.pa.upperLimit = int.Parse(inputField.text);
                break;
        }
    }
    public void Tip_BlockConnect(bool IsFusion)
    {
        if (IsFusion)
        {
            Global.Instance.Notifications("雷达融合", "关闭网络连接前无法进入雷达融合界面", "LiDAR Fusion", "Cannot access the LiDAR fusion interface until the network connection is closed", "레이더 융합", "네트워크 연결을 끊기 전에는 레이더 융합 화면에 들어갈 수 없습니다.", "レーダー融合", "ネットワーク接続を切断する前にレーダー融合画面に入ることはできません。");
        }
        else
        {
            Global.Instance.Notifications("网络设置", "关闭雷达融合前无法进入网络连接界面", "Net Config", "Cannot access the network connection interface until the LiDAR fusion is closed", "네트워크 설정", "레이더 융합을 종료하기 전에는 네트워크 연결 화면에 들어갈 수 없습니다.", "ネットワーク設定", "レーダー融合を終了する前にネットワーク接続画面に入ることはできません。");
        }
    }
    #endregion


    #region ByteArrayPool
    /// <summary>
    /// Pool of equal-size byte arrays backed by a ConcurrentQueue. The SDK callback thread rents
    /// arrays and the ParseData threads return them.
    /// </summary>
    public class ByteArrayPool
    {
        private readonly int arraySize;
        /// <summary>
        /// Counts every array created: the initial ones plus each allocation made in Rent.
        /// </summary>
        private int totalCreated;
        private readonly ConcurrentQueue<byte[]> pool = new ConcurrentQueue<byte[]>();

        public ByteArrayPool(int arraySize, int initialCapacity)
        {
            this.arraySize = arraySize;
            this.totalCreated = initialCapacity;
            for (int i = 0; i < initialCapacity; i++)
            {
                pool.Enqueue(new byte[arraySize]);
            }
        }

        /// <summary>
        /// Hands out a pooled array when one is free and otherwise allocates a new one, so the pool
        /// can grow under load but never shrinks.
        /// </summary>
        public byte[] Rent()
        {
            if (pool.TryDequeue(out var array))
            {
                return array;
            }

            totalCreated++;
            return new byte[arraySize];
        }

        public void Return(byte[] array)
        {
            pool.Enqueue(array);
        }

        public int GetAvailableCount()
        {
            return pool.Count;
        }

        /// <summary>
        /// Arrays currently out of the pool. With 500 created, 3 more allocated and 480 free, the
        /// count is 23.
        /// </summary>
        public int GetRentedCount()
        {
            return totalCreated - pool.Count;
        }

        public int GetCurrentCapacity()
        {
            return totalCreated;
        }
    }
    #endregion
}
