using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Draverix;
using UnityEngine;

/// <summary>
/// Everything UDPClient keeps for one connected LiDAR (A-D): its address, SDK handle, the
/// packet and frame queues between the SDK callback, the parse task and the draw coroutine, and
/// the per-frame buffers handed to PointCloud.
/// </summary>
public class LidarMessage
{
    public string LidarIP;
    public string LidarPort;
    public string LidarName;
    /// <summary>Topic (layer) the LiDAR's points are drawn in.</summary>
    public int LidarTopic;

    /// <summary>Handle from beltarix_lidar_open_live; 0 = not open.</summary>
    public int Handel_id;
    /// <summary>True while the connection delivers packets.</summary>
    public bool canRecvMsg;
    /// <summary>Item type of the last packet (header byte 38); -1 = none yet.</summary>
    public int BeltarixItemType = -1;
    /// <summary>Item type latched by the recording; -1 = not latched.</summary>
    public int BeltarixItemType_Record = -1;
    /// <summary>Header byte 2 of the last packet.</summary>
    public byte major_version;
    /// <summary>Header byte 15 of the last packet (0 EMX, 1 W1, 2 W1C, 3 EMX2, 4 EMX2V).</summary>
    public byte LidarType;

    /// <summary>Angle table from beltarix_lidar_get_anglehv_table (the SDK writes into it, no size is passed).</summary>
    public byte[] AngleHV_Table = new byte[300000];
    public bool HaveTable;

    public CancellationTokenSource tokenSource = new CancellationTokenSource();
    public CancellationToken cancellationToken;
    public Task ParseDataTask;
    public Coroutine PlayCoroutine;

    /// <summary>Converted packets from the SDK callback, parsed by the parse task.</summary>
    public ConcurrentQueue<byte[]> PointBytesArrayQueue = new ConcurrentQueue<byte[]>();
    /// <summary>16 bytes (x, y, z, radius) per point of each finished frame.</summary>
    public Queue<byte[]> XyzrQueue = new Queue<byte[]>();
    /// <summary>Finished frames, in step with XyzrQueue.</summary>
    public Queue<beltarix_cframe_pcd> CframeQueue = new Queue<beltarix_cframe_pcd>();
    /// <summary>Times (Time.time) before which the matching frame is held back.</summary>
    public Queue<float> delayedDataQueue = new Queue<float>();

    /// <summary>The frame being drawn and its xyzr bytes.</summary>
    public beltarix_cframe_pcd item;
    public byte[] message0;

    private PointAttributes _pa;
    private int[] _reflectance_POINTs;
    private int[] _extra;

    public LidarMessage(string ip, string port, int topic, string name)
    {
        LidarIP = ip;
        LidarPort = port;
        LidarTopic = topic;
        LidarName = name;
    }

    /// <summary>
    /// The point buffers are sized from SysConfig.MAXPOINTS when first used, because a
    /// LidarMessage is created in UDPClient.Awake, possibly before the settings are loaded.
    /// </summary>
    private static int MaxPoints
    {
        get { return SysConfig.Instance.MAXPOINTS; }
    }

    /// <summary>Per-point attributes of the frame being drawn.</summary>
    public PointAttributes pa
    {
        get { return _pa ?? (_pa = new PointAttributes(MaxPoints)); }
        set { _pa = value; }
    }

    /// <summary>Reflectance per point of the frame being drawn.</summary>
    public int[] reflectance_POINTs
    {
        get { return _reflectance_POINTs ?? (_reflectance_POINTs = new int[MaxPoints]); }
        set { _reflectance_POINTs = value; }
    }

    /// <summary>Four ints per point (channel, scan_id, scan_idx, roi) of the frame being drawn.</summary>
    public int[] extra
    {
        get { return _extra ?? (_extra = new int[MaxPoints * 4]); }
        set { _extra = value; }
    }
}
