/*
 * Plays back recorded point-cloud files. UI handlers for play/pause, stop, stepping, slider drag
 * and click, and single-frame export set realFrameid, Pause and continued, then call Player_Play.
 * Player_Play stops every coroutine on this component and starts one reader coroutine, chosen by
 * the playing-files type, and keeps its handle in ReadFile. File inspectors read headers only, to
 * fill a LocalFileMsg with size, start time and frame count, and GetLocalFileMsg picks one by
 * format. The pcap inspector takes the first frame id from a forward scan and the last from a
 * backward scan in 20000-byte windows.
 */
using DG.Tweening;
using Draverix;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using UnityEngine.UI;
namespace lordalio
{
    public partial class LocalDataPlayer : MonoBehaviour
    {
        /// <summary>
        /// Path of the file being played. Player_PlayPause sets it from the selected file, except
        /// for several PCD files, and the multi-record branch of Player_Play sets it from
        /// mutipleFiles. GetMaxFrameCount reads its extension, and Player_OutputSinglePCD exports
        /// from it.
        /// </summary>
        public string FilePath;
        public double cpoint_angel_unit_c_32;
        public bool falcon_roi_mode;//当前是否falcon模式采集
        /// <summary>
        /// 回放循环次数
        /// </summary>
        public int filecyclecount;
        //文件像的第几帧开始回放
        public int cframindex;
        /// <summary>
        /// 回放帧间隔时间
        /// </summary>
        public int cframdelay;
        /// <summary>
        /// Set to true by Player_Play and again by the stepping and slider handlers after they
        /// start playback.
        /// </summary>
        [HideInInspector]
        public bool continued;
        /// <summary>
        /// Set in Awake to the first LocalDataPlayer that wakes. Later instances leave it
        /// unchanged.
        /// </summary>
        public static LocalDataPlayer Instance;
        public Michsky.UI.Shift.SliderManager Slider_DataPlayer;
        /// <summary>
        /// True between Function_StartDragSlider and Function_EndDragSlider. The click handlers do
        /// nothing while it is set.
        /// </summary>
        private bool IsDraging;
        /// <summary>
        /// Set by Player_PreviousFrame and Player_NextFrame before they call Player_Play.
        /// </summary>
        private bool StepByStepFrame;
        /// <summary>
        /// Player_Play clears this in every branch, so Player_PreviousFrame sets it only after that
        /// call returns.
        /// </summary>
        private bool IsPrevious;
        [HideInInspector]
        public bool Pause = false;
        /// <summary>
        /// Reset to 0 by the multi-record branch of Player_Play before its reader starts, so
        /// reading begins at the start of the file.
        /// </summary>
        public long ReadFileOffset = 0;
        [HideInInspector]
        public int realFrameid;
        [HideInInspector]
        public int firstFrameid;//统一记录成从0开始回放
        /// <summary>
        /// Player_PreviousFrame and Player_NextFrame step from this value, not from realFrameid.
        /// </summary>
        [HideInInspector]
        public int FrameIndex_ForRecord;//专门记录进度条上的帧数
        /// <summary>
        /// Slider range and stepping clamp use this. Most handlers do nothing while it is 0.
        /// </summary>
        [HideInInspector]
        public int MaxFrameCount;
        [HideInInspector]
        public int MaxFrameCount_bagtopic;
        [HideInInspector]
        public float SkipFrameTimer;
        /// <summary>
        /// Handle of the last reader coroutine started by Player_Play. Player_Pause checks it only
        /// for null before stopping coroutines.
        /// </summary>
        public Coroutine ReadFile;
        public bool replayMutiplePcdFiles;//当前是否回放多个pcd版
        int testCount;
        public float pcapReadPercent;
        public ulong firstFrameID_Pcap;
        public float bagReadPercent;

        /// <summary>
        /// Keeps only the first instance as Instance. A second component does not replace it.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        //离线播放图片队列
        public Queue<byte[]> picByteArrQueue = new Queue<byte[]>();
        bool shouldRemovePic = false;

        /// <summary>
        /// The point buffers are allocated before DoByCommandLine runs, and the HV table paths are
        /// built before the coroutine that loads them starts.
        /// </summary>
        private void Start()
        {
            // Both buffers hold SysConfig.Instance.MAXPOINTS entries, allocated once for the life
            // of the component.
            beltarix_cpoints = new beltarix_cpoint[SysConfig.Instance.MAXPOINTS];
            pcd_cpoints_pcap_innopc_bag = new beltarix_point_pcd[SysConfig.Instance.MAXPOINTS];

            DoByCommandLine();

            GenericHVTablesPath_RW = System.IO.Path.Combine(Application.streamingAssetsPath, "GenericHVTable_RW.txt");
            GenericHVTablesPath_REL = System.IO.Path.Combine(Application.streamingAssetsPath, "GenericHVTable_REL.txt");

            // The tables load asynchronously, so they are not yet available when Start returns.
            StartCoroutine(LoadGenericHVTables());
        }

        #region 点云预览读点云

        private object currentLocalFilesFrame;

        /// <summary>
        /// Accumulates Time.deltaTime in Update. It is reset to 0 together with Frame.
        /// </summary>
        private float frameTimer = 0;
        private bool IsPCDorCSV;// true读帧 后面回滚回来 会保留这次读的帧框
        private int Frame;
        /// <summary>
        /// Allocated in Start with MAXPOINTS entries.
        /// </summary>
        private beltarix_cpoint[] beltarix_cpoints;
        private beltarix_point_pcd[] pcd_cpoints_pcap_innopc_bag;

        /// <summary>
        /// 测试 获取点云时间戳
        /// </summary>
        private double Unity_ts_Old;
        private double Unity_ts_Now;
        private double Unity_ts_Delta;
        private double Beltarix_ts_Old;
        private double Beltarix_ts_Now;
        private double Beltarix_ts_Delta;
        private double Beltarix_Unity_Delta;
        private WaitForSeconds WFS;

        /// <summary>
        /// Also stored in ReadFile, so Player_Pause treats it like any other reader.
        /// </summary>
        private Coroutine multiPcdReader;
        /// <summary>
        /// Filled by Player_Play by splitting the selected path string on ';'.
        /// </summary>
        private string[] mutipleFiles;
        private int[] reflectance_POINTs;

        /// <summary>
        /// Resets Frame once at least one second has built up. Any excess is dropped, so 1.02 s of
        /// time goes back to 0, not 0.02.
        /// </summary>
        private void Update()
        {
            frameTimer += Time.deltaTime;
            if (frameTimer >= 1)
            {
                frameTimer = 0;
                Frame = 0;
            }
        }

        private void OnApplicationQuit()
        {
        }

        /// <summary>
        /// The play/pause toggle. Multi-record playback may toggle even with MaxFrameCount at 0,
        /// because its frame count is not refreshed here.
        /// </summary>
        public void Player_PlayPause()
        {
            if (LocalDataController.Instance.currentPlayingFilesType != PlayingFilesType.multiRecord)
            {
                // MaxFrameCount and the slider maximum both come from the selected file's details
                // on each toggle.
                Slider_DataPlayer.mainSlider.maxValue = MaxFrameCount = LocalDataController.Instance.selectedPointCloudFileDetails.PointCloudFrameCount;
                // Several PCD files keep the file shown (set by their reader), beside which the
                // single-frame export is written.
                if (LocalDataController.Instance.currentPlayingFilesType != PlayingFilesType.multiPcd)
                {
                    FilePath = LocalDataController.Instance.selectedPointCloudFileDetails.PointCloudFileFullPath;
                }
                Slider_DataPlayer.mainSlider.minValue = 1;
            }
            // With no frames and no multi-record selection, only a notice is shown and Pause is
            // left as it was.
            if (MaxFrameCount > 0 || LocalDataController.Instance.currentPlayingFilesType == PlayingFilesType.multiRecord)
            {
                Pause = !Pause;
                if (Pause)
                {
                    Player_Pause();
                }
                else
                {
                    Player_Play();
                }
            }
            else
            {
                Global.Instance.Notifications("本地数据播放器", "请选择一个本地点云数据文件", "Local data player", "Please select a local point cloud data file", "로컬 데이터 플레이어", "로컬 포인트 클라우드 데이터 파일을 선택하세요", "ローカルデータプレーヤー", "ローカル点群データファイルを選択してください", true);
            }
        }

        /// <summary>
        /// Every branch ends with a single reader coroutine running. StopAllCoroutines also ends
        /// any other coroutine on this component, including the slider release coroutine.
        /// </summary>
        public void Player_Play()
        {
            //关闭在线数据的更新
            Global.Instance.LocalData_CloseOnlineBeforeLocalPlay();

            //更改所有圆柱面的材料
            PointCloud.Instance.dataFromLocalFile = true;
            // Marks the data as local after the online update is closed, so online data is not
            // treated as current during local playback.
            Global.Instance.IsOnlineData = false;

            LocalDataController.Instance.PlayPause.sprite = LocalDataController.Instance.Pause;
            Pause = false;
            continued = true;

            // Several PCD files are played by one coroutine over the whole list of paths.
            if (LocalDataController.Instance.currentPlayingFilesType == PlayingFilesType.multiPcd)
            {
                RePlay();
                IsPrevious = false;//新增标记 多个点云回放

                StopAllCoroutines();
                // The selected value is a ';'-joined list. Each element except the last is joined
                // with the directory text in the loop below.
                mutipleFiles = LocalDataController.Instance.selectedPointCloudFileDetails.PointCloudFileFullPath.Split(';', StringSplitOptions.None);
                for (int i = 0; i < mutipleFiles.Length - 1; i++)
                {
                    mutipleFiles[i] = Path.Combine(LocalDataController.Instance.selectedPointCloudFileDetails.PointCloudFilePath.text, mutipleFiles[i]);
                }
                // Kept in ReadFile too, so Player_Pause and Stop end this reader as well.
                ReadFile = multiPcdReader = StartCoroutine(Readfile_MultiPcd_(mutipleFiles));
                Debug.Log($"+++++++++++++++++++++++");
            }
            else if (LocalDataController.Instance.currentPlayingFilesType == PlayingFilesType.multiRecord)
            {
                // Stops any earlier reader before the frame id and file offset are reset, so no
                // reader keeps advancing them.
                StopAllCoroutines();
                mutipleFiles = LocalDataController.Instance.selectedPointCloudFileDetails.PointCloudFileFullPath.Split(';', StringSplitOptions.None);
                for (int i = 0; i < mutipleFiles.Length - 1; i++)
                {
                    mutipleFiles[i] = Path.Combine(LocalDataController.Instance.selectedPointCloudFileDetails.PointCloudFilePath.text, mutipleFiles[i]);

                    // FilePath is set to the entry at currentApolloFileIndex on each pass through
                    // the loop.
                    FilePath = mutipleFiles[currentApolloFileIndex];
                }

                //从头开始帧ID为0
                frame_id = 0;
                //从头开始文件读取的位置也为0
                ReadFileOffset = 0;

                // Runs after frame_id and ReadFileOffset are zeroed, so the start frame is chosen
                // from a clean position.
                ChioseStartFrameByType();

                ReadFile = StartCoroutine(Readfiles_MultiRecord());

                IsPrevious = false;
            }
            else
            {
                // Here the start frame is chosen before the older coroutines are stopped and
                // before RePlay runs.
                ChioseStartFrameByType();

                StopAllCoroutines();
                RePlay();

                ReadFile = StartCoroutine(Readfiles());

                IsPrevious = false;
            }

            // Mirrors the Pause flag onto DilateQuantification. Player_Pause sets it back to true.
            DilateQuantification.Instance.PauseStore = false;
        }

        /// <summary>
        /// Stops every coroutine on this component, not only ReadFile, so slider and stepping
        /// coroutines end too.
        /// </summary>
        public void Player_Pause()
        {
            LocalDataController.Instance.PlayPause.sprite = LocalDataController.Instance.Play;
            Pause = true;
            // ReadFile is null only if no reader was ever started.
            if (ReadFile != null)
            {
                StopAllCoroutines();
            }
            else
            {
                Debug.Log("There is no ReadFile or ReadFile coroutine finished");
            }

            DilateQuantification.Instance.PauseStore = true;
        }

        /// <summary>
        /// 停止播放 点击重置按钮
        /// </summary>
        public void Player_StopPlay()
        {
            // Resets the slider, realFrameid and FrameIndex_ForRecord to frame 1 before pausing,
            // so the next play starts at the first frame.
            if (MaxFrameCount > 0)
            {
                Slider_DataPlayer.mainSlider.value = realFrameid = FrameIndex_ForRecord = 1;
                Player_Pause();
                LocalDataController.Instance.Tip_PlayProgress.text = $"[ 1 / {MaxFrameCount} ]";

                // Mesh data is cleared after the pause, so no reader can add meshes after the
                // clear.
                MeshesManager.Instance.ClearAllMeshData();
            }
        }

        /// <summary>
        /// 上一帧
        /// </summary>
        public void Player_PreviousFrame()
        {
            if (MaxFrameCount > 0)
            {
                // Stepping is clamped to 1 to MaxFrameCount, so stepping back at frame 1 replays
                // frame 1. Steps count from the frame shown: after playing, realFrameid is already
                // the next frame to read.
                realFrameid = FrameIndex_ForRecord - 1;
                realFrameid = Mathf.Clamp(realFrameid, 1, MaxFrameCount);
                // Pause is cleared directly because Player_Play is called without going through
                // the toggle.
                Pause = false;//为了离线播放/xyz第一帧
                StepByStepFrame = true;//逐帧
                Player_Play();
                // Must follow Player_Play, which clears IsPrevious in every branch.
                IsPrevious = true;//新增标记  是否点击上一帧
                LocalDataController.Instance.Player_ResetPlaySpeed();
                continued = true;//为了离线播放/xyz第一帧
            }
        }

        /// <summary>
        /// 下一帧
        /// </summary>
        public void Player_NextFrame()
        {
            if (MaxFrameCount > 0)
            {
                // For example, FrameIndex_ForRecord 5 with MaxFrameCount 5 gives 6, which is
                // clamped back to 5, so the last frame is replayed.
                realFrameid = FrameIndex_ForRecord + 1;
                realFrameid = Mathf.Clamp(realFrameid, 1, MaxFrameCount);
                Pause = false;
                StepByStepFrame = true;
                // Set before Player_Play here, since Player_Play clears it anyway.
                IsPrevious = false;//新增标记 不点击上一帧
                Player_Play();
                LocalDataController.Instance.Player_ResetPlaySpeed();
                continued = true;//为了离线播放/xyz第一帧
            }
        }

        /// <summary>
        /// 拖动滑块 开始拖动
        /// </summary>
        public void Function_StartDragSlider()
        {
            Debug.Log($"StartDragSlider {realFrameid}");
            if (MaxFrameCount > 0)
            {
                // Pause is set before Player_Pause, which sets it again and stops the reader so
                // frames stop advancing during the drag.
                Pause = true;
                IsDraging = true;
                Player_Pause();
            }
            else
            {
                Global.Instance.Notifications("本地数据播放器", "请选择一个本地点云数据文件", "Local data player", "Please select a local point cloud data file", "로컬 데이터 플레이어", "로컬 포인트 클라우드 데이터 파일을 선택하세요", "ローカルデータプレーヤー", "ローカル点群データファイルを選択してください", true);
            }
        }

        /// <summary>
        /// 拖动滑块 正在拖动
        /// </summary>
        public void Function_InDragSlider()
        {
            // Only the frame number and label follow the drag. Nothing is read until the drag
            // ends.
            if (MaxFrameCount > 0)
            {
                realFrameid = (int)Slider_DataPlayer.mainSlider.value;
                LocalDataController.Instance.Tip_PlayProgress.text = $"[ {realFrameid} / {MaxFrameCount} ]";
            }
            else
            {
                // With no file loaded, the slider is held at 1.
                Slider_DataPlayer.mainSlider.value = 1;
            }
        }

        /// <summary>
        /// 拖动滑块 停止拖动
        /// </summary>
        public void Function_EndDragSlider()
        {
            if (MaxFrameCount > 0)
            {
                continued = true;//为了离线播放/xyz第一帧
                // Clears the flag without moving the slider, unlike the click handlers, which also
                // reset the slider to 1.
                if (Instance.IsPCDorCSV)
                {
                    Instance.IsPCDorCSV = false;
                }
                // The frame is taken from the slider's final value, then playback restarts there.
                realFrameid = (int)Slider_DataPlayer.mainSlider.value;
                Player_Play();
                // Cleared after Player_Play, so the click handlers stay blocked until the restart
                // has been issued.
                IsDraging = false;
                Debug.Log($"EndDragSlider {realFrameid}");
            }
        }

        /// <summary>
        /// 点击滑块某个位置
        /// </summary>
        public void Function_ClickSlider()
        {
            // Runs only for a click, not a drag, and only with a file that has frames.
            if (MaxFrameCount > 0 && IsDraging == false)
            {
                Player_Pause();//必须暂停 不然帧数会自增
                IsDraging = false;
                continued = true;//为了离线播放/xyz第一帧
                if (Instance.IsPCDorCSV)
                {
                    // When IsPCDorCSV is set, the click always jumps to frame 1, whatever position
                    // was clicked.
                    Slider_DataPlayer.mainSlider.value = 1;//必须用mainSlider.value才去改变
                    Instance.IsPCDorCSV = false;
                }
                realFrameid = (int)Slider_DataPlayer.mainSlider.value;
                Player_Play();
                Debug.Log($"ClickSlider {realFrameid}");
            }
        }

        /// <summary>
        /// Runs from Function_ClickSliderButtonUp. It waits 0.1 s before reading the slider value
        /// and restarting playback.
        /// </summary>
        IEnumerator ClickSliderButtonUp()
        {
            if (MaxFrameCount > 0 && IsDraging == false)
            {
                yield return new WaitForSeconds(0.1f);
                realFrameid = (int)Slider_DataPlayer.mainSlider.value;
                Player_Play();
                Debug.Log($"ClickSlider {realFrameid}");
            }
        }

        /// <summary>
        /// Does the pause-and-prepare half of a click. Function_ClickSliderButtonUp does the jump
        /// and restart.
        /// </summary>
        public void Function_ClickSliderButtonDown()
        {
            if (MaxFrameCount > 0 && IsDraging == false)
            {
                Player_Pause();//必须暂停 不然帧数会自增
                IsDraging = false;
                continued = true;//为了离线播放/xyz第一帧
                if (Instance.IsPCDorCSV)
                {
                    Slider_DataPlayer.mainSlider.value = 1;//必须用mainSlider.value才去改变
                    Instance.IsPCDorCSV = false;
                }
                Debug.Log($"ClickSlider {realFrameid}");
            }
        }

        /// <summary>
        /// Started as a coroutine, so the jump happens after the 0.1 s wait in ClickSliderButtonUp.
        /// </summary>
        public void Function_ClickSliderButtonUp()
        {
            StartCoroutine(ClickSliderButtonUp());
        }

        /// <summary>
        /// 保存单帧pcd
        /// </summary>
        public void Player_OutputSinglePCD()
        {
            // A null, empty or whitespace path skips the export entirely.
            if (!string.IsNullOrWhiteSpace(FilePath))
            {
                // Pauses first, so the reader does not change realFrameid while the export reads
                // that frame.
                Player_Pause();
                OutputSinglePCD(FilePath, realFrameid);
            }
        }

        /// <summary>
        /// 获取数据文件的帧数 每个不同的文件都不一样
        /// </summary>
        public int GetMaxFrameCount()
        {
            // The extension is the text after the last '.'. A path with no dot yields the whole
            // path, which does not match "bag".
            var format = FilePath.Split('.', StringSplitOptions.None);
            // Only bag files recount frames here. Other formats return MaxFrameCount as it already
            // stands.
            if (format[format.Length - 1] == "bag")
            {
                MonoSingleton<LocalDataConverterUIController>.Instance.bagTopicSelector.gameObject.SetActive(true);
                MaxFrameCount = GetFrameCount_BAG(FilePath, false);

                Slider_DataPlayer.mainSlider.maxValue = MaxFrameCount;
            }

            // Position resets to 0 for every format, though the slider minimum is 1.
            realFrameid = FrameIndex_ForRecord = 0;
            Slider_DataPlayer.mainSlider.minValue = 1;
            SkipFrameTimer = 0;
            return MaxFrameCount;
        }

        /// <summary>
        /// Format strings are matched exactly, so case matters. Apollo files are recognised by
        /// JudgeFileIsApollo on the path, tried only after every named format fails.
        /// </summary>
        public LocalFileMsg GetLocalFileMsg(string format, string path)
        {
            if (format == "pcd")
            {
                return GetFilesMsg_PCD(path);
            }
            else if (format == "csv")
            {
                return GetFileMsg_CSV(path);
            }
            else if (format == "beltarix_pc" || format == "beltarix_pc_xyz")
            {
                return GetFilesMsg_innopc_innopcxyz(path);
            }
            else if (format == "pcap")
            {
                return GetFileMsg_Pcap(path);
            }
            else if (format == "bag")
            {
                return GetFileMsg_BAG(path, false);
            }
            else if (JudgeFileIsApollo(path))
            {
                return GetFileMsg_Apollo(path);
            }

            // Unknown formats get a notice and a LocalFileMsg with default field values.
            Global.Instance.Notifications("警告", "未支持的点云文件", "Attention:", "Unsupported file!", "경고", "지원되지 않는 점군 파일", "警告", "サポートされていない点群ファイル", true);
            return new LocalFileMsg();
        }

        #region beltarix_pc和beltarix_pc_xyz

        /// <summary>
        /// Reads only headers, not points, to collect size, start time and frame count for beltarix_pc
        /// and beltarix_pc_xyz files.
        /// </summary>
        public LocalFileMsg GetFilesMsg_innopc_innopcxyz(string openfile)
        {
            LocalFileMsg localFileMsg = new LocalFileMsg();
            localFileMsg.fullPath = openfile;
            // Every record begins with a header of this fixed size. The header's length field
            // counts the header too.
            int Galrania_header_length = 54;
            using (FileStream fs = new FileStream(openfile, FileMode.Open, FileAccess.Read))
            {
                localFileMsg.size = fs.Length;

                UInt16 magic_number = 5994;
                UInt64 frameIndex;
                byte[] lidarHeaderByte = new byte[Galrania_header_length];
                bool firstPc = true;
                UInt64 lastFrameIndex = 0;
                UInt64 firstFrameIndex = 0;
                bool headerMismatch = false;
                // The first header is read once to decide where counting starts.
                fs.Read(lidarHeaderByte, 0, Galrania_header_length);
                byte compress_method;
                UInt32 bytes;
                // If the first two bytes do not match, no seek happens, so the loop below starts
                // reading at byte 54.
                if ((UInt16)(lidarHeaderByte[0] | lidarHeaderByte[1] << 8) == magic_number)
                {
                    compress_method = lidarHeaderByte[38];
                    // When byte 38 is 100 or 101, the stream moves to the offset held from byte
                    // 10, so the first record is not counted. Otherwise it rewinds to 0 and the
                    // loop reads the first header again.
                    if (compress_method == 100 || compress_method == 101)
                    {
                        bytes = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(lidarHeaderByte, 10);
                        fs.Seek(bytes, SeekOrigin.Begin);
                    }
                    else
                    {
                        fs.Seek(0, SeekOrigin.Begin);
                    }
                }
                // A read shorter than one header ends the scan, which covers the end of the file
                // and a cut-off last record.
                while (fs.Read(lidarHeaderByte, 0, Galrania_header_length) >= Galrania_header_length)//不断读取直到文件结束
                {
                    if ((UInt16)(lidarHeaderByte[0] | lidarHeaderByte[1] << 8) != magic_number)
                    {
                        headerMismatch = true;
                        break;
                    }
                    // Bytes 10 to 13 form the record's total length, little-endian.
                    bytes = (UInt32)(lidarHeaderByte[10] | lidarHeaderByte[11] << 8 | (lidarHeaderByte[12] | lidarHeaderByte[13] << 8) << 16);
                    // Checking bytes < 54 first keeps the unsigned subtraction from wrapping. A
                    // record of 54 + 1000 bytes needs at least 1000 bytes left after its header.
                    if (bytes < Galrania_header_length || bytes - Galrania_header_length > fs.Length - fs.Position)
                    {
                        headerMismatch = true;
                        break;
                    }
                    byte[] messageByte = new byte[bytes];
                    // The read moves the stream past the record body to the next header.
                    fs.Read(messageByte, 0, (int)bytes - Galrania_header_length);

                    // Bytes 26 to 33 form the 64-bit frame id, little-endian, in four 16-bit
                    // pieces.
                    frameIndex = (UInt32)((lidarHeaderByte[26] | lidarHeaderByte[27] << 8) | (lidarHeaderByte[28] | lidarHeaderByte[29] << 8) << 16) |
                                          (UInt64)(lidarHeaderByte[30] | lidarHeaderByte[31] << 8) << 32 |
                                          (UInt64)(lidarHeaderByte[32] | lidarHeaderByte[33] << 8) << 48;

                    if (firstPc == true)
                    {
                        // The double at byte 16 is truncated to an integer before dividing by
                        // 1000000, so 1500000123456.0 becomes 1500000.
                        localFileMsg.timesStamp = (UInt64)BitConverter.ToDouble(lidarHeaderByte, 16) / 1000000;
                        Debug.Log("beltarix_pc或者inno_pc_xyz的时间：" + localFileMsg.timesStamp);
                        firstFrameIndex = frameIndex;
                        firstPc = false;
                    }
                    else
                    {
                        lastFrameIndex = frameIndex;
                    }
                }
                // A bad header only stops counting and logs the byte position reached. The frames
                // counted up to that point are still returned.
                if (headerMismatch)
                {
                    long fsPosition = fs.Position;
                    Debug.Log("已读长度: " + fsPosition + " | " + ExtensionMethods.FormatBytes(fsPosition));
                }
                // Frames are the inclusive id span between the first and last records. For
                // example, ids 10 to 19 give 10. With a single record, lastFrameIndex stays 0, so
                // the unsigned subtraction wraps before the cast.
                localFileMsg.frames = (int)(lastFrameIndex - firstFrameIndex + 1);
                return localFileMsg;
            }
        }
        #endregion

        #endregion

        #region 全局变量

        public string[] line3ContentArray;

        public beltarix_point_pcd[] pcdPointArray;

        DateTime beforeDT = DateTime.Now;

        /// <summary>
        /// Index into mutipleFiles that picks FilePath for multi-record playback.
        /// </summary>
        public int currentApolloFileIndex = 0;

        string preFilePath = "";

        public int[] apolloChannelFrameCountArr;

        UInt32 item_number_pcap;
        public int galrania_conn_img_id;
        public int preGalrania_conn_img_id;
        public int playSpeed;
        string first3_char;
        long pointCount;
        Connection[] connectionArray;
        int galrania_conn_id;
        string frame_IDName;
        string frame_IDName_pic;
        beltarix_cframe_pcd innocframepcd;
        int arrayLength;
        int width;
        int height;
        UInt32 frame_id_pic;

        Texture2D texture;
        byte[] headerLenArray;
        bag_header bag_header;

        Connect_header connect_Header;
        byte[] connectHeaderLenArray;

        byte[] field_lenArray;
        byte[] field_name_valueArray;
        UInt32 field_len;
        message_header message_header;
        byte[] message_header_lenArray;
        Connect_data connectdata;
        byte[] conn_data_lenArray;
        UInt32 alreadyLen;
        chunk_info[] chunk_info_Array;

        byte[] lenArray;
        byte[] message_lenArrayx;
        int messageLen;
        indexDataHeader[] indexDataheaderArray;

        int chunk_info_dataCount;
        chunk_info_data[] chunkInfoDataArray;
        chunk_info_data tempchunkdata;
        Chunk chunk;
        byte[] chunk_header_lenArray;
        long fs_pos;
        indexDataHeader indexDataheader;
        byte[] index_data_lenArray;
        byte[] indexDataTimeArray;
        int timeOffset_len;
        indexDataData[] indexDataDataArray;
        UInt64 secondsAsNs;
        UInt64 nanoseconds;
        byte[] stdMsg_header_LenArray;
        UInt32 stdMsg_header_len;
        stdMsgs_Header stdmsg_header;
        byte[] stdmsg_Array;
        byte[] stdmsg_frameidArray;
        byte[] img_format_lenArr;
        int img_format_len;
        byte[] img_formatArr;
        string pic_format;
        byte[] imgByteLenArr;

        int imgByteLen;
        byte[] imgByteArr;
        StdMsgs stdMsgs;
        byte[] pointCloudSizeArray;
        stdMsgsPointField[] stdMsgsPointFields;
        byte[] name_len_array;
        byte[] name_array;
        byte[] offset_len_array;
        byte[] datatype_len_array;
        byte[] datatype_len_count;
        byte[] is_bigendian_array;
        byte[] point_step_array;
        byte[] row_step_array;
        byte[] data_dense_array;
        byte data1, data2, data3;
        byte[] field_xyz;

        #region Bag

        int indexNumber;

        #endregion Bag

        stdMsgPoint stdMsgPoint;
        bool has_is_2nd_return;
        beltarix_point_pcd bagPoint;
        bool has_flags;

        byte[] time_offset_Array;

        List<byte[]> usefullDataArrList;

        int lineID_1 = 0;       // 偶数L1
        int lineID_2 = 1;       // 奇数L2
        int lineID = 0;         // 所有的L1和L2
        int line = 0;           // 每行的格点数

        bool canRead;
        /// <summary>
        /// Set to the file length by GetFileMsg_Pcap.
        /// </summary>
        long allLength;
        ushort pcapTotalLength;
        BeltarixDataPacket innodatapacket;
        BeltarixCommonVersion innocommonversion;
        BeltarixCommonHeader innocommonheader;
        int realCount;
        byte[] tempByteArr_pcap;
        int anotherRealCount;
        bool isaHead;
        int beltarixDataPacketCount;
        int allByteCount;
        long alreadyReadLength;
        string protocol;
        bool isFirstBeltarixDataPacket;
        int caplen;
        byte[] pcapHeader_24;
        byte[] packetHeader_16Bytes;
        int len_16;

        int LANMsg_len;

        byte pcapItemType; //数据块类型
        int snaplen;
        int linkType;
        UInt32 itemNunber; //数据块个数
        UInt16 item_size;  //数据块长度
        UInt32 size;  //数据块长度

        /// <summary>
        /// Holds one captured packet. A captured length above its size ends the forward scan in
        /// GetFileMsg_Pcap.
        /// </summary>
        byte[] data_pcap;
        UInt64 frameID_pcap;
        UInt64 preFrameID_pcap = 0;
        byte[] tempBytes;

        int index = 0;
        /// <summary>
        /// Set for each Ethernet packet in the forward scan, and still read afterwards to place the
        /// MAC in the backward scan.
        /// </summary>
        bool isVLAN = false;

        #endregion 全局变量

        #region Pcap

        /// <summary>
        /// VLAN takes the implicit value 1.
        /// </summary>
        public enum Pcap_Header_Type
        {
            Normal = 0,
            VLAN
        }

        Beltarix_pc_Type beltarix_pc_Type;

        byte[] anglehv_table = new byte[10 * 4]
        {
            0, 0, 0, 0,                             // LiDAR0  
            0, 0, 0, 0,                             // LiDAR1  
            0, 0, 0, 0,                             // LiDAR2  
            0, 0, 0, 0,                             // LiDAR3  
            0, 0, 0, 0,                             // LiDAR4  
            0, 0, 0, 0,                             // LiDAR5  
            0, 0, 0, 0,                             // LiDAR6 
            0, 0, 0, 0,                             // LiDAR7 
            0, 0, 0, 0,                             // LiDAR8 
            0, 0, 0, 0,                             // LiDAR9 
        };

        private long preFrameID;
        List<ApolloBBOX> ApolloBBOXs;
        bool ShowBoxFrame;
        #endregion Pcap

        #region  Apollo

        /// <summary>
        /// 当前选中的通道的名字，
        /// </summary>
        [HideInInspector]
        public string selectChannelName_PointCloud;
        [HideInInspector]
        public string selectChannelName_Box;
        /// <summary>
        /// 选择的文件中存在的通道列表
        /// </summary>
        [HideInInspector]
        public List<string> msgChannelNameList;
        [HideInInspector]
        public List<string> msgChannelName_BoxList;
        /// <summary>
        /// 初始化状态
        /// </summary>
        [HideInInspector]
        public bool apolloIsFirstTimePlay;
        public int testData;

        #endregion Apollo

        #region HVTable

        [HideInInspector]
        public string GenericHVTable_Base64;
        [HideInInspector]
        public byte[] GenericHVTable_RW_Byte;
        [HideInInspector]
        public byte[] GenericHVTable_REL_Byte;
        /// <summary>
        /// Both paths are built in Start under StreamingAssets, before LoadGenericHVTables starts.
        /// </summary>
        string GenericHVTablesPath_RW;
        string GenericHVTablesPath_REL;
        #endregion HVTable

        #region Process Methods
        #region method GetFilesMsg_Pcap

        /// <summary>
        /// Only the first and last matching headers are parsed. Frame count is the inclusive span
        /// of their ids, and the start time comes from the first header.
        /// </summary>
        public LocalFileMsg GetFileMsg_Pcap(string openfile)
        {
            // Runs before any of the shared pcap fields used below are touched.
            ResetPcap_GetBytesAttribute();

            LocalFileMsg localFileMsg = new LocalFileMsg();
            localFileMsg.fullPath = openfile;
            bool firstPacket = true;
            UInt64 firstFrameId = 0, lastFrameId = 0;
            using (FileStream fs = new FileStream(openfile, FileMode.Open, FileAccess.Read))
            {
                localFileMsg.size = allLength = fs.Length;
                // Standard pcap global header: snaplen at byte 16 and link type at byte 20.
                fs.Read(pcapHeader_24, 0, 24);
                snaplen = Draverix.Utils.Instance.Beltarix_BitConvertToint32(pcapHeader_24, 16);
                linkType = Draverix.Utils.Instance.Beltarix_BitConvertToint32(pcapHeader_24, 20);
                len_16 = 0;
                int ipHeader_offset = 0;
                string mac_start = "";
                string mac_end = "";

                // Link type 1 is Ethernet. Any type other than 1 or 113 skips the forward scan,
                // leaving firstFrameId at 0.
                if (linkType == 1)// linkType区分并匹配报文头：Normal/VLAN
                {
                    while (firstPacket)
                    {
                        // Reaching the end clears the flag, so the loop exits after this pass.
                        if (fs.Position == fs.Length)
                        {
                            firstPacket = false;
                        }
                        len_16 = fs.Read(packetHeader_16Bytes, 0, 16);
                        // Bytes 8 to 11 of the 16-byte packet record hold the captured length.
                        caplen = Draverix.Utils.Instance.Beltarix_BitConvertToint32(packetHeader_16Bytes, 8);
                        // Keeps the read within data_pcap. A negative or oversize length ends the
                        // forward scan.
                        if (caplen < 0 || caplen > data_pcap.Length)
                        {
                            break;
                        }
                        // Packets under 60 bytes are read only to move past them.
                        if (caplen < 60)
                        {
                            fs.Read(data_pcap, 0, caplen);
                        }
                        else
                        {
                            fs.Read(data_pcap, 0, caplen);
                            // Bytes 12-13 hold the EtherType. The values 0x8100 (129,0) and
                            // 0x88A8 (136,168) mark a VLAN tag, which shifts every later field
                            // by 4 bytes: the IP protocol byte is then at 27, not 23, and the else
                            // branch below reads at offsets 4 higher.
                            if ((data_pcap[12] == 129 && data_pcap[13] == 0) || (data_pcap[12] == 136 && data_pcap[13] == 168))
                            {
                                isVLAN = true;
                            }
                            else
                            {
                                isVLAN = false;
                            }
                            // The IP protocol byte is 9 bytes into the IPv4 header: 14 + 9 = 23
                            // plain, or 18 + 9 = 27 with a VLAN tag.
                            if (data_pcap[isVLAN ? 27 : 23] == Ethernet.UDP)
                            {
                                if (!isVLAN)
                                {
                                    // The UDP payload starts after 14 Ethernet, 20 IPv4 and 8 UDP
                                    // bytes, at 42. Its first two bytes form a little-endian magic
                                    // value.
                                    innocommonversion.magic_number = (ushort)(data_pcap[42] | (data_pcap[43] << 8));
                                    // Packets carrying 6251, or any value other than 5994, leave
                                    // firstPacket set, so the scan goes on to the next packet.
                                    if (innocommonversion.magic_number != 6251)//判断是否为innodatapacket（falcon/rag）
                                    {
                                        if (innocommonversion.magic_number == 5994)//判断是否为通用头（mems/apollo）
                                        {
                                            byte compress_flag = data_pcap[44];//判断是否压缩
                                            // Bytes 80 to 83 are combined and shifted right by 8,
                                            // leaving the three bytes 81 to 83. For example, bytes
                                            // (7, 16, 0, 0) give 16.
                                            int body_size = ((data_pcap[80] | (data_pcap[81] << 8) | ((data_pcap[82] | (data_pcap[83] << 8)) << 16)) >> 8);
                                            Int16 wave_id = (Int16)(data_pcap[84] | ((data_pcap[85]) << 8));
                                            Int16 tags = (Int16)(data_pcap[52] | ((data_pcap[53]) << 8));
                                            ushort sequence = (ushort)(data_pcap[54] | ((data_pcap[55]) << 8));
                                            // A header with a zero body size does not end the
                                            // scan.
                                            if (body_size != 0)// 前提是读到rag的通用头的头部 data size不为 0
                                            {
                                                // firstFrameId is taken from the first packet.
                                                // timesStamp is a double in microseconds at a
                                                // different offset, converted to whole seconds by
                                                // dividing the truncated value by 1000000.
                                                firstFrameId = Draverix.Utils.Instance.Beltarix_BitConvertToUint64(data_pcap, 68);
                                                localFileMsg.timesStamp = (UInt64)BitConverter.ToDouble(data_pcap, 58) / 1000000;
                                                Debug.Log("pcap的时间：" + localFileMsg.timesStamp);
                                                firstPacket = false;

                                                //解析设备MAC
                                                mac_start = BitConverter.ToString(data_pcap, 6, 6).Replace("-", ":");
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Same fields as the untagged branch, each 4 bytes further on
                                    // because of the VLAN tag.
                                    innocommonversion.magic_number = (ushort)(data_pcap[46] | (data_pcap[47] << 8));
                                    if (innocommonversion.magic_number != 6251)
                                    {
                                        if (innocommonversion.magic_number == 5994)
                                        {
                                            byte compress_flag = data_pcap[44];
                                            int body_size = ((data_pcap[84] | (data_pcap[85] << 8) | ((data_pcap[86] | (data_pcap[87] << 8)) << 16)) >> 8);
                                            Int16 wave_id = (Int16)(data_pcap[88] | ((data_pcap[89]) << 8));
                                            Int16 tags = (Int16)(data_pcap[56] | ((data_pcap[57]) << 8));
                                            ushort sequence = (ushort)(data_pcap[58] | ((data_pcap[59]) << 8));
                                            if (body_size != 0)
                                            {

                                                firstFrameId = Draverix.Utils.Instance.Beltarix_BitConvertToUint64(data_pcap, 72);
                                                localFileMsg.timesStamp = (UInt64)BitConverter.ToDouble(data_pcap, 62) / 1000000;
                                                Debug.Log("pcap的时间：" + localFileMsg.timesStamp);
                                                firstPacket = false;
                                                mac_start = BitConverter.ToString(data_pcap, 6, 6).Replace("-", ":");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (linkType == 113)
                {
                    while (firstPacket)
                    {
                        if (fs.Position == fs.Length)
                        {
                            firstPacket = false;
                        }
                        len_16 = fs.Read(packetHeader_16Bytes, 0, 16);
                        caplen = Draverix.Utils.Instance.Beltarix_BitConvertToint32(packetHeader_16Bytes, 8);
                        if (caplen < 0 || caplen > data_pcap.Length)
                        {
                            break;
                        }
                        if (caplen < 60)
                        {
                            fs.Read(data_pcap, 0, caplen);
                        }
                        else
                        {
                            fs.Read(data_pcap, 0, caplen);
                            // Protocol type 0x0800 (8,0) is IPv4, so the IP protocol byte is at 16
                            // + 9 = 25. Any other type except 0x8100 leaves ipHeader_offset at its
                            // previous value.
                            if ((data_pcap[14] == 8 && data_pcap[15] == 0))
                            { 
                                ipHeader_offset = 0;
                                if (data_pcap[25] != Ethernet.UDP)
                                {
                                    // A non-UDP packet skips straight to the next packet record.
                                    continue;
                                }
                            }
                            else if ((data_pcap[14] == 129 && data_pcap[15] == 0))
                            {
                                ipHeader_offset = 4;
                                if (data_pcap[29] != Ethernet.UDP)
                                {
                                    continue;
                                }
                            }
                            // The UDP payload begins at 16 + 20 + 8 = 44, plus 4 with a VLAN tag.
                            innocommonversion.magic_number = (ushort)(data_pcap[44 + ipHeader_offset] | (data_pcap[45 + ipHeader_offset] << 8));
                            if (innocommonversion.magic_number != 6251)
                            {
                                if (innocommonversion.magic_number == 5994)
                                {
                                    byte compress_flag = data_pcap[44];
                                    int body_size = ((data_pcap[82 + ipHeader_offset] | (data_pcap[83 + ipHeader_offset] << 8) | ((data_pcap[84 + ipHeader_offset] | (data_pcap[85 + ipHeader_offset] << 8)) << 16)) >> 8);
                                    Int16 wave_id = (Int16)(data_pcap[86 + ipHeader_offset] | ((data_pcap[87 + ipHeader_offset]) << 8));
                                    Int16 tags = (Int16)(data_pcap[54 + ipHeader_offset] | ((data_pcap[55 + ipHeader_offset]) << 8));
                                    ushort sequence = (ushort)(data_pcap[56 + ipHeader_offset] | ((data_pcap[57 + ipHeader_offset]) << 8));
                                    if (body_size != 0)
                                    {
                                        firstFrameId = Draverix.Utils.Instance.Beltarix_BitConvertToUint64(data_pcap, 70 + ipHeader_offset);
                                        localFileMsg.timesStamp = (UInt64)BitConverter.ToDouble(data_pcap, 60 + ipHeader_offset) / 1000000;
                                        Debug.Log("pcap的时间：" + localFileMsg.timesStamp);
                                        firstPacket = false;
                                        mac_start = BitConverter.ToString(data_pcap, 6, 6).Replace("-", ":");
                                    }
                                }
                            }
                        }
                    }
                }
                // firstFrameId stays 0 when no matching header was found in the forward scan. The
                // frame count then becomes the last id plus one.
                firstFrameID_Pcap = firstFrameId;
                
                // Window n reads the 20000 bytes that end 20000 × (n - 1) bytes before the end of
                // the file, so each step moves one block further back.
                int window = 1;
                bool scanning = true;
                byte[] buffer = new byte[20000];
                // A VLAN tag puts the header 4 bytes further from the MAC.
                int linkOffset = (linkType == 113 ? 39 : 37) + ipHeader_offset + (isVLAN ? 4 : 0);
                while (scanning)
                {
                    // Near the start of the file the offset is clamped to the beginning. For a
                    // 50000-byte file, window 3 then rereads bytes 0 to 19999, partly covered by
                    // window 2.
                    long pos = -20000 * window;
                    if (fs.Length + pos < 0)
                    {
                        pos = -fs.Length;
                    }
                    fs.Seek(pos, SeekOrigin.End);

                    int readLength = fs.Read(buffer, 0, 20000);
                    // Fewer than 37 bytes cannot hold a full header, so the backward scan stops.
                    if (readLength < 37)
                    {
                        scanning = false;
                        break;
                    }
                    //如果读的长度是通用头部，批量过滤不识别数据包：innodatapacket
                    // i stays where the MAC lookback and the 37 header bytes after it lie within
                    // the bytes read in this window.
                    for (int i = readLength - 38; i >= linkOffset; i--)
                    {
                        // Bytes 106 then 23 make the little-endian value 106 + 23 × 256 = 5994. So
                        // i is the magic's high byte and the header starts at i - 1.
                        if (buffer[i] == 23 && buffer[i - 1] == 106)//判断读取的数据是否是解析过的通用头部
                        {
                            // The MAC sits at a fixed distance before the matched magic byte,
                            // which depends on the link layer. That distance is 39 for linkType
                            // 113 and 37 otherwise, 4 more with a VLAN tag. The match is used only
                            // if it equals the source MAC taken from the first packet, so headers
                            // from other devices in the same capture are ignored.
                            mac_end = BitConverter.ToString(buffer, i - linkOffset, 6).Replace("-", ":");
                            if (mac_end == mac_start)
                            {
                                Debug.Log("MAC Address match!" + mac_start + " | " + mac_end);

                                // Byte i + 1 is header offset 2, which must be at least 1 for the
                                // header to be parsed.
                                if (buffer[i + 1] >= 1)// 控制通用头部数据结构体的重复解析
                                {
                                    // Byte i + 37 is header offset 38. Only the frame item types
                                    // listed here give a frame id.
                                    switch (buffer[i + 1 + 36])
                                    {
                                        case (byte)ItemType.Cframe_Item:
                                        case (byte)ItemType.Cframe_ColorStream_Item:
                                        case (byte)ItemType.Cframe_GrayStream_Item:
                                        case (byte)ItemType.Cframe_ColorStream_ZW_Item:
                                        case (byte)ItemType.Cframe_GrayStream_DW_Item:
                                        case (byte)ItemType.Cframe_ColorStream_DW_Item:
                                        case (byte)ItemType.Cframe_GrayStream_ZW_Item:
                                            {
                                                //解析最后一帧ID
                                                lastFrameId = (UInt32)((buffer[26 + i - 1] | buffer[27 + i - 1] << 8) | (buffer[28 + i - 1] | buffer[29 + i - 1] << 8) << 16) |
                                                           (UInt64)(buffer[30 + i - 1] | buffer[31 + i - 1] << 8) << 32 |
                                                           (UInt64)(buffer[32 + i - 1] | buffer[33 + i - 1] << 8) << 48;
                                                // For example, a first id of 100 and a last of 149
                                                // give 50 frames.
                                                localFileMsg.frames = (int)(lastFrameId - firstFrameId + 1);
                                                return localFileMsg;
                                            }
                                        // Clears scanning, so no earlier window is read. The break
                                        // leaves only the switch, and the downward loop over this
                                        // window goes on.
                                        default:
                                            {
                                                scanning = false;
                                                Global.Instance.Notifications("不支持的文件", "该文件存在不支持的结构", "Unsupported files", "There is an unsupported structure in the file", "지원되지 않는 파일", "이 파일에는 지원되지 않는 구조가 있습니다.", "サポートされていないファイル", "このファイルにはサポートされていない構造があります。", true);
                                                break;
                                            }
                                    }
                                }
                            }
                        }
                    }
                    // Once the window has reached the start of the file, the whole file has been
                    // covered.
                    if (pos == -fs.Length)
                    {
                        scanning = false;
                    }
                    window++;
                }
            }
            // Reached when no matching frame header was found. frames is then left as the
            // constructor set it.
            return localFileMsg;
        }
        #endregion

        #endregion

    }
}
