/*
 * Connects the viewer's settings UI to point-cloud rendering, the LiDAR and Zalvitix network
 * sources, labels, modal windows and notifications, and handles keyboard and mouse shortcuts.
 * Start restores saved settings from SysConfig when IsStandalone is set, or from PlayerPrefs
 * otherwise, and pushes them into UI controls and singletons such as MeshesManager and PointCloud.
 * DataInitializationAfterStart then runs 0.3 s later and clears DataInitialization; until then the
 * network handlers change nothing and the grid handlers stay silent. Settings handlers apply a
 * value to the scene and, in many cases, save it back to the store it was read from. Render-mode
 * and highlight switching share one saved shader mode in LastShaderMode.
 */
using BestHTTP;
using BestHTTP.Examples.Websockets;
using DG.Tweening;
using Draverix;
using LeTai.Asset.TranslucentImage;
using Michsky.UI.Shift;
using RTEditor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;



/// <summary>
/// Most public fields are hidden from the Inspector and set at runtime, either by Start or by the
/// handlers below. Other scripts reach the single instance through Instance.
/// </summary>
public class Global : MonoBehaviour
{
    #region 颜色

    #region 颜色调整参数    
    [HideInInspector]
    public bool BoundingBoxOn = true;
    [HideInInspector]
    public float BackGroundColorIntensity = 1;
    private RawImage ColorSchemeImage;      //彩虹图结果图
    /// <summary>
    /// Colour mode, with one panel per value as Color_ChangeColorMode shows: 0 preset gradient, 1
    /// single colour, 2 custom gradient, 3 per-type colours, 4 camera image. Start restores it and
    /// each change saves it.
    /// </summary>
    [HideInInspector]
    public int ColorMode = 0; //颜色模式
    /// <summary>
    /// One flag per box type, 0 to 10. Color_SwitchBoundingBox(int) flips one of them while the
    /// right mouse button is held. Color_SwitchBoundingBox(bool) sets all eleven together. A legend
    /// colour's alpha is 1 when its flag is on and 0.2 when it is off.
    /// </summary>
    [HideInInspector]
    public bool BBoxOn_Type0 = true;
    [HideInInspector]
    public bool BBoxOn_Type1 = true;
    [HideInInspector]
    public bool BBoxOn_Type2 = true;
    [HideInInspector]
    public bool BBoxOn_Type3 = true;
    [HideInInspector]
    public bool BBoxOn_Type4 = true;
    [HideInInspector]
    public bool BBoxOn_Type5 = true;
    [HideInInspector]
    public bool BBoxOn_Type6 = true;
    [HideInInspector]
    public bool BBoxOn_Type7 = true;
    [HideInInspector]
    public bool BBoxOn_Type8 = true;
    [HideInInspector]
    public bool BBoxOn_Type9 = true;
    [HideInInspector]
    public bool BBoxOn_Type10 = true;
    #endregion
    #region 颜色渐变
    /// <summary>
    /// Gradient textures, indexed by the multicolour dropdown. Any index given to
    /// Color_ChangeTextureByDropDown, or produced by RainbowChange, must be below textures.Length.
    /// </summary>
    public Texture2D[] textures;        //颜色渐变
    /// <summary>
    /// Filled from textures by the InspectorUpdate_TextureToSprite context-menu command, so it
    /// needs at least textures.Length slots.
    /// </summary>
    public Sprite[] textures_sprite;    //颜色渐变 Sprite
    /// <summary>
    /// Single-colour textures. They are indexed by the Mode_FixedSingleColor slider value truncated
    /// to an int.
    /// </summary>
    public Texture2D[] PureColors;
    private Color BoxColor;
    [HideInInspector]
    public bool IsOnlineData = true;
    [HideInInspector]
    public List<Material> PCMaterials;//点云颜色材质   
    public Gradient UniversalColorSpace;
    [HideInInspector]
    public int RenderMode = 0;//渲染方式
    [HideInInspector]
    public float BBoxWireframeHDR;
    [HideInInspector]
    public float UntrackedBBoxHDR;
    [HideInInspector]
    public bool ActiveCamMode;
    [HideInInspector]
    public bool ActiveNROIScale;
    /// <summary>
    /// Selects which source the address, port and pause handlers act on: WebSocket_Default when
    /// true, the UDP client when false.
    /// </summary>
    [HideInInspector]
    public bool isWebSocketConnectLidar;
    [HideInInspector]
    public bool IsPluto = false;
    [HideInInspector]
    public float ExhibitionModeFilterOffTimer;
    [HideInInspector]
    public bool ExhibitionMode;
    #endregion

    #endregion

    #region 其他

    #region 实例化
    /// <summary>
    /// Holds the first Global to run Awake. A later instance does not replace it, although that
    /// instance still runs its own Start and Update.
    /// </summary>
    public static Global Instance { get; private set; }

    /// <summary>
    /// ShowDeviceInfo toggles the device text, so Awake flips whatever active state the scene gave
    /// that object. Because Awake reads GlobalRef.Instance, GlobalRef must already be registered at
    /// this point.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        ShowDeviceInfo();

        // Start overwrites this from the config file or PlayerPrefs later in the same frame
        // sequence.
        TextLength64 = false;
    }

    /// <summary>
    /// Clears Instance only when it points to this object. Destroying a duplicate therefore leaves
    /// the first instance registered.
    /// </summary>
    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    #endregion

    #region 通用
    /// <summary>
    /// Holds the masked text while PW_ShowPW shows UserPW, so that PW_HidePW can put it back.
    /// </summary>
    private string TempPW;//暂存密码
    /// <summary>
    /// Toggled by UI_MirrorPoints. True means the point pool's x scale is -1.
    /// </summary>
    private bool MirrorPoints;//是否镜像180转向
    [HideInInspector]
    public bool bool_PointerOnUI;//当前选中的UI控件

    [HideInInspector]
    public Vector3 SelectedObjCenter;//选中物体的中心点坐标
    private List<GameObject> ElectronicFenceSelectedObjects;//选中物体是否有属于电子围栏的物体
    private List<GameObject> AngleCarculateSelectedObjects;//选中物体是否有属于电子围栏的物体

    private bool OpenLeftBar;
    private bool RecordOpenLeftBar;//暂存前一次侧边栏的开关状态
    [HideInInspector]
    public bool NeedSyncFocusCamera = false;
    [HideInInspector]
    public bool NeedSyncGizmoCamera = false;
    [HideInInspector]
    public Vector3 CameraFocusCenter;

    #endregion

    #region 标注显示

    [HideInInspector]
    public bool TextLength64;
    [HideInInspector]
    public float aspectRatio;
    [HideInInspector]
    public int FontSize;
    [HideInInspector]
    public int FontSizeSetIndex = 0;
    #endregion

    #region 筛选分析

    #region 高亮

    [HideInInspector]
    public bool HightlightMode;
    [HideInInspector]
    public Transform HighlightButton;

    #endregion

    #endregion
    #region 通用参数调整
    [HideInInspector]
    public bool TextDirectionForword = true;
    /// <summary>
    /// Thirteen sizes. Both the dropdown index and the saved FontSize value index this array, so a
    /// saved value outside 0 to 12 makes Start throw when it reads FontSizeSet.
    /// </summary>
    private int[] FontSizeSet = new int[13] { 3, 4, 5, 6, 8, 10, 12, 14, 16, 18, 20, 24, 36 };
    private SliderManager FOVSlider;
    private SliderManager MACCSlider;
    private SliderManager KACCSlider;
    private SliderManager BGGSSlider;
    [HideInInspector]
    public int LowSpeedFlyValue = 200;
    [HideInInspector]
    public int HighSpeedFlyValue = 60;

    /// <summary>
    /// bool变量
    /// </summary>
    /// 

    private bool DataInitialization = true;

    [HideInInspector]
    public bool bool_EnableBoundingBoxes = true;

    [HideInInspector]
    public bool PivotMeshActive = false;

    [HideInInspector]
    public bool DynamicPointsOnly = false;


    #endregion

    #region 网络设置
    public Text DEBUGONLY;

    #endregion

    #region 一般权限认证

    [HideInInspector]
    public string UserPW;


    #endregion

    #region 着色模式

    [HideInInspector]
    public float CurrentShaderMode = 0;
    [HideInInspector]
    public float LastShaderMode = 0;
   
    #endregion

    #region "MGS风格"模式

    [HideInInspector]
    public bool NoUIMode = false;
    [HideInInspector]
    public bool NoLogoMode = false;

    #endregion

    #region 一些全局速查参数

    /// <summary>
    /// Filled in Start from the children of ModalWindowsGroups, in hierarchy order. The fixed
    /// indices used in this class (4, 8 and 9) are positions in that order.
    /// </summary>
    private List<ModalWindowManager> ModalWindowsGroup = new List<ModalWindowManager>();

    #endregion

    #region 聚焦

    [HideInInspector]
    public bool Focusing = false;

    #endregion

    #endregion

    #region UI动画实用按钮返回值变量
    /// <summary>
    /// Read in Start from the x scale of the object named ShiftCanvas; GameObject.Find throws here
    /// if that object does not exist.
    /// </summary>
    private float CanvasScaleValue = 1.0f;
    #endregion

    #region 退出键改造

    /// <summary>
    /// Seconds that H has been held without hiding the UI. Reaching 1 hides the UI and resets the
    /// count.
    /// </summary>
    private float HideUITimer = 0;
    /// <summary>
    /// Seconds that Escape has been held. It is reset to 0 when Escape is released.
    /// </summary>
    private float HoldEscapeTimer;
    /// <summary>
    /// Stops a long Escape hold from toggling window 4 again on each later frame. It is cleared on
    /// release.
    /// </summary>
    private bool EscapeLock;

    #endregion
    /// <summary>
    /// Set by Net_PointCloudBuffer(int) so that the next call of the parameterless overload skips
    /// parsing once.
    /// </summary>
    private bool DontUpdatePCBufferTextAgain;
    /// <summary>
    /// Guards the pixel-size and decay handlers: while it is true, they apply nothing.
    /// </summary>
    private bool UpdateUIOnly;

    #region 标定

    /// <summary>
    /// Starts true. The first Color_ChangeColorMode call whose mode already matches the selector
    /// then returns without a notification and clears this flag, so later switches do notify.
    /// </summary>
    private bool ColorModeSwitchIgnore = true;
    #endregion

    #region 测量组件针对选中物体加入显示

    /// <summary>
    /// The gizmo's position captured at drag start and compared at drag end.
    /// </summary>
    private Vector3 dragStartPosition;

    #endregion

    #region start
    /// <summary>
    /// Restores settings in a fixed order. The colour textures come first; for slot 0 they also
    /// update the dropdown through ChangeDropdownInfo. The selector index is set before
    /// Color_ChangeColorMode, so ColorModeSwitchIgnore can suppress the start-up notice. Sliders
    /// and network fields follow. A malformed number in SysConfig makes int.Parse or float.Parse
    /// throw, which stops the rest of Start.
    /// </summary>
    private void Start()
    {
        // Fixed start values: 2.4 for the wireframe and 0.8 for untracked boxes. The timer value
        // of 6 is past the 5-second limit, so exhibition mode starts on its filter-off branch.
        BBoxWireframeHDR = 2.4f;
        UntrackedBBoxHDR = 0.8f;
        ExhibitionModeFilterOffTimer = 6;

        // Only edition "2" keeps the editor camera. ControllerSwitch likewise enables that camera
        // only for edition "2".
        if (SysConfig.Instance.Edition != "2")
        {
            GlobalRef.Instance.EditorCamera.enabled = false;
        }

        // Each child is expected to carry a ModalWindowManager. GetComponent returns null for a
        // child without one, and that null is stored at the child's index.
        for (int i = 0; i < GlobalRef.Instance.ModalWindowsGroups.childCount; i++)
        {
            ModalWindowsGroup.Add(GlobalRef.Instance.ModalWindowsGroups.GetChild(i).GetComponent<ModalWindowManager>());
        }

        if (SysConfig.Instance.IsStandalone)
        {
            // In standalone mode every value is a string from SysConfig; int.Parse and float.Parse
            // throw on text that is not a number.
            ColorMode = int.Parse(SysConfig.Instance.ColorMode);

            // The config file keeps one TextureIndex, so material slots 0 and 1 both receive the
            // same saved gradient.
            for (int i = 0; i < 2; i++)
            {
                Color_ChangeTextureByDropDown(i, int.Parse(SysConfig.Instance.TextureIndex));
            }
            LastShaderMode = ColorMode;

            GlobalRef.Instance.ColorModeSelector.index = ColorMode;
            GlobalRef.Instance.ColorModeSelector.UpdateUI();
            Color_ChangeColorMode(ColorMode);

            // A chained assignment: the slider and BackGroundColorIntensity receive the same
            // parsed value.
            BackGroundColorIntensity = GlobalRef.Instance.BGIntensitySlider.mainSlider.value = float.Parse(SysConfig.Instance.BGIntensity);

            GlobalRef.Instance.IntensityRangeLimitSlider.mainSlider.value = float.Parse(SysConfig.Instance.IntensityRangeLimit);
            GlobalRef.Instance.IntensityRangeLimitValue.text = GlobalRef.Instance.IntensityRangeLimitSlider.mainSlider.value.ToString("F0");
            // The slider value is cast to int, so any fraction in IntensityRangeLimit is dropped;
            // for example, 300.6 becomes 300.
            PointCloud.Instance.IntensityUpperLimit = (int)GlobalRef.Instance.IntensityRangeLimitSlider.mainSlider.value;

            GlobalRef.Instance.DistanceRangeLimitSlider.mainSlider.value = float.Parse(SysConfig.Instance.DistanceRangeLimit);
            GlobalRef.Instance.DistanceRangeLimitValue.text = GlobalRef.Instance.DistanceRangeLimitSlider.mainSlider.value.ToString("F1");
            // The (int) cast truncates the distance before it reaches the shader; for example,
            // 12.7 becomes 12, while the label above keeps one decimal.
            PointCloud.Instance.RepeatDistance = (int)GlobalRef.Instance.DistanceRangeLimitSlider.mainSlider.value;
            MeshesManager.Instance.pointsMaterial[0].SetFloat("_RepeatDistance", PointCloud.Instance.RepeatDistance);


            // Any EnableGrid value other than "0" turns the grid on. The switch then copies the
            // object's actual active state.
            GlobalRef.Instance.RadialGridLiner.SetActive(SysConfig.Instance.EnableGrid != "0");
            GlobalRef.Instance.GridSwitch.isOn = GlobalRef.Instance.RadialGridLiner.activeSelf;
            // The saved index must be between 0 and 12, or FontSizeSet throws below.
            FontSizeSetIndex = int.Parse(SysConfig.Instance.FontSize);
            GlobalRef.Instance.FontSizeDropdown.index = FontSizeSetIndex;
            GlobalRef.Instance.FontSizeDropdown.ChangeDropdownInfo(FontSizeSetIndex);
            FontSize = FontSizeSet[FontSizeSetIndex];
            // Only "0" turns label alignment off, whereas TextLength64 needs exactly "1" to be on.
            TextDirectionForword = SysConfig.Instance.AlignLabels != "0";
            TextLength64 = SysConfig.Instance.TextLength64 == "1";

            // With the IP lock on, the saved address goes to the UDP client, WebSocket_Default and
            // both input fields in one chained assignment. With it off,
            // DataInitializationAfterStart later fills the fields from WebSocket_Default instead.
            if (SysConfig.Instance.IPLock == "1")
            {
                UDPClient.Instance.lidarAMsg.LidarIP = GlobalRef.Instance.WebSocket_Default.ip = GlobalRef.Instance.LiDARIPInputField_Secondary.text
                    = GlobalRef.Instance.LiDARIPInputField.text = SysConfig.Instance.RecordIP;
            }
            // Port counterpart of the IP lock above, writing the same four targets.
            if (SysConfig.Instance.PortLock == "1")
            {
                UDPClient.Instance.lidarAMsg.LidarPort = GlobalRef.Instance.WebSocket_Default.port = GlobalRef.Instance.LiDARPortInputField_Secondary.text
               = GlobalRef.Instance.LiDARPortInputField.text = SysConfig.Instance.RecordPort ;
            }
            // The O_ locks do the same for the Zalvitix WebSocket and its two input fields.
            if (SysConfig.Instance.O_IPLock == "1")
            {
                GlobalRef.Instance.ZalvitixIPInputField.text = GlobalRef.Instance.WebSocket_Zalvitix.Ip = SysConfig.Instance.O_RecordIP;
            }
            if (SysConfig.Instance.O_PortLock == "1")
            {
                GlobalRef.Instance.ZalvitixPortInputField.text = GlobalRef.Instance.WebSocket_Zalvitix.Port = SysConfig.Instance.O_RecordPort;
            }
            // These slider values are applied by Advanced_DynamicPointsDecay,
            // Advanced_StaticPointsDecay and Color_ChangePixelSize, which Start calls after both
            // branches.
            GlobalRef.Instance.DynamicPointsDecaySlider.mainSlider.value = float.Parse(SysConfig.Instance.DynamicDecay);
            GlobalRef.Instance.StaticPointsDecaySlider.mainSlider.value = float.Parse(SysConfig.Instance.StaticDecay);
            GlobalRef.Instance.PixelSizeSlider.mainSlider.value = float.Parse(SysConfig.Instance.PixelSize);
        }
        else
        {
            // Without standalone config, each value comes from PlayerPrefs with its own default
            // when the key is missing.
            ColorMode = PlayerPrefs.GetInt("ColorMode", 0);
            UnityEngine.Debug.Log("ColorMode " + ColorMode.ToString());

            // The key suffix _0 matches the PureColorScheme_0 key that Color_ChangePureColor(0)
            // writes.
            GlobalRef.Instance.Mode_FixedSingleColor.value = PlayerPrefs.GetInt("PureColorScheme_0", 0);

            // Each slot reads its own ColorScheme_i key, defaulting to 0, and the call saves the
            // value straight back.
            for (int i = 0; i < 2; i++)
            {
                Color_ChangeTextureByDropDown(i, PlayerPrefs.GetInt("ColorScheme_" + i.ToString(), 0));
            }

            GlobalRef.Instance.ColorModeSelector.index = ColorMode;
            GlobalRef.Instance.ColorModeSelector.UpdateUI();
            Color_ChangeColorMode(ColorMode);

            // Only mode 1 needs extra setup here: it loads the PureColors entry chosen by the
            // slider and sets the handle's gradient offset to 1 - value/29*2. For example, value 0
            // gives 1 and value 29 gives -1.
            switch (ColorMode)
            {
                case 1:
                    MeshesManager.Instance.pointsMaterial[0].SetTexture("_RainbowTex", PureColors[(int)GlobalRef.Instance.Mode_FixedSingleColor.value]);
                    GlobalRef.Instance.Mode_FixedSingleColor.handleRect.GetComponent<Michsky.UI.ModernUIPack.UIGradient>().Offset = 1 - (GlobalRef.Instance.Mode_FixedSingleColor.value / 29) * 2;
                    break;
                case 0:
                    break;
                case 2:
                    break;
                case 3:
                    break;
                case 4:
                    break;
            }

            // Defaults to 100 when no intensity was saved; the slider and the field receive the
            // same value.
            BackGroundColorIntensity = GlobalRef.Instance.BGIntensitySlider.mainSlider.value = PlayerPrefs.GetFloat("BGIntensity", 100);

            GlobalRef.Instance.RadialGridLiner.SetActive(PlayerPrefs.GetInt("ShowGrid", 0) != 0);
            GlobalRef.Instance.GridSwitch.isOn = GlobalRef.Instance.RadialGridLiner.activeSelf;
            // The default index 3 selects size 6 from FontSizeSet.
            FontSizeSetIndex = PlayerPrefs.GetInt("FontSize", 3);
            GlobalRef.Instance.FontSizeDropdown.index = FontSizeSetIndex;
            GlobalRef.Instance.FontSizeDropdown.ChangeDropdownInfo(FontSizeSetIndex);
            FontSize = FontSizeSet[FontSizeSetIndex];

            TextDirectionForword = PlayerPrefs.GetInt("AlignLabels", 1) != 0;
            TextLength64 = PlayerPrefs.GetInt("TextLength64", 0) != 0;
            // Only the sliders are set here (defaults 256 and 100). Unlike the standalone branch,
            // IntensityUpperLimit and RepeatDistance are not assigned directly.
            GlobalRef.Instance.IntensityRangeLimitSlider.mainSlider.value = PlayerPrefs.GetFloat("IntensityRangeLimit", 256);
            GlobalRef.Instance.DistanceRangeLimitSlider.mainSlider.value = PlayerPrefs.GetFloat("DistanceRangeLimit", 100);


            // Loaded on each start. DataInitializationAfterStart later replaces these with the
            // WebSocket objects' values unless the matching Lock_ key in PlayerPrefs is nonzero.
            UDPClient.Instance.lidarAMsg.LidarIP = GlobalRef.Instance.WebSocket_Default.ip = GlobalRef.Instance.LiDARIPInputField_Secondary.text = GlobalRef.Instance.LiDARIPInputField.text = PlayerPrefs.GetString("LockValue_PointCloudIP", "10.42.0.91");
            UDPClient.Instance.lidarAMsg.LidarPort = GlobalRef.Instance.WebSocket_Default.port = GlobalRef.Instance.LiDARPortInputField_Secondary.text = GlobalRef.Instance.LiDARPortInputField.text = PlayerPrefs.GetString("LockValue_PointCloudPort", "8010");
            // When no Zalvitix address was ever saved, these keys return an empty string.
            GlobalRef.Instance.ZalvitixIPInputField.text = GlobalRef.Instance.WebSocket_Zalvitix.Ip = PlayerPrefs.GetString("LockValue_WebGLIP");
            GlobalRef.Instance.ZalvitixPortInputField.text = GlobalRef.Instance.WebSocket_Zalvitix.Port = PlayerPrefs.GetString("LockValue_WebGLPort");

            // The key is spelled "DynimicDecay" both here and in EndDrag_DynamicPointsDecay, so
            // both places must change together.
            GlobalRef.Instance.DynamicPointsDecaySlider.mainSlider.value = PlayerPrefs.GetFloat("DynimicDecay", 0);
            GlobalRef.Instance.StaticPointsDecaySlider.mainSlider.value = PlayerPrefs.GetFloat("StaticDecay", 0);
            GlobalRef.Instance.PixelSizeSlider.mainSlider.value = PlayerPrefs.GetFloat("PixelSize", 3f);
        }
        // The logo switch always saves to the config file, and the background grey and the flight
        // lengths always to PlayerPrefs, so both storage branches read them from there.
        // This call rewrites the config file on every start.
        Advanced_HideLogoSwitch(SysConfig.Instance.NoLogo == "1");
        // The same grey level is used for R, G and B; the default 0 gives a black background.
        float GrayScale = PlayerPrefs.GetFloat("CamerabackgroundColor", 0.0f);
        UnityEngine.Camera.main.backgroundColor = new Color(GrayScale, GrayScale, GrayScale, 1.0f);
        // Flight lengths default to 200 and 60, and their input fields show the loaded values.
        LowSpeedFlyValue = PlayerPrefs.GetInt("LowSpeedFlyValue", 200);
        GlobalRef.Instance.SlowFlightLengthInputField.text = LowSpeedFlyValue.ToString();
        HighSpeedFlyValue = PlayerPrefs.GetInt("HighSpeedFlyValue", 60);
        GlobalRef.Instance.FastFlightLengthInputField.text = HighSpeedFlyValue.ToString();
        aspectRatio = UnityEngine.Camera.main.aspect;
        // These three calls apply the restored slider values to the meshes.
        Advanced_DynamicPointsDecay();
        Advanced_StaticPointsDecay();
        Color_ChangePixelSize();


        // The gizmo and selection handlers are hooked only for standalone edition "2" or the
        // Zalvitix edition. ElectronicFenceSelectedObjects is created in the same branches, so
        // OnChangeSelectObject always finds it allocated.
        if (SysConfig.Instance.IsStandalone && SysConfig.Instance.Edition == "2")
        {
            EditorGizmoSystem.Instance.TranslationGizmo.GizmoDragStart += OnDragStart;
            EditorGizmoSystem.Instance.TranslationGizmo.GizmoDragUpdate += OnDragUpdate;
            EditorGizmoSystem.Instance.TranslationGizmo.GizmoDragEnd += OnDragEnd;
            EditorObjectSelection.Instance.SelectionChanged += OnChangeSelectObject;

            ElectronicFenceSelectedObjects = new List<GameObject>();
        }
        else if (EditionController.Instance.CurrentEdition == EditionController.Edition.Zalvitix)
        {
            EditorGizmoSystem.Instance.TranslationGizmo.GizmoDragStart += OnDragStart;
            EditorGizmoSystem.Instance.TranslationGizmo.GizmoDragUpdate += OnDragUpdate;
            EditorGizmoSystem.Instance.TranslationGizmo.GizmoDragEnd += OnDragEnd;
            EditorObjectSelection.Instance.SelectionChanged += OnChangeSelectObject;
            ElectronicFenceSelectedObjects = new List<GameObject>();
        }

        //启动时参数记载部分
        CanvasScaleValue = GameObject.Find("ShiftCanvas").GetComponent<RectTransform>().localScale.x;

        // Deferred step: after 0.3 s, unlocked addresses are taken from the WebSocket objects and
        // DataInitialization is cleared.
        StartCoroutine(DataInitializationAfterStart());
    }

    #endregion

    #region update

    /// <summary>
    /// Order each frame: the shortcut checks (Escape, focus click, camera handoff,
    /// pointer-over-UI), then a mouse ray test, then the exhibition-mode filter timer.
    /// </summary>
    private void Update()
    {
        ShortcutKeys();
        RayCheck_SingleObject();
        ExhibitionModeFilterOffTimerEvent();
    }

    #endregion

    #region 标注显示

    #region 径向网格

    /// <summary>
    /// The config file is rewritten only when the stored "1" or "0" differs, which avoids a file
    /// write when nothing changed. PlayerPrefs are written on every call.
    /// </summary>
    public void Grid_ShowAndCloseGrid(Toggle toggle)
    {
        GlobalRef.Instance.RadialGridLiner.SetActive(toggle.isOn);
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.EnableGrid != (toggle.isOn ? "1" : "0"))
            {
                SysConfig.Instance.EnableGrid = toggle.isOn ? "1" : "0";
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("ShowGrid", GlobalRef.Instance.RadialGridLiner.activeSelf ? 1 : 0);
        }
        // No notice is shown while DataInitialization is true.
        if (!DataInitialization) Notifications("径向网格控制", "径向网格" + (GlobalRef.Instance.RadialGridLiner.activeSelf ? "已开启" : "已关闭"), "Radial grid control", "Radial grid " +
                (GlobalRef.Instance.RadialGridLiner.activeSelf ? "enabled" : "disabled"), "방사형 그리드 제어", "그리드가 " + (GlobalRef.Instance.RadialGridLiner.activeSelf ? "켜짐" : "꺼짐"), "放射状グリッド制御",
                "放射状グリッドが" + (GlobalRef.Instance.RadialGridLiner.activeSelf ? "オン" : "オフ"), true);
    }
    /// <summary>
    /// Code-facing version of the Toggle handler. It saves the Switch argument rather than reading
    /// the grid object back.
    /// </summary>
    public void Grid_ShowAndCloseGrid(bool Switch)
    {
        GlobalRef.Instance.RadialGridLiner.SetActive(Switch);
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.EnableGrid != (Switch ? "1" : "0"))
            {
                SysConfig.Instance.EnableGrid = Switch ? "1" : "0";
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("ShowGrid", Switch ? 1 : 0);
        }
        if (!DataInitialization) Notifications("径向网格控制", "径向网格" + (GlobalRef.Instance.RadialGridLiner.activeSelf ? "已开启" : "已关闭"), "Radial grid control", "Radial grid " +
                (GlobalRef.Instance.RadialGridLiner.activeSelf ? "enabled" : "disabled"), "방사형 그리드 제어", "그리드가 " + (GlobalRef.Instance.RadialGridLiner.activeSelf ? "켜짐" : "꺼짐"), "放射状グリッド制御",
                "放射状グリッドが" + (GlobalRef.Instance.RadialGridLiner.activeSelf ? "オン" : "オフ"), true);
    }
    #endregion

    #endregion

    #region 颜色相关

    #region 彩虹和单色数据

    /// <summary>
    /// Dropdown handler. It reads the selection from Mode_FixedMulticolor instead of taking an
    /// index, records that index under slot i, and puts the texture on pointsMaterial[0]. Outside
    /// standalone mode it also stores ColorMode 0.
    /// </summary>
    public void Color_ChangeTextureByDropDown(int i)
    {
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.TextureIndex != GlobalRef.Instance.Mode_FixedMulticolor.selectedItemIndex.ToString())
            {
                SysConfig.Instance.TextureIndex = GlobalRef.Instance.Mode_FixedMulticolor.selectedItemIndex.ToString();
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("ColorMode", 0);
            PlayerPrefs.SetInt("ColorScheme_" + i.ToString(), GlobalRef.Instance.Mode_FixedMulticolor.selectedItemIndex);
        }
        MeshesManager.Instance.pcTextureIdx[i] = GlobalRef.Instance.Mode_FixedMulticolor.selectedItemIndex;
        MeshesManager.Instance.pointsMaterial[0].SetTexture("_RainbowTex", textures[GlobalRef.Instance.Mode_FixedMulticolor.selectedItemIndex]);
        // The preview shows the chosen item's icon sprite; Color_SetPreviewImgae(Sprite) turns the
        // gradient preview off.
        Color_SetPreviewImgae(GlobalRef.Instance.Mode_FixedMulticolor.dropdownItems[GlobalRef.Instance.Mode_FixedMulticolor.selectedItemIndex].itemIcon);
        Debug.Log("UpdateTextureByDropDown(int i)");
    }

    //供内部调用函数
    private void Color_ChangeTextureByDropDown(int i, int textureIndex)
    {
        // i selects both the material slot and the pcTextureIdx entry; textureIndex must be a valid
        // index into textures.
        if (SysConfig.Instance.IsStandalone)
        {
            // In standalone mode a single TextureIndex is stored, so calls for slots 0 and 1
            // overwrite each other there. PlayerPrefs keep one ColorScheme_i key per slot.
            if (SysConfig.Instance.TextureIndex != textureIndex.ToString())
            {
                SysConfig.Instance.TextureIndex = textureIndex.ToString();
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("ColorScheme_" + i.ToString(), textureIndex);
            PlayerPrefs.SetInt("ColorMode", 0);
        }
        MeshesManager.Instance.pcTextureIdx[i] = textureIndex;
        MeshesManager.Instance.pointsMaterial[i].SetTexture("_RainbowTex", textures[textureIndex]);
        // The preview uses the dropdown's current selectedItemIndex, which is read before
        // ChangeDropdownInfo below moves the dropdown.
        Color_SetPreviewImgae(GlobalRef.Instance.Mode_FixedMulticolor.dropdownItems[GlobalRef.Instance.Mode_FixedMulticolor.selectedItemIndex].itemIcon);
        // Only slot 0 drives the dropdown display.
        if (i == 0)
        {
            GlobalRef.Instance.Mode_FixedMulticolor.ChangeDropdownInfo(textureIndex);
        }
    }

    /// <summary>
    /// Moves the dropdown display without applying a texture or saving anything.
    /// </summary>
    public void SyncDropdown(int index)
    {
        GlobalRef.Instance.Mode_FixedMulticolor.ChangeDropdownInfo(index);
    }

    #endregion

    #region  ColorModeSelector
    /// <summary>
    /// For each mode, one settings panel is shown, the others are hidden, and a shader mode is set:
    /// colour modes 0 and 1 use shader 0, mode 2 uses 1, mode 3 uses 2, and mode 4 uses 3. The
    /// notice and the ColorModeInfo label change only when ColorModeSwitchIgnore is false, and a
    /// language other than the four listed leaves them unchanged.
    /// </summary>
    public void Color_ChangeColorMode(int mode)
    {
        ColorMode = mode;
        ActiveCamMode = mode == 4;

        // Updates the legend samples for the new mode. When RenderMode is 3 or more, only the
        // debug sample is switched on.
        Color_SwitchColorSample(ColorMode);

        // Saved before the switch, so the early returns below still keep the stored value. A mode
        // outside 0–4 is saved but changes no panel.
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.ColorMode != ColorMode.ToString())
            {
                SysConfig.Instance.ColorMode = ColorMode.ToString();
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("ColorMode", ColorMode);
        }
        switch (mode)
        {
            case 0:
                // 多色域反射
                GlobalRef.Instance.Mode_FixedMulticolor.gameObject.SetActive(true);
                GlobalRef.Instance.Mode_FixedSingleColor.gameObject.SetActive(false);
                GlobalRef.Instance.Mode_CustomGradient.gameObject.SetActive(false);
                GlobalRef.Instance.Mode_CameraImage.SetActive(false);
                GlobalRef.Instance.Mode_CustomMultiType.SetActive(false);
                // Reapplies the dropdown's current texture to slot 0; that call also saves it.
                Color_ChangeTextureByDropDown(0, GlobalRef.Instance.Mode_FixedMulticolor.selectedItemIndex);
                Color_ChangeShaderMode(0);

                // Start-up check. If the selector already shows this mode, as Start arranges, the
                // method returns silently and clears the flag. If the selector differs, the flag
                // stays set and no notice is shown either. Modes 1 to 4 repeat this check.
                if (ColorModeSwitchIgnore)
                {
                    if (GlobalRef.Instance.ColorModeSelector.index == mode)
                    {
                        ColorModeSwitchIgnore = false;
                        return;
                    }
                }
                else
                {
                    switch (MultiLanguage.Instance.CurrentLanguage)
                    {
                        case MultiLanguage.PresetLanguage.Chinese:
                            Notifications("视效配置", "多色域反射模式已就绪", true);
                            GlobalRef.Instance.ColorModeInfo.text = "预设渐变色";

                            break;
                        case MultiLanguage.PresetLanguage.English:
                            Notifications("Color scheme manager", "Fixed multicolor intensity mode enabled", true);
                            GlobalRef.Instance.ColorModeInfo.text = "Preset Gradient";
                            break;
                        case MultiLanguage.PresetLanguage.Korean:
                            Notifications("시각 효과 구성", "다중 색역 반사 모드 준비 완료", true);
                            GlobalRef.Instance.ColorModeInfo.text = "프리셋 그라데"; break;
                        case MultiLanguage.PresetLanguage.Japanese:
                            Notifications("視覚効果設定", "マルチガマット反射モードが準備完了", true);
                            GlobalRef.Instance.ColorModeInfo.text = "グラデーション"; break;
                    }
                }
                break;

            case 1:
                // 单色域反射
                GlobalRef.Instance.Mode_FixedMulticolor.gameObject.SetActive(false);
                GlobalRef.Instance.Mode_FixedSingleColor.gameObject.SetActive(true);
                GlobalRef.Instance.Mode_CustomGradient.gameObject.SetActive(false);
                GlobalRef.Instance.Mode_CameraImage.SetActive(false);
                GlobalRef.Instance.Mode_CustomMultiType.SetActive(false);
                // Applies the single colour from the slider. Color_ChangePureColor also saves
                // ColorMode 1.
                Color_ChangePureColor(0);
                Color_ChangeShaderMode(0);

                if (ColorModeSwitchIgnore)
                {
                    if (GlobalRef.Instance.ColorModeSelector.index == mode)
                    {
                        ColorModeSwitchIgnore = false;
                        return;
                    }
                }
                else
                {
                    switch (MultiLanguage.Instance.CurrentLanguage)
                    {
                        case MultiLanguage.PresetLanguage.Chinese:
                            Notifications("视效配置", "单色域反射模式已就绪", true);
                            GlobalRef.Instance.ColorModeInfo.text = "预设单渐变色";
                            break;
                        case MultiLanguage.PresetLanguage.English:
                            Notifications("Color scheme manager", "Fixed solid color intensity mode enabled", true);
                            GlobalRef.Instance.ColorModeInfo.text = "Pure Mode";
                            break;
                        case MultiLanguage.PresetLanguage.Korean:
                            Notifications("시각 효과 구성", "단일 색역 반사 모드 준비 완료", true);
                            GlobalRef.Instance.ColorModeInfo.text = "단일 그라데"; break;
                        case MultiLanguage.PresetLanguage.Japanese:
                            Notifications("視覚効果設定", "単一ガマット反射モードが準備完了", true);
                            GlobalRef.Instance.ColorModeInfo.text = "単色グラデ"; break;
                    }
                }
                break;

            case 2:
                //自定义渐变
                GlobalRef.Instance.Mode_FixedMulticolor.gameObject.SetActive(false);
                GlobalRef.Instance.Mode_FixedSingleColor.gameObject.SetActive(false);
                GlobalRef.Instance.Mode_CustomGradient.gameObject.SetActive(true);
                GlobalRef.Instance.Mode_CameraImage.SetActive(false);
                GlobalRef.Instance.Mode_CustomMultiType.SetActive(false);
                // Applies the custom gradient at the custom-gradient selector's current index,
                // through ColorManager.
                ColorManager.Instance.Color_ChangeCustomGradient(GlobalRef.Instance.Mode_CustomGradient.index);
                Color_ChangeShaderMode(1);

                if (ColorModeSwitchIgnore)
                {
                    if (GlobalRef.Instance.ColorModeSelector.index == mode)
                    {
                        ColorModeSwitchIgnore = false;
                        return;
                    }
                }
                else
                {
                    switch (MultiLanguage.Instance.CurrentLanguage)
                    {
                        case MultiLanguage.PresetLanguage.Chinese:
                            Notifications("视效配置", "自由配置模式已就绪", true);
                            GlobalRef.Instance.ColorModeInfo.text = "自定义渐变色";
                            break;
                        case MultiLanguage.PresetLanguage.English:
                            Notifications("Color scheme manager", "Custom  multicolor intensity mode enabled", true);
                            GlobalRef.Instance.ColorModeInfo.text = "DIY Gradient";
                            break;
                        case MultiLanguage.PresetLanguage.Korean:
                            Notifications("시각 효과 구성", "자유 구성 모드 준비 완료", true);
                            GlobalRef.Instance.ColorModeInfo.text = "커스텀 그라데"; break;
                        case MultiLanguage.PresetLanguage.Japanese:
                            Notifications("視覚効果設定", "自由設定モードが準備完了", true);
                            GlobalRef.Instance.ColorModeInfo.text = "カスタムグラデ"; break;
                    }
                }
                break;

            case 3:
                //Multitype自定义
                GlobalRef.Instance.Mode_FixedMulticolor.gameObject.SetActive(false);
                GlobalRef.Instance.Mode_FixedSingleColor.gameObject.SetActive(false);
                GlobalRef.Instance.Mode_CustomGradient.gameObject.SetActive(false);
                GlobalRef.Instance.Mode_CameraImage.SetActive(false);
                GlobalRef.Instance.Mode_CustomMultiType.SetActive(true);
                // Mode 3 has no texture step; only shader mode 2 is set.
                Color_ChangeShaderMode(2);

                if (ColorModeSwitchIgnore)
                {
                    if (GlobalRef.Instance.ColorModeSelector.index == mode)
                    {
                        ColorModeSwitchIgnore = false;
                        return;
                    }
                }
                else
                {
                    switch (MultiLanguage.Instance.CurrentLanguage)
                    {
                        case MultiLanguage.PresetLanguage.Chinese:
                            Notifications("视效配置", "多类别单色配置模式已就绪", true);
                            GlobalRef.Instance.ColorModeInfo.text = "多类型自定义色";

                            break;
                        case MultiLanguage.PresetLanguage.English:
                            Notifications("Color scheme manager", "Multitype single color mode enabled", true);
                            GlobalRef.Instance.ColorModeInfo.text = "Custom Types";
                            break;
                        case MultiLanguage.PresetLanguage.Korean:
                            Notifications("시각 효과 구성", "다중 카테고리 단색 구성 모드 준비 완료", true);
                            GlobalRef.Instance.ColorModeInfo.text = "다중 유형 색상"; break;
                        case MultiLanguage.PresetLanguage.Japanese:
                            Notifications("視覚効果設定", "多カテゴリ単色設定モードが準備完了", true);
                            GlobalRef.Instance.ColorModeInfo.text = "マルチタイプ色"; break;
                    }
                }
                break;

            case 4:
                //相机图像模式
                GlobalRef.Instance.Mode_FixedMulticolor.gameObject.SetActive(false);
                GlobalRef.Instance.Mode_FixedSingleColor.gameObject.SetActive(false);
                GlobalRef.Instance.Mode_CustomGradient.gameObject.SetActive(false);
                GlobalRef.Instance.Mode_CameraImage.SetActive(true);
                GlobalRef.Instance.Mode_CustomMultiType.SetActive(false);
                Color_ChangeShaderMode(3);
                CamViewConfig.Instance.NoSignalFirst();

                if (ColorModeSwitchIgnore)
                {
                    if (GlobalRef.Instance.ColorModeSelector.index == mode)
                    {
                        ColorModeSwitchIgnore = false;
                        return;
                    }
                }
                else
                {
                    switch (MultiLanguage.Instance.CurrentLanguage)
                    {
                        case MultiLanguage.PresetLanguage.Chinese:
                            Notifications("视效配置", "图像同步模式已就绪", true);
                            GlobalRef.Instance.ColorModeInfo.text = "相机模式";

                            break;
                        case MultiLanguage.PresetLanguage.English:
                            Notifications("Color scheme manager", "Camera vision mode enabled", true);
                            GlobalRef.Instance.ColorModeInfo.text = "Camera Mode";
                            break;
                        case MultiLanguage.PresetLanguage.Korean:
                            Notifications("시각 효과 구성", "이미지 동기화 모드 준비 완료", true);
                            GlobalRef.Instance.ColorModeInfo.text = "카메라 모드"; break;
                        case MultiLanguage.PresetLanguage.Japanese:
                            Notifications("視覚効果設定", "画像同期モードが準備完了", true);
                            GlobalRef.Instance.ColorModeInfo.text = "カメラモード"; break;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// With NeedRecord, the current mode is saved first so that Color_ChangeToLastShaderMode can
    /// restore it. For example, with CurrentShaderMode 1, calling (4, true) makes LastShaderMode 1
    /// and gives every material the value 4.
    /// </summary>
    public void Color_ChangeShaderMode(float ShaderMode, bool NeedRecord = false)
    {
        if (NeedRecord)
        {
            LastShaderMode = CurrentShaderMode;
        }
        for (int i = 0; i < PCMaterials.Count; i++)
        {
            PCMaterials[i].SetFloat("_ColorMode", ShaderMode);
        }
        // Read back from material 0 rather than copied from ShaderMode, so it holds what the
        // material actually stores.
        CurrentShaderMode = PCMaterials[0].GetFloat("_ColorMode");
    }

    /// <summary>
    /// Leaves LastShaderMode unchanged, so calling this twice applies the same mode both times.
    /// </summary>
    public void Color_ChangeToLastShaderMode()
    {
        for (int i = 0; i < PCMaterials.Count; i++)
        {
            PCMaterials[i].SetFloat("_ColorMode", LastShaderMode);
        }
        CurrentShaderMode = PCMaterials[0].GetFloat("_ColorMode");
    }

    /// <summary>
    /// 切换小标校正数据，强度样本显示
    /// </summary>
    /// <param name="ColorMode">颜色模式</param>
    private void Color_SwitchColorSample(int ColorMode)
    {
        // From RenderMode 3 upward, only the debug sample is switched on, and the colour-mode
        // samples keep their last state.
        if (RenderMode < 3)
        {
            GlobalRef.Instance.DebugColorSample.SetActive(false);
            // Modes 0 to 2 share the gradient legend with its low and high labels; mode 3 shows
            // the type legend; mode 4 shows the camera-fusion sample; any other value changes
            // nothing.
            switch (ColorMode)
            {
                case 0:
                case 1:
                case 2:
                    GlobalRef.Instance.NormalColorSample.SetActive(true);
                    GlobalRef.Instance.TypeColorSample.SetActive(false);
                    GlobalRef.Instance.LowValue.gameObject.SetActive(true);
                    GlobalRef.Instance.HighValue.gameObject.SetActive(true);
                    GlobalRef.Instance.CamFusionSample.SetActive(false);
                    break;
                case 3:
                    GlobalRef.Instance.NormalColorSample.SetActive(false);
                    GlobalRef.Instance.TypeColorSample.SetActive(true);
                    GlobalRef.Instance.LowValue.gameObject.SetActive(false);
                    GlobalRef.Instance.HighValue.gameObject.SetActive(false);
                    GlobalRef.Instance.CamFusionSample.SetActive(false);
                    break;
                case 4:
                    GlobalRef.Instance.NormalColorSample.SetActive(false);
                    GlobalRef.Instance.TypeColorSample.SetActive(false);
                    GlobalRef.Instance.LowValue.gameObject.SetActive(false);
                    GlobalRef.Instance.HighValue.gameObject.SetActive(false);
                    GlobalRef.Instance.CamFusionSample.SetActive(true);
                    break;
            }
        }
        else
        {
            GlobalRef.Instance.DebugColorSample.SetActive(true);
        }
    }

    /// <summary>
    /// 修改颜色模式
    /// </summary>
    /// <param name="type"></param>
    public void ChangeColorModeTo(int type)
    {

        // Shows type on the selector and applies it as choosing it there does.
        GlobalRef.Instance.ColorModeSelector.index = type;
        GlobalRef.Instance.ColorModeSelector.UpdateUI();
        Color_ChangeColorMode(type);
        Debug.Log("Change Color Mode To: " + type.ToString());
    }
    #endregion

    #region 渲染方式

    /// <summary>
    /// Runs the switch in a coroutine that waits one frame before applying it.
    /// </summary>
    public void Color_ChangeRenderMode(int mode)
    {
        StartCoroutine(Color_ChangeRenderModeLater(mode));
    }
    private IEnumerator Color_ChangeRenderModeLater(int mode)
    {
        yield return null;

        // The shader mode changes only when crossing between the range group (0 to 2) and the
        // index group (3 and up). From 1 to 5, the current mode is saved and 2 is set; from 5 back
        // to 0, the saved mode is restored; from 3 to 7, nothing changes. RenderMode must still
        // hold the old value at this point.
        if (RenderMode <= 2 && mode > 2)
        {
            Color_ChangeShaderMode(2, true);
        }
        else if (RenderMode > 2 && mode <= 2)
        {
            Color_ChangeToLastShaderMode();
        }

        RenderMode = mode;
        // Range controls: the intensity limit is shown for modes 0 and 1, the distance limit for
        // mode 2.
        bool usesRangeLimit = RenderMode <= 2;

        if (usesRangeLimit)
        {
            GlobalRef.Instance.DebugColorSample.SetActive(false);
            GlobalRef.Instance.IntensityRangeLimitSlider.gameObject.SetActive(RenderMode != 2);
            GlobalRef.Instance.DistanceRangeLimitSlider.gameObject.SetActive(RenderMode == 2);
        }
        else
        {
            Color_SwitchColorSample(ColorMode);
        }


        GlobalRef.Instance.RangeLimitFrame.SetActive(usesRangeLimit);
        GlobalRef.Instance.TypeLimitFrame.SetActive(!usesRangeLimit);

        // While an index mode is active, the type-limit blocker fades in over 0.3 s and catches
        // clicks.
        GlobalRef.Instance.TypeLimitBlocker.DOFade(usesRangeLimit ? 0 : 1, 0.3f);
        GlobalRef.Instance.TypeLimitBlocker.blocksRaycasts = !usesRangeLimit;

        // Only distance mode sets _UseDistanceMode to 1 on material 0; every other mode sets 0.
        MeshesManager.Instance.pointsMaterial[0].SetFloat("_UseDistanceMode", RenderMode == 2 ? 1 : 0);


        Color_UpdateRenderModeUI();
    }

    /// <summary>
    /// Writes the render-mode name and the legend's low and high words in the current language.
    /// Modes 0 to 10 are covered; any other value, or another language, leaves the texts as they
    /// are.
    /// </summary>
    public void Color_UpdateRenderModeUI()
    {
        switch (RenderMode)
        {
            case 0://Reflectance
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        GlobalRef.Instance.RenderModeInfo.text = "反射率模式";
                        GlobalRef.Instance.LowValue.text = "低";
                        GlobalRef.Instance.HighValue.text = "高";
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        GlobalRef.Instance.RenderModeInfo.text = "Reflectance Mode";
                        GlobalRef.Instance.LowValue.text = "Low";
                        GlobalRef.Instance.HighValue.text = "High";
                        break;
                    case MultiLanguage.PresetLanguage.Japanese:
                        GlobalRef.Instance.RenderModeInfo.text = "反射率モード";
                        GlobalRef.Instance.LowValue.text = "低";
                        GlobalRef.Instance.HighValue.text = "高";
                        break;
                    case MultiLanguage.PresetLanguage.Korean:
                        GlobalRef.Instance.RenderModeInfo.text = "반사율 모드";
                        GlobalRef.Instance.LowValue.text = "낮음";
                        GlobalRef.Instance.HighValue.text = "높음";
                        break;
                }
                break;

            case 1://Intensity
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        GlobalRef.Instance.RenderModeInfo.text = "强度模式";
                        GlobalRef.Instance.LowValue.text = "低";
                        GlobalRef.Instance.HighValue.text = "高";
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        GlobalRef.Instance.RenderModeInfo.text = "Intensity Mode";
                        GlobalRef.Instance.LowValue.text = "Low";
                        GlobalRef.Instance.HighValue.text = "High";
                        break;
                    case MultiLanguage.PresetLanguage.Japanese:
                        GlobalRef.Instance.RenderModeInfo.text = "強度モード";
                        GlobalRef.Instance.LowValue.text = "低";
                        GlobalRef.Instance.HighValue.text = "高";
                        break;
                    case MultiLanguage.PresetLanguage.Korean:
                        GlobalRef.Instance.RenderModeInfo.text = "강도 모드";
                        GlobalRef.Instance.LowValue.text = "낮음";
                        GlobalRef.Instance.HighValue.text = "높음";
                        break;
                }
                break;

            case 2://Distance
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        GlobalRef.Instance.RenderModeInfo.text = "距离模式";
                        GlobalRef.Instance.LowValue.text = "近";
                        GlobalRef.Instance.HighValue.text = "远";
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        GlobalRef.Instance.RenderModeInfo.text = "Distance Mode";
                        GlobalRef.Instance.LowValue.text = "Near";
                        GlobalRef.Instance.HighValue.text = "Far";
                        break;
                    case MultiLanguage.PresetLanguage.Japanese:
                        GlobalRef.Instance.RenderModeInfo.text = "距離モード";
                        GlobalRef.Instance.LowValue.text = "近";
                        GlobalRef.Instance.HighValue.text = "遠";
                        break;
                    case MultiLanguage.PresetLanguage.Korean:
                        GlobalRef.Instance.RenderModeInfo.text = "거리 모드";
                        GlobalRef.Instance.LowValue.text = "가까움";
                        GlobalRef.Instance.HighValue.text = "멀리";
                        break;
                }
                break;

            case 3://Channel
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        GlobalRef.Instance.RenderModeInfo.text = "信道模式";
                        GlobalRef.Instance.LowValue.text = "小";
                        GlobalRef.Instance.HighValue.text = "大";
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        GlobalRef.Instance.RenderModeInfo.text = "Channel";
                        GlobalRef.Instance.LowValue.text = "Small";
                        GlobalRef.Instance.HighValue.text = "Big";
                        break;
                    case MultiLanguage.PresetLanguage.Japanese:
                        GlobalRef.Instance.RenderModeInfo.text = "チャンネルモード";
                        GlobalRef.Instance.LowValue.text = "小";
                        GlobalRef.Instance.HighValue.text = "大";
                        break;
                    case MultiLanguage.PresetLanguage.Korean:
                        GlobalRef.Instance.RenderModeInfo.text = "채널 모드";
                        GlobalRef.Instance.LowValue.text = "작음";
                        GlobalRef.Instance.HighValue.text = "큼";
                        break;
                }
                break;

            case 4://Scanline
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        GlobalRef.Instance.RenderModeInfo.text = "扫描线模式";
                        GlobalRef.Instance.LowValue.text = "小";
                        GlobalRef.Instance.HighValue.text = "大";
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        GlobalRef.Instance.RenderModeInfo.text = "Scanline";
                        GlobalRef.Instance.LowValue.text = "Small";
                        GlobalRef.Instance.HighValue.text = "Big";
                        break;
                    case MultiLanguage.PresetLanguage.Japanese:
                        GlobalRef.Instance.RenderModeInfo.text = "スキャンラインモード";
                        GlobalRef.Instance.LowValue.text = "小";
                        GlobalRef.Instance.HighValue.text = "大";
                        break;
                    case MultiLanguage.PresetLanguage.Korean:
                        GlobalRef.Instance.RenderModeInfo.text = "스캔라인 모드";
                        GlobalRef.Instance.LowValue.text = "작음";
                        GlobalRef.Instance.HighValue.text = "큼";
                        break;
                }
                break;

            case 5://Index
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        GlobalRef.Instance.RenderModeInfo.text = "线内序列模式";
                        GlobalRef.Instance.LowValue.text = "小";
                        GlobalRef.Instance.HighValue.text = "大";
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        GlobalRef.Instance.RenderModeInfo.text = "Index";
                        GlobalRef.Instance.LowValue.text = "Small";
                        GlobalRef.Instance.HighValue.text = "Big";
                        break;
                    case MultiLanguage.PresetLanguage.Japanese:
                        GlobalRef.Instance.RenderModeInfo.text = "ライン内シーケンスモード";
                        GlobalRef.Instance.LowValue.text = "小";
                        GlobalRef.Instance.HighValue.text = "大";
                        break;
                    case MultiLanguage.PresetLanguage.Korean:
                        GlobalRef.Instance.RenderModeInfo.text = "라인 내 시퀀스 모드";
                        GlobalRef.Instance.LowValue.text = "작음";
                        GlobalRef.Instance.HighValue.text = "큼";
                        break;
                }
                break;

            case 6://ROI
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        GlobalRef.Instance.RenderModeInfo.text = "兴趣区域模式";
                        GlobalRef.Instance.LowValue.text = "小";
                        GlobalRef.Instance.HighValue.text = "大";
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        GlobalRef.Instance.RenderModeInfo.text = "ROI";
                        GlobalRef.Instance.LowValue.text = "Small";
                        GlobalRef.Instance.HighValue.text = "Big";
                        break;
                    case MultiLanguage.PresetLanguage.Japanese:
                        GlobalRef.Instance.RenderModeInfo.text = "関心領域モード";
                        GlobalRef.Instance.LowValue.text = "小";
                        GlobalRef.Instance.HighValue.text = "大";
                        break;
                    case MultiLanguage.PresetLanguage.Korean:
                        GlobalRef.Instance.RenderModeInfo.text = "관심 영역 모드";
                        GlobalRef.Instance.LowValue.text = "작음";
                        GlobalRef.Instance.HighValue.text = "큼";
                        break;
                }
                break;
            case 7://PlaneIndex
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        GlobalRef.Instance.RenderModeInfo.text = "镜面序号模式";
                        GlobalRef.Instance.LowValue.text = "小";
                        GlobalRef.Instance.HighValue.text = "大";
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        GlobalRef.Instance.RenderModeInfo.text = "Facet";
                        GlobalRef.Instance.LowValue.text = "Small";
                        GlobalRef.Instance.HighValue.text = "Big";
                        break;
                    case MultiLanguage.PresetLanguage.Japanese:
                        GlobalRef.Instance.RenderModeInfo.text = "ミラー番号モード";
                        GlobalRef.Instance.LowValue.text = "小";
                        GlobalRef.Instance.HighValue.text = "大";
                        break;
                    case MultiLanguage.PresetLanguage.Korean:
                        GlobalRef.Instance.RenderModeInfo.text = "거울 번호 모드";
                        GlobalRef.Instance.LowValue.text = "작음";
                        GlobalRef.Instance.HighValue.text = "큼";
                        break;
                }
                break;
            case 8://FrameIndex
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        GlobalRef.Instance.RenderModeInfo.text = "整体顺序模式";
                        GlobalRef.Instance.LowValue.text = "小";
                        GlobalRef.Instance.HighValue.text = "大";
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        GlobalRef.Instance.RenderModeInfo.text = "Entire Sequence";
                        GlobalRef.Instance.LowValue.text = "Small";
                        GlobalRef.Instance.HighValue.text = "Big";
                        break;
                    case MultiLanguage.PresetLanguage.Japanese:
                        GlobalRef.Instance.RenderModeInfo.text = "全体順序モード";
                        GlobalRef.Instance.LowValue.text = "小";
                        GlobalRef.Instance.HighValue.text = "大";
                        break;
                    case MultiLanguage.PresetLanguage.Korean:
                        GlobalRef.Instance.RenderModeInfo.text = "전체 순서 모드";
                        GlobalRef.Instance.LowValue.text = "작음";
                        GlobalRef.Instance.HighValue.text = "큼";
                        break;
                }
                break;
            case 9://InlineIndex
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        GlobalRef.Instance.RenderModeInfo.text = "行内顺序模式";
                        GlobalRef.Instance.LowValue.text = "小";
                        GlobalRef.Instance.HighValue.text = "大";
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        GlobalRef.Instance.RenderModeInfo.text = "Scanline Sequence";
                        GlobalRef.Instance.LowValue.text = "Small";
                        GlobalRef.Instance.HighValue.text = "Big";
                        break;
                    case MultiLanguage.PresetLanguage.Japanese:
                        GlobalRef.Instance.RenderModeInfo.text = "行内順序モード";
                        GlobalRef.Instance.LowValue.text = "小";
                        GlobalRef.Instance.HighValue.text = "大";
                        break;
                    case MultiLanguage.PresetLanguage.Korean:
                        GlobalRef.Instance.RenderModeInfo.text = "행 내 순서 모드";
                        GlobalRef.Instance.LowValue.text = "작음";
                        GlobalRef.Instance.HighValue.text = "큼";
                        break;
                }
                break;

            case 10://AxialDirection
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        GlobalRef.Instance.RenderModeInfo.text = "轴向顺序模式";
                        GlobalRef.Instance.LowValue.text = "小";
                        GlobalRef.Instance.HighValue.text = "大";
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        GlobalRef.Instance.RenderModeInfo.text = "Axial Direction";
                        GlobalRef.Instance.LowValue.text = "Small";
                        GlobalRef.Instance.HighValue.text = "Big";
                        break;
                    case MultiLanguage.PresetLanguage.Japanese:
                        GlobalRef.Instance.RenderModeInfo.text = "軸方向順序モード";
                        GlobalRef.Instance.LowValue.text = "小";
                        GlobalRef.Instance.HighValue.text = "大";
                        break;
                    case MultiLanguage.PresetLanguage.Korean:
                        GlobalRef.Instance.RenderModeInfo.text = "축 방향 순서 모드";
                        GlobalRef.Instance.LowValue.text = "작음";
                        GlobalRef.Instance.HighValue.text = "큼";
                        break;
                }
                break;


        }
    }
    #endregion

    #region 标注相关

    /// <summary>
    /// 滚动条修改，点云像素大小
    /// </summary>
    public void Color_ChangePixelSize()
    {
        // Applies the slider's size to mesh slot 0 on each change. Saving is left to
        // EndDrag_ChangePixelSize, so the config file is not rewritten during a drag.
        if (!UpdateUIOnly)
        {
            MeshesManager.Instance.SetPCSize(0, GlobalRef.Instance.PixelSizeSlider.mainSlider.value);
            UpdateUIOnly = false;
        }
    }
    /// <summary>
    /// The comparison uses two-decimal text, so a change below 0.005 does not rewrite the config.
    /// For example, a stored "3.00" and a value of 3.004 count as equal.
    /// </summary>
    public void EndDrag_ChangePixelSize()
    {
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.PixelSize != GlobalRef.Instance.PixelSizeSlider.mainSlider.value.ToString("F2"))
            {
                SysConfig.Instance.PixelSize = GlobalRef.Instance.PixelSizeSlider.mainSlider.value.ToString("F2");
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetFloat("PixelSize", GlobalRef.Instance.PixelSizeSlider.mainSlider.value);
        }
    }

    /// <summary>
    /// 修改单色
    /// </summary>
    /// <param name="i"></param>
    public void Color_ChangePureColor(int i)
    {
        // i only selects the PlayerPrefs key; the texture always goes to material 0. ColorMode 1
        // is saved as well, because a single colour belongs to mode 1.
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.ColorMode != "1")
            {
                SysConfig.Instance.ColorMode = "1";
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("ColorMode", 1);
            PlayerPrefs.SetInt("PureColorScheme_" + i.ToString(), (int)GlobalRef.Instance.Mode_FixedSingleColor.value);
        }

        // The slider's float value is truncated to index PureColors; for example, 4.8 picks entry
        // 4.
        MeshesManager.Instance.pointsMaterial[0].SetTexture("_RainbowTex", PureColors[(int)GlobalRef.Instance.Mode_FixedSingleColor.value]);
        // The handle's gradient offset runs from 1 at value 0 to -1 at value 29; for example, 14.5
        // gives 0.
        GlobalRef.Instance.Mode_FixedSingleColor.handleRect.GetChild(0).GetComponent<Michsky.UI.ModernUIPack.UIGradient>().Offset = 1 - (GlobalRef.Instance.Mode_FixedSingleColor.value / 29) * 2;
        // The sprite rectangle is fixed at 128 by 8 pixels from the texture corner, so each
        // PureColors texture needs at least that size.
        Sprite newSprite = Sprite.Create(PureColors[(int)GlobalRef.Instance.Mode_FixedSingleColor.value], new Rect(0, 0, 128, 8), new Vector2(0.5f, 0.5f));
        Color_SetPreviewImgae(newSprite);
    }

    /// <summary>
    /// Sets all eleven type flags and the master flag to one value, shows or hides the box root,
    /// and sets each legend colour's alpha to 1 or 0.2 while keeping its RGB.
    /// </summary>
    public void Color_SwitchBoundingBox(bool OnOff)
    {
        BBoxOn_Type0 = BBoxOn_Type1 = BBoxOn_Type2 = BBoxOn_Type3 = BBoxOn_Type4 = BBoxOn_Type5 =
             BBoxOn_Type6 = BBoxOn_Type7 = BBoxOn_Type8 = BBoxOn_Type9 = BBoxOn_Type10 = bool_EnableBoundingBoxes = OnOff;

        BoundingBoxesManager.Instance.root.SetActive(bool_EnableBoundingBoxes);

        ColorManager.Instance.ColorType0.color = new Color(ColorManager.Instance.ColorType0.color.r, ColorManager.Instance.ColorType0.color.g, ColorManager.Instance.ColorType0.color.b,
            bool_EnableBoundingBoxes ? 1 : 0.2f);
        ColorManager.Instance.ColorType1.color = new Color(ColorManager.Instance.ColorType1.color.r, ColorManager.Instance.ColorType1.color.g, ColorManager.Instance.ColorType1.color.b,
            bool_EnableBoundingBoxes ? 1 : 0.2f);
        ColorManager.Instance.ColorType2.color = new Color(ColorManager.Instance.ColorType2.color.r, ColorManager.Instance.ColorType2.color.g, ColorManager.Instance.ColorType2.color.b,
            bool_EnableBoundingBoxes ? 1 : 0.2f);
        ColorManager.Instance.ColorType3.color = new Color(ColorManager.Instance.ColorType3.color.r, ColorManager.Instance.ColorType3.color.g, ColorManager.Instance.ColorType3.color.b,
            bool_EnableBoundingBoxes ? 1 : 0.2f);
        ColorManager.Instance.ColorType4.color = new Color(ColorManager.Instance.ColorType4.color.r, ColorManager.Instance.ColorType4.color.g, ColorManager.Instance.ColorType4.color.b,
            bool_EnableBoundingBoxes ? 1 : 0.2f);
        ColorManager.Instance.ColorType5.color = new Color(ColorManager.Instance.ColorType5.color.r, ColorManager.Instance.ColorType5.color.g, ColorManager.Instance.ColorType5.color.b,
            bool_EnableBoundingBoxes ? 1 : 0.2f);
        ColorManager.Instance.ColorType6.color = new Color(ColorManager.Instance.ColorType6.color.r, ColorManager.Instance.ColorType6.color.g, ColorManager.Instance.ColorType6.color.b,
            bool_EnableBoundingBoxes ? 1 : 0.2f);
        ColorManager.Instance.ColorType7.color = new Color(ColorManager.Instance.ColorType7.color.r, ColorManager.Instance.ColorType7.color.g, ColorManager.Instance.ColorType7.color.b,
          bool_EnableBoundingBoxes ? 1 : 0.2f);
        ColorManager.Instance.ColorType8.color = new Color(ColorManager.Instance.ColorType8.color.r, ColorManager.Instance.ColorType8.color.g, ColorManager.Instance.ColorType8.color.b,
          bool_EnableBoundingBoxes ? 1 : 0.2f);
        ColorManager.Instance.ColorType9.color = new Color(ColorManager.Instance.ColorType9.color.r, ColorManager.Instance.ColorType9.color.g, ColorManager.Instance.ColorType9.color.b,
         bool_EnableBoundingBoxes ? 1 : 0.2f);
        ColorManager.Instance.ColorType10.color = new Color(ColorManager.Instance.ColorType10.color.r, ColorManager.Instance.ColorType10.color.g, ColorManager.Instance.ColorType10.color.b,
               bool_EnableBoundingBoxes ? 1 : 0.2f);
    }

    public void Color_SwitchBoundingBox(int type)
    {
        // Acts only while the right mouse button is held; without it, the call changes nothing.
        // Types outside 0 to 10 are ignored, and the master flag and box root are left unchanged.
        if (Input.GetMouseButton(1))
        {
            switch (type)
            {
                case 0:
                    BBoxOn_Type0 = !BBoxOn_Type0;
                    ColorManager.Instance.ColorType0.color = new Color(ColorManager.Instance.ColorType0.color.r, ColorManager.Instance.ColorType0.color.g, ColorManager.Instance.ColorType0.color.b,
                        BBoxOn_Type0 ? 1 : 0.2f);
                    break;
                case 1:
                    BBoxOn_Type1 = !BBoxOn_Type1;
                    ColorManager.Instance.ColorType1.color = new Color(ColorManager.Instance.ColorType1.color.r, ColorManager.Instance.ColorType1.color.g, ColorManager.Instance.ColorType1.color.b,
                       BBoxOn_Type1 ? 1 : 0.2f);
                    break;
                case 2:
                    BBoxOn_Type2 = !BBoxOn_Type2;
                    ColorManager.Instance.ColorType2.color = new Color(ColorManager.Instance.ColorType2.color.r, ColorManager.Instance.ColorType2.color.g, ColorManager.Instance.ColorType2.color.b,
                        BBoxOn_Type2 ? 1 : 0.2f);
                    break;
                case 3:
                    BBoxOn_Type3 = !BBoxOn_Type3;
                    ColorManager.Instance.ColorType3.color = new Color(ColorManager.Instance.ColorType3.color.r, ColorManager.Instance.ColorType3.color.g, ColorManager.Instance.ColorType3.color.b,
                       BBoxOn_Type3 ? 1 : 0.2f);
                    break;
                case 4:
                    BBoxOn_Type4 = !BBoxOn_Type4;
                    ColorManager.Instance.ColorType4.color = new Color(ColorManager.Instance.ColorType4.color.r, ColorManager.Instance.ColorType4.color.g, ColorManager.Instance.ColorType4.color.b,
                        BBoxOn_Type4 ? 1 : 0.2f);
                    break;
                case 5:
                    BBoxOn_Type5 = !BBoxOn_Type5;
                    ColorManager.Instance.ColorType5.color = new Color(ColorManager.Instance.ColorType5.color.r, ColorManager.Instance.ColorType5.color.g, ColorManager.Instance.ColorType5.color.b,
                       BBoxOn_Type5 ? 1 : 0.2f);
                    break;
                case 6:
                    BBoxOn_Type6 = !BBoxOn_Type6;
                    ColorManager.Instance.ColorType6.color = new Color(ColorManager.Instance.ColorType6.color.r, ColorManager.Instance.ColorType6.color.g, ColorManager.Instance.ColorType6.color.b,
                        BBoxOn_Type6 ? 1 : 0.2f);
                    break;
                case 7:
                    BBoxOn_Type7 = !BBoxOn_Type7;
                    ColorManager.Instance.ColorType7.color = new Color(ColorManager.Instance.ColorType7.color.r, ColorManager.Instance.ColorType7.color.g, ColorManager.Instance.ColorType7.color.b,
                      BBoxOn_Type7 ? 1 : 0.2f);
                    break;
                case 8:
                    BBoxOn_Type8 = !BBoxOn_Type8;
                    ColorManager.Instance.ColorType8.color = new Color(ColorManager.Instance.ColorType8.color.r, ColorManager.Instance.ColorType8.color.g, ColorManager.Instance.ColorType8.color.b,
                       BBoxOn_Type8 ? 1 : 0.2f);
                    break;
                case 9:
                    BBoxOn_Type9 = !BBoxOn_Type9;
                    ColorManager.Instance.ColorType9.color = new Color(ColorManager.Instance.ColorType9.color.r, ColorManager.Instance.ColorType9.color.g, ColorManager.Instance.ColorType9.color.b,
                        BBoxOn_Type9 ? 1 : 0.2f);
                    break;
                case 10:
                    BBoxOn_Type10 = !BBoxOn_Type10;
                    ColorManager.Instance.ColorType10.color = new Color(ColorManager.Instance.ColorType10.color.r, ColorManager.Instance.ColorType10.color.g, ColorManager.Instance.ColorType10.color.b,
                        BBoxOn_Type10 ? 1 : 0.2f);
                    break;
            }
        }
    }

    /// <summary>
    /// ImagesLeft and ImagesRight step the slot 0 gradient one index back or forward.
    /// </summary>
    public void ImagesLeft()
    {
        RainbowChange(0, -1);
    }

    public void ImagesRight()
    {
        RainbowChange(0, 1);
    }

    /// <summary>
    /// 按照索引位置改变彩虹渐变图,部分参数配置
    /// </summary>
    /// <param name="i"></param>
    public void RainbowChange(int i, int diff)
    {
        // For example, with 12 textures, index 11 plus 1 stays 11 and index 0 minus 1 stays 0. The
        // clamped index is then applied and saved.
        int idx = MeshesManager.Instance.pcTextureIdx[i] + diff;
        idx = Mathf.Clamp(idx, 0, textures.Length - 1);
        Color_ChangeTextureByDropDown(i, idx);
    }

    /// <summary>
    /// Like the private Color_ChangeTextureByDropDown, but in standalone mode it also forces
    /// ColorMode to "0", rewriting the config when either value differs. For slot 0 it shows the
    /// texture on ColorSchemeImage instead of moving the dropdown.
    /// </summary>
    private void UpdateTexture(int i, int textureIndex)
    {
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.ColorMode != "0" || SysConfig.Instance.TextureIndex != textureIndex.ToString())
            {
                SysConfig.Instance.ColorMode = "0";
                SysConfig.Instance.TextureIndex = textureIndex.ToString();
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("ColorMode", 0);
            PlayerPrefs.SetInt("ColorScheme_" + i.ToString(), textureIndex);
        }
        MeshesManager.Instance.pcTextureIdx[i] = textureIndex;
        MeshesManager.Instance.pointsMaterial[i].SetTexture("_RainbowTex", textures[textureIndex]);

        if (i == 0)
        {
            ColorSchemeImage.texture = textures[textureIndex];
        }
    }
    #endregion

    #region Render Graphic

    /// <summary>
    /// These slider handlers only store the value; nothing is saved.
    /// </summary>
    public void Color_SetBBoxWireframeHDR(SliderManager SM)
    {
        BBoxWireframeHDR = SM.mainSlider.value;
    }
    public void Color_SetUntrackedBBoxHDR(SliderManager SM)
    {
        UntrackedBBoxHDR = SM.mainSlider.value;
    }
    /// <summary>
    /// Tracks the value during a drag. The parameterless overload below saves it.
    /// </summary>
    public void Color_SetBGIntensity(SliderManager SM)
    {
        BackGroundColorIntensity = SM.mainSlider.value;
    }
    /// <summary>
    /// Writes three decimals to the config on every call, without comparing first.
    /// </summary>
    public void Color_SetBGIntensity()
    {
        if (SysConfig.Instance.IsStandalone)
        {
            SysConfig.Instance.BGIntensity = BackGroundColorIntensity.ToString("F3");
            SysConfig.Instance.RewriteConfig();
        }
        else
        {
            PlayerPrefs.SetFloat("BGIntensity", BackGroundColorIntensity);
        }
    }
    /// <summary>
    /// Shows the fallback indicator when material 0 reports a nonzero _IsFallBack. With no
    /// materials, nothing changes.
    /// </summary>
    public void Color_CheckShaderState()
    {
        if (MeshesManager.Instance.pointsMaterial.Count > 0)
        {
            GlobalRef.Instance.FallBackShader.SetActive(MeshesManager.Instance.pointsMaterial[0].GetInt("_IsFallBack") != 0);
        }
    }

    /// <summary>
    /// 根据上限强度设置加载滑块
    /// </summary>
    /// <param name="SM"></param>
    public void Color_SetRangeLimit(SliderManager SM)
    {
        // Snaps the slider to fixed limits: below 800 becomes 256, above 3000 and below 5000
        // becomes 4096, above 60000 becomes 65536. Other values stay; for example, 4200 becomes
        // 4096 while 1200 and 5000 are kept.
        int LimitV = (int)SM.mainSlider.value;
        if (LimitV < 800)
            SM.mainSlider.value = LimitV = 256;
        else if (LimitV > 3000 && LimitV < 5000)
            SM.mainSlider.value = LimitV = 4096;
        else if (LimitV > 60000)
            SM.mainSlider.value = LimitV = 65536;

        GlobalRef.Instance.IntensityRangeLimitValue.text = LimitV.ToString("F0");
        // The limit is copied to the point cloud, the intensity readout and the filter's range
        // slider bounds and label, so all of them share the same maximum.
        PointCloud.Instance.IntensityUpperLimit = LimitV;
        ShowIntensityValue.Instance.MaxValue = LimitV;
        PointCloudFilter.Instance.IntensityRangeSlider.maxValue = PointCloud.Instance.IntensityUpperLimit;
        PointCloudFilter.Instance.IntensityRangeSlider.maxSlider.maxValue = PointCloud.Instance.IntensityUpperLimit;
        PointCloudFilter.Instance.IntensityRangeSlider.minSlider.maxValue = PointCloud.Instance.IntensityUpperLimit;
        PointCloudFilter.Instance.IntensityRangeMax.text = PointCloud.Instance.IntensityUpperLimit.ToString("D");
        PointCloudFilter.Instance.IntensityRange.max = PointCloud.Instance.IntensityUpperLimit;
        UDPClient.Instance.lidarAMsg.pa.upperLimit = 0;
    }

    /// <summary>
    /// 根据上限强度设置加载输入框
    /// </summary>
    /// <param name="IF"></param>
    public void Color_SetRangeLimit(TMP_InputField IF)
    {
        // int.Parse throws on text that is not a whole number. No snapping is done and nothing is
        // saved here.
        int LimitV = int.Parse(IF.text);
        GlobalRef.Instance.IntensityRangeLimitSlider.mainSlider.value = LimitV;
        PointCloud.Instance.IntensityUpperLimit = LimitV;
        ShowIntensityValue.Instance.MaxValue = LimitV;
        PointCloudFilter.Instance.IntensityRangeSlider.maxValue = PointCloud.Instance.IntensityUpperLimit;
        PointCloudFilter.Instance.IntensityRangeSlider.maxSlider.maxValue = PointCloud.Instance.IntensityUpperLimit;
        PointCloudFilter.Instance.IntensityRangeSlider.minSlider.maxValue = PointCloud.Instance.IntensityUpperLimit;
        PointCloudFilter.Instance.IntensityRangeMax.text = PointCloud.Instance.IntensityUpperLimit.ToString("D");
        PointCloudFilter.Instance.IntensityRange.max = PointCloud.Instance.IntensityUpperLimit;

    }

    /// <summary>
    /// 强度界限修改，点云强度范围
    /// </summary>
    public void Color_SetRangeLimit()
    {
        // Saves the current IntensityUpperLimit, rewriting the config on every call in standalone
        // mode.
        if (SysConfig.Instance.IsStandalone)
        {
            SysConfig.Instance.IntensityRangeLimit = PointCloud.Instance.IntensityUpperLimit.ToString();
            SysConfig.Instance.RewriteConfig();
        }
        else
        {
            PlayerPrefs.SetFloat("IntensityRangeLimit", PointCloud.Instance.IntensityUpperLimit);
        }




    }

    /// <summary>
    /// Applies the distance on each slider change without saving. The label shows one decimal.
    /// </summary>
    public void Color_SetDistanceLimit(SliderManager SM)
    {
        float LimitV = SM.mainSlider.value;
        GlobalRef.Instance.DistanceRangeLimitValue.text = LimitV.ToString("F1");
        PointCloud.Instance.RepeatDistance = GlobalRef.Instance.DistanceRangeLimitSlider.mainSlider.value;
        MeshesManager.Instance.pointsMaterial[0].SetFloat("_RepeatDistance", PointCloud.Instance.RepeatDistance);

    }

    public void Color_SetDistanceLimit(TMP_InputField IF)
    {
        // float.Parse throws on non-numeric text. The value goes to the slider first, then the
        // parameterless overload applies and saves it.
        float LimitV = float.Parse(IF.text);
        GlobalRef.Instance.DistanceRangeLimitSlider.mainSlider.value = LimitV;
        Color_SetDistanceLimit();
    }

    /// <summary>
    /// 底层数值赋值，点云距离采色跨度
    /// </summary>
    public void Color_SetDistanceLimit()
    {
        // RepeatDistance feeds _RepeatDistance on material 0, and the same value is saved
        // unrounded.
        PointCloud.Instance.RepeatDistance = GlobalRef.Instance.DistanceRangeLimitSlider.mainSlider.value;
        MeshesManager.Instance.pointsMaterial[0].SetFloat("_RepeatDistance", PointCloud.Instance.RepeatDistance);

        if (SysConfig.Instance.IsStandalone)
        {
            SysConfig.Instance.DistanceRangeLimit = PointCloud.Instance.RepeatDistance.ToString();
            SysConfig.Instance.RewriteConfig();
        }
        else
        {
            PlayerPrefs.SetFloat("DistanceRangeLimit", PointCloud.Instance.RepeatDistance);
        }
    }

    /// <summary>
    /// 设置自定义渐变换图
    /// </summary>
    public void Color_SetPreviewImgae(Gradient gradient)
    {
        // The gradient and sprite previews are exclusive: this overload enables the UIGradient and
        // clears the sprite.
        GlobalRef.Instance.ShowColorSettingButton.GetComponent<Michsky.UI.ModernUIPack.UIGradient>().EffectGradient = gradient;
        GlobalRef.Instance.ShowColorSettingButton.GetComponent<Michsky.UI.ModernUIPack.UIGradient>().enabled = true;
        GlobalRef.Instance.ShowColorSettingButton.sprite = null;
    }

    /// <summary>
    /// 设置纯色渐变图
    /// </summary>
    /// <param name="sprite"></param>
    public void Color_SetPreviewImgae(Sprite sprite)
    {
        // Sprite preview: sets the sprite and disables the gradient effect.
        GlobalRef.Instance.ShowColorSettingButton.sprite = sprite;
        GlobalRef.Instance.ShowColorSettingButton.GetComponent<Michsky.UI.ModernUIPack.UIGradient>().enabled = false;
    }

    #endregion

    #endregion

    #region 网络设置

    #region  网络地址和参数配置
    /// <summary>
    /// 修改点云ip地址
    /// </summary>
    public void Net_PointCloudIP()
    {
        // WebSocket path. It acts only when the field is not blank, WebSocket_Default is not
        // connected, start-up is over and the address actually differs. The new address then goes
        // to the UDP client, WebSocket_Default and the secondary field.
        if (isWebSocketConnectLidar && !string.IsNullOrWhiteSpace(GlobalRef.Instance.LiDARIPInputField.text) && !GlobalRef.Instance.WebSocket_Default.connected && !DataInitialization && GlobalRef.Instance.WebSocket_Default.ip != GlobalRef.Instance.LiDARIPInputField.text)
        {
            UDPClient.Instance.lidarAMsg.LidarIP = GlobalRef.Instance.WebSocket_Default.ip = GlobalRef.Instance.LiDARIPInputField_Secondary.text = GlobalRef.Instance.LiDARIPInputField.text;
            if (GlobalRef.Instance.WebSocket_Default.connected && GlobalRef.Instance.WebSocket_Default.EnableNetSource) GlobalRef.Instance.WebSocket_Default.Reconnect();

            if (SysConfig.Instance.IsStandalone)
            {
                if (SysConfig.Instance.RecordIP != GlobalRef.Instance.LiDARIPInputField.text)
                {
                    SysConfig.Instance.RecordIP = GlobalRef.Instance.LiDARIPInputField.text;
                    SysConfig.Instance.RewriteConfig();
                }
            }
            else
            {
                PlayerPrefs.SetString("LockValue_PointCloudIP", GlobalRef.Instance.LiDARIPInputField.text);
            }
            Debug.Log("PointCloud ip update to: " + GlobalRef.Instance.WebSocket_Default.ip);
            Notifications("网络配置", "点云网络IP地址已配置为 " + GlobalRef.Instance.LiDARIPInputField.text,
                "Network", "The IP address of point cloud source has been set to " + GlobalRef.Instance.LiDARIPInputField.text,
                "네트워크 구성", "포인트 클라우드 네트워크 IP 주소가 " + GlobalRef.Instance.LiDARIPInputField.text + "로 구성되었습니다",
                "ネットワーク設定", "点群ネットワークIPアドレスが" + GlobalRef.Instance.LiDARIPInputField.text + "に設定されました", true);
        }
        // UDP path. It makes the same checks, but tests canRecvMsg and the UDP client's address
        // instead, and leaves WebSocket_Default.ip unchanged. The isWebSocketConnectLidar tests
        // make the two paths exclusive.
        if (!isWebSocketConnectLidar && !string.IsNullOrWhiteSpace(GlobalRef.Instance.LiDARIPInputField.text) && !UDPClient.Instance.lidarAMsg.canRecvMsg && !DataInitialization && UDPClient.Instance.lidarAMsg.LidarIP != GlobalRef.Instance.LiDARIPInputField.text)
        {
            UDPClient.Instance.lidarAMsg.LidarIP = GlobalRef.Instance.LiDARIPInputField_Secondary.text = GlobalRef.Instance.LiDARIPInputField.text;
            if (SysConfig.Instance.IsStandalone)
            {
                if (SysConfig.Instance.RecordIP != GlobalRef.Instance.LiDARIPInputField.text)
                {
                    SysConfig.Instance.RecordIP = GlobalRef.Instance.LiDARIPInputField.text;
                    SysConfig.Instance.RewriteConfig();
                }
            }
            else
            {
                PlayerPrefs.SetString("LockValue_PointCloudIP", GlobalRef.Instance.LiDARIPInputField.text);
            }
            Debug.Log("PointCloud ip update to: " + UDPClient.Instance.lidarAMsg.LidarIP);
            Notifications("网络配置", "点云网络IP地址已配置为 " + GlobalRef.Instance.LiDARIPInputField.text,
                "Network", "The IP address of point cloud source has been set to " + GlobalRef.Instance.LiDARIPInputField.text,
                "네트워크 구성", "포인트 클라우드 네트워크 IP 주소가 " + GlobalRef.Instance.LiDARIPInputField.text + "로 구성되었습니다",
                "ネットワーク設定", "点群ネットワークIPアドレスが" + GlobalRef.Instance.LiDARIPInputField.text + "に設定されました", true);
        }
    }
    
    
    /// <summary>
    /// Secondary-field handler with no blank, connection or start-up checks. It copies the text
    /// into the primary field and both sources, then saves.
    /// </summary>
    public void Net_PointCloudIP_Secondary()
    {
        UDPClient.Instance.lidarAMsg.LidarIP = GlobalRef.Instance.WebSocket_Default.ip = GlobalRef.Instance.LiDARIPInputField.text = GlobalRef.Instance.LiDARIPInputField_Secondary.text;

        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.RecordIP != GlobalRef.Instance.LiDARIPInputField.text)
            {
                SysConfig.Instance.RecordIP = GlobalRef.Instance.LiDARIPInputField.text;
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetString("LockValue_PointCloudIP", GlobalRef.Instance.LiDARIPInputField.text);
        }
    }

    /// <summary>
    /// Same as the overload above for a given string; the secondary field's text is left as it is.
    /// </summary>
    public void Net_PointCloudIP_Secondary(string IP)
    {
        UDPClient.Instance.lidarAMsg.LidarIP = GlobalRef.Instance.WebSocket_Default.ip = GlobalRef.Instance.LiDARIPInputField.text = IP;

        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.RecordIP != GlobalRef.Instance.LiDARIPInputField.text)
            {
                SysConfig.Instance.RecordIP = GlobalRef.Instance.LiDARIPInputField.text;
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetString("LockValue_PointCloudIP", GlobalRef.Instance.LiDARIPInputField.text);
        }
    }

    /// <summary>
    /// 修改点云端口地址
    /// </summary>
    public void Net_PointCloudPort()
    {
        // WebSocket path for the port, with the same four conditions as the IP handler.
        if (isWebSocketConnectLidar && !string.IsNullOrWhiteSpace(GlobalRef.Instance.LiDARPortInputField.text) && !GlobalRef.Instance.WebSocket_Default.connected && !DataInitialization && GlobalRef.Instance.WebSocket_Default.port != GlobalRef.Instance.LiDARPortInputField.text)
        {
            GlobalRef.Instance.WebSocket_Default.port = GlobalRef.Instance.LiDARPortInputField_Secondary.text = GlobalRef.Instance.LiDARPortInputField.text;
            if (GlobalRef.Instance.WebSocket_Default.connected && GlobalRef.Instance.WebSocket_Default.EnableNetSource) GlobalRef.Instance.WebSocket_Default.Reconnect();
            if (SysConfig.Instance.IsStandalone)
            {
                if (SysConfig.Instance.RecordPort != GlobalRef.Instance.LiDARPortInputField.text)
                {
                    SysConfig.Instance.RecordPort = GlobalRef.Instance.LiDARPortInputField.text;
                    SysConfig.Instance.RewriteConfig();
                }
            }
            else
            {
                PlayerPrefs.SetString("LockValue_PointCloudPort", GlobalRef.Instance.LiDARPortInputField.text);
            }
            Debug.Log("PointCloud port update to: " + GlobalRef.Instance.WebSocket_Default.port);
            Notifications("网络配置", "点云网络端口号已配置为 " + GlobalRef.Instance.LiDARPortInputField.text,
                "Network", "The port of point cloud source has been set to " + GlobalRef.Instance.LiDARPortInputField.text,
               "네트워크 구성", "포인트 클라우드 네트워크 포트 번호가 " + GlobalRef.Instance.LiDARPortInputField.text + "로 구성되었습니다",
               "ネットワーク設定", "点群ネットワークポート番号が" + GlobalRef.Instance.LiDARPortInputField.text + "に設定されました", true);
        }
        // The UDP path sets only LidarPort; the secondary field and WebSocket_Default.port keep
        // their values.
        if (!isWebSocketConnectLidar && !string.IsNullOrWhiteSpace(GlobalRef.Instance.LiDARPortInputField.text) && !UDPClient.Instance.lidarAMsg.canRecvMsg && !DataInitialization && UDPClient.Instance.lidarAMsg.LidarPort != GlobalRef.Instance.LiDARPortInputField.text)
        {
            UDPClient.Instance.lidarAMsg.LidarPort = GlobalRef.Instance.LiDARPortInputField.text;
            if (SysConfig.Instance.IsStandalone)
            {
                if (SysConfig.Instance.RecordPort != GlobalRef.Instance.LiDARPortInputField.text)
                {
                    SysConfig.Instance.RecordPort = GlobalRef.Instance.LiDARPortInputField.text;
                    SysConfig.Instance.RewriteConfig();
                }
            }
            else
            {
                PlayerPrefs.SetString("LockValue_PointCloudPort", GlobalRef.Instance.LiDARPortInputField.text);
            }
            Debug.Log("PointCloud port update to: " + UDPClient.Instance.lidarAMsg.LidarPort);
            Notifications("网络配置", "点云网络端口号已配置为 " + GlobalRef.Instance.LiDARPortInputField.text,
                "Network", "The port of point cloud source has been set to " + GlobalRef.Instance.LiDARPortInputField.text,
               "네트워크 구성", "포인트 클라우드 네트워크 포트 번호가 " + GlobalRef.Instance.LiDARPortInputField.text + "로 구성되었습니다",
               "ネットワーク設定", "点群ネットワークポート番号が" + GlobalRef.Instance.LiDARPortInputField.text + "に設定されました", true);
        }
    }
    /// <summary>
    /// Unguarded counterpart for the port: the secondary field's text goes to the UDP client,
    /// WebSocket_Default and the primary field.
    /// </summary>
    public void Net_PointCloudPort_Secondary()
    {
        UDPClient.Instance.lidarAMsg.LidarPort = GlobalRef.Instance.WebSocket_Default.port = GlobalRef.Instance.LiDARPortInputField.text = GlobalRef.Instance.LiDARPortInputField_Secondary.text;

        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.RecordPort != GlobalRef.Instance.LiDARPortInputField.text)
            {
                SysConfig.Instance.RecordPort = GlobalRef.Instance.LiDARPortInputField.text;
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetString("LockValue_PointCloudPort", GlobalRef.Instance.LiDARPortInputField.text);
        }
    }
    /// <summary>
    /// Writes Port to the UDP client, WebSocket_Default and the primary field, then saves; the
    /// secondary field is not changed.
    /// </summary>
    public void Net_PointCloudPort_Secondary(string Port)
    {
        UDPClient.Instance.lidarAMsg.LidarPort = GlobalRef.Instance.WebSocket_Default.port = GlobalRef.Instance.LiDARPortInputField.text = Port;

        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.RecordPort != GlobalRef.Instance.LiDARPortInputField.text)
            {
                SysConfig.Instance.RecordPort = GlobalRef.Instance.LiDARPortInputField.text;
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetString("LockValue_PointCloudPort", GlobalRef.Instance.LiDARPortInputField.text);
        }

    }

    /// <summary>
    /// 修改雷达ID
    /// </summary>
    public void Net_LidarID()
    {
    }

    /// <summary>
    /// 手动切换点云连接开关
    /// </summary>
    /// <param name="Re"></param>
    public void Net_PointCloudSwitch(bool Re)
    {

    }
    /// <summary>
    /// 修改点云延时
    /// </summary>
    public void Net_PointCloudDelay()
    {

    }
    /// <summary>
    /// 修改点云缓冲区大小
    /// </summary>
    public void Net_PointCloudBuffer()
    {
        // Parses straight into maxBufferSize, then scales megabytes to bytes in place; for
        // example, 16 becomes 16777216. Inputs up to 2047 fit in an int after scaling. The parse
        // is skipped once after Net_PointCloudBuffer(int) has set the field's text.
        if (!string.IsNullOrWhiteSpace(GlobalRef.Instance.PointCloudBufferInputField.text) && !DontUpdatePCBufferTextAgain && int.TryParse(GlobalRef.Instance.PointCloudBufferInputField.text, out GlobalRef.Instance.WebSocket_Default.maxBufferSize))
        {
            GlobalRef.Instance.WebSocket_Default.maxBufferSize *= 1024 * 1024;
            Debug.Log("WebSockets.maxBufferSize: " + GlobalRef.Instance.WebSocket_Default.maxBufferSize);
            Notifications("网络配置", "点云网络最大缓存已配置为 " + GlobalRef.Instance.PointCloudBufferInputField.text + " MB",
                "Network", "The Max buffer of point cloud source has been set to " + GlobalRef.Instance.PointCloudBufferInputField.text + " MB",
                "네트워크 구성", "포인트 클라우드 네트워크 최대 캐시가 " + GlobalRef.Instance.PointCloudBufferInputField.text + "로 구성되었습니다",
                "ネットワーク設定", "点群ネットワーク最大キャッシュが" + GlobalRef.Instance.PointCloudBufferInputField.text + "に設定されました", true);
        }
        // The skip flag is cleared on each call, so it affects only one call.
        if (DontUpdatePCBufferTextAgain)
        {
            DontUpdatePCBufferTextAgain = false;
        }
    }

    public void Net_PointCloudBuffer(int ExpandMaxBufferSize)
    {
        // Converts bytes to whole megabytes by integer division; for example, 33554432 shows 32
        // and 1572864 shows 1.
        GlobalRef.Instance.PointCloudBufferInputField.text = (ExpandMaxBufferSize / 1024 / 1024).ToString();
        Notifications("网络配置", "最大缓存量已扩展为 " + GlobalRef.Instance.PointCloudBufferInputField.text + "Mb",
            "Net config", "Max buffer size expend to " + GlobalRef.Instance.PointCloudBufferInputField.text + "Mb",
            "네트워크 구성", "최대 캐시 용량이 " + GlobalRef.Instance.PointCloudBufferInputField.text + "로 확장되었습니다",
            "ネットワーク設定", "最大キャッシュ量が" + GlobalRef.Instance.PointCloudBufferInputField.text + "に拡張されました", true);
        // Set after the text is written, so only the next parameterless call is skipped.
        DontUpdatePCBufferTextAgain = true;
    }

    /// <summary>
    /// 修改图像传输ip地址
    /// </summary>
    public void Net_ZalvitixIP()
    {
        // Applies a new IP to WebSocket_Zalvitix only after startup, for non-blank text that
        // differs.
        if (!string.IsNullOrWhiteSpace(GlobalRef.Instance.ZalvitixIPInputField.text) && !DataInitialization && GlobalRef.Instance.WebSocket_Zalvitix.Ip != GlobalRef.Instance.ZalvitixIPInputField.text)
        {
            // The new address is only stored on the WebSocket object; this method starts no
            // reconnect.
            GlobalRef.Instance.WebSocket_Zalvitix.Ip = GlobalRef.Instance.ZalvitixIPInputField.text;
            Debug.Log("Zalvitix ip update to: " + GlobalRef.Instance.WebSocket_Zalvitix.Ip);

            if (SysConfig.Instance.IsStandalone)
            {
                if (SysConfig.Instance.O_RecordIP != GlobalRef.Instance.ZalvitixIPInputField.text)
                {
                    SysConfig.Instance.O_RecordIP = GlobalRef.Instance.ZalvitixIPInputField.text;
                    SysConfig.Instance.RewriteConfig();
                }
            }
            else
            {
                PlayerPrefs.SetString("LockValue_WebGLIP", GlobalRef.Instance.ZalvitixIPInputField.text);
            }
            Notifications("网络配置", "网页网络IP地址已配置为 " + GlobalRef.Instance.ZalvitixIPInputField.text,
                                "Network", "The IP address of web source has been set to " + GlobalRef.Instance.ZalvitixIPInputField.text,
                                "네트워크 구성", "웹 네트워크 IP 주소가 " + GlobalRef.Instance.ZalvitixIPInputField.text + "로 구성되었습니다",
                                "ネットワーク設定", "ウェブネットワークIPアドレスが" + GlobalRef.Instance.ZalvitixIPInputField.text + "に設定されました", true);
        }
    }

    /// <summary>
    /// 修改图像传输端口地址
    /// </summary>
    public void Net_ZalvitixPort()
    {
        // Port counterpart of Net_ZalvitixIP, with the same conditions.
        if (!string.IsNullOrWhiteSpace(GlobalRef.Instance.ZalvitixPortInputField.text) && !DataInitialization && GlobalRef.Instance.WebSocket_Zalvitix.Port != GlobalRef.Instance.ZalvitixPortInputField.text)
        {
            GlobalRef.Instance.WebSocket_Zalvitix.Port = GlobalRef.Instance.ZalvitixPortInputField.text;
            Debug.Log("Zalvitix port update to: " + GlobalRef.Instance.WebSocket_Zalvitix.Port);
            if (SysConfig.Instance.IsStandalone)
            {
                if (SysConfig.Instance.O_RecordPort != GlobalRef.Instance.ZalvitixPortInputField.text)
                {
                    SysConfig.Instance.O_RecordPort = GlobalRef.Instance.ZalvitixPortInputField.text;
                    SysConfig.Instance.RewriteConfig();
                }
            }
            else
            {
                PlayerPrefs.SetString("LockValue_WebGLPort", GlobalRef.Instance.ZalvitixPortInputField.text);
            }
            Notifications("网络配置", "网页网络端口号已配置为 " + GlobalRef.Instance.ZalvitixPortInputField.text,
                                "Network", "The port of web source has been set to " + GlobalRef.Instance.ZalvitixPortInputField.text,
                                "네트워크 구성", "웹 네트워크 포트 번호가 " + GlobalRef.Instance.ZalvitixPortInputField.text + "로 구성되었습니다",
                                "ネットワーク設定", "ウェブネットワークポート番号が" + GlobalRef.Instance.ZalvitixPortInputField.text + "に設定されました", true);
        }
    }

    /// <summary>
    /// 修改断线重连开关
    /// </summary>
    /// <param name="reconnect"></param>
    public void Net_ZalvitixSwitch(bool reconnect)
    {
        // Only stores the flag on WebSocket_Zalvitix; nothing is saved, so Start does not restore
        // it.
        GlobalRef.Instance.WebSocket_Zalvitix.DelayReconnect = reconnect;
        Debug.Log("WebSocket_GL.DelayReconnect: " + reconnect);
        Notifications("网络配置", "网页网络自动重连已 " + (reconnect ? "开启" : "关闭"),
                             "Network", "The reconnection of web source now " + (reconnect ? "enabled" : "disabled"),
                            "네트워크 구성", "웹 네트워크 자동 재연결이 " + (reconnect ? "켜짐" : "꺼짐"),
                            "ネットワーク設定", "ウェブネットワーク自動再接続が" + (reconnect ? "オン" : "オフ"), true);
    }

    /// <summary>
    /// 修改自动连接等待时间
    /// </summary>
    public void Net_ZalvitixDelay()
    {

    }
    public void Net_LockIPOrPort(Toggle TG)
    {

    }
    #endregion

    #region WS和UDP切换

    /// <summary>
    /// Sets the transport flag and lets UDPClient switch its UI; no reconnect happens here.
    /// </summary>
    public void Net_SwitchNetType(bool UseWS)
    {
        isWebSocketConnectLidar = UseWS;

        UDPClient.Instance.SwitchNetTypeUI(UseWS);
        Notifications("网络配置", "当前连接方式已切换为:" + (UseWS ? " WebSocket." : " UDP."), "Network", "Current net type has been switched to " +
            (UseWS ? " WebSocket." : " UDP."), "네트워크 구성", "현재 연결 방식이 " + (UseWS ? " WebSocket " : " UDP 로 전환되었습니다."), "ネットワーク設定", "現在の接続方式が" + (UseWS ? " WebSocket " : " UDP に切り替わりました。"), true);
    }
    public void Net_SwitchNetType(int netType)
    {
        // Index 2 selects WebSocket. Index 0 uses the PCS UDP protocol and any other index
        // protocol 3. For example, 1 gives protocol 3 over UDP and shows the warning; 0 shows
        // none.
        bool useWebSocket = netType == 2;
        UDPClient.Instance.beltarixLidarProtocolType = netType == 0 ? BeltarixLidarProtocol.BELTARIX_LIDAR_PROTOCOL_PCS_UDP : (BeltarixLidarProtocol)3;
        isWebSocketConnectLidar = useWebSocket;
        if (netType != 0)
        {
            Notifications("网络配置", "当前连接方式可能会导致录制点云时播放卡顿", "Network", "Current connection type may cause playback jam when recording point clouds",
            "네트워크 구성", "현재 연결 방식은 점군 녹화 시 재생 지연을 초래할 수 있습니다.", "ネットワーク設定", "現在の接続方式は点群を録画する際に再生の遅延を引き起こす可能性があります。", true);
        }
    }
    public void Net_SwitchNetTypeBlockTips()
    {
        Notifications("网络配置", "请在关闭雷达连接后再切换连接方式!", "Network",
 "Please change the net type after closing the LiDAR connection!",
            "네트워크 구성", "레이더 연결을 끊은 후 연결 방식을 전환하세요.", "ネットワーク設定", "レーダーの接続を切断した後に接続方法を切り替えてください。", true);
    }
    #endregion

    #endregion

    #region 标注显示

    #region  文字显示
    /// <summary>
    /// Saves the index, not the size. For example, index 4 saves "4" and applies size 8 to all
    /// texts through TextsManager.
    /// </summary>
    public void Label_ChangeFontSize(Michsky.UI.ModernUIPack.CustomDropdown CDD)
    {
        FontSizeSetIndex = CDD.index;

        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.FontSize != FontSizeSetIndex.ToString())
            {
                SysConfig.Instance.FontSize = FontSizeSetIndex.ToString();
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("FontSize", FontSizeSetIndex);
        }

        FontSize = FontSizeSet[CDD.index];
        TextsManager.Instance.UpdateTextsSize(FontSizeSet[CDD.index]);
    }

    /// <summary>
    /// 调节字符串显示方向
    /// </summary>
    /// <param name="IsOn"></param>
    public void Label_ChangeTextDirection(bool IsOn)
    {
        // Indicator A is shown when alignment is off, B when it is on.
        TextDirectionForword = IsOn;
        LabelInfomation.Instance.TextDirectionA.SetActive(!IsOn);
        LabelInfomation.Instance.TextDirectionB.SetActive(IsOn);
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.AlignLabels != (TextDirectionForword ? "1" : "0"))
            {
                SysConfig.Instance.AlignLabels = TextDirectionForword ? "1" : "0";
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("AlignLabels", TextDirectionForword ? 1 : 0);
        }

    }

    /// <summary>
    /// 调节字符串长度设置
    /// </summary>
    /// <param name="IsOn"></param>
    public void Label_ChangeTextLength(bool IsOn)
    {
        // The 64 indicator is shown when the flag is on, and the 128 one when it is off.
        TextLength64 = IsOn;
        LabelInfomation.Instance.TextLength64.SetActive(IsOn);
        LabelInfomation.Instance.TextLength128.SetActive(!IsOn);

        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.TextLength64 != (TextLength64 ? "1" : "0"))
            {
                SysConfig.Instance.TextLength64 = TextLength64 ? "1" : "0";
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {
            PlayerPrefs.SetInt("TextLength64", TextLength64 ? 1 : 0);
        }
    }
    #endregion

    #endregion

    #region 高级设置
    /// <summary>
    /// 摄像机视角
    /// </summary>
    /// <param name="SM"></param>
    public void Advanced_FieldOfView(SliderManager SM)
    {
        // The slider holds a horizontal angle, which is converted to Unity's vertical field of
        // view using the aspect captured in Start. For example, 90 at 16:9 gives about 58.7.
        Camera.main.fieldOfView = Camera.HorizontalToVerticalFieldOfView(SM.mainSlider.value, aspectRatio);

        // The marker receives both the vertical result and the original horizontal slider value.
        DirectionMarker.Instance.AdjustMarkerByFOV(Camera.main.fieldOfView, SM.mainSlider.value);
    }

    /// <summary>
    /// 鼠标灵敏度
    /// </summary>
    /// <param name="SM"></param>
    public void Advanced_MouseSensitivity(SliderManager SM)
    {
        // The slider is in percent; for example, 150 gives 1.5.
        MouseRViz.Instance.MouseSensitive = SM.mainSlider.value / 100;
    }

    /// <summary>
    /// 键盘灵敏度
    /// </summary>
    /// <param name="SM"></param>
    public void Advanced_KeyboardSensitivity(SliderManager SM)
    {
        MouseRViz.Instance.KeyboardSensitive = SM.mainSlider.value / 100;
    }
    public void Advanced_AccelerateSensitivity(SliderManager SM)
    {
        // Used as is, unlike the two percent-based sensitivity sliders.
        MouseRViz.Instance.MaxSensitiveBoost = SM.mainSlider.value;
    }

    /// <summary>
    /// 背景灰度
    /// </summary>
    /// <param name="SM"></param>
    public void Advanced_BackgroundGrayScale(SliderManager SM)
    {
        // The same grey goes to R, G and B, and it is saved to PlayerPrefs even in standalone
        // mode.
        float GrayScale = SM.mainSlider.value;

        UnityEngine.Camera.main.backgroundColor = new Color(GrayScale, GrayScale, GrayScale, 1.0f);
        PlayerPrefs.SetFloat("CamerabackgroundColor", GrayScale);
    }

    /// <summary>
    /// 启用屏幕特效
    /// </summary>
    /// <param name="Value"></param> 
    public void Advanced_Bloom(bool Value)
    {
        // Needs a Bloom component on the main camera; otherwise GetComponent returns null here.
        UnityEngine.Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Bloom>().enabled = Value;

    }

    /// <summary>
    /// 抗锯齿等级
    /// </summary>
    /// <param name="Value"></param>
    public void Advanced_AntiAliasing(int Value)
    {
        // Index 0 turns off the whole post-process layer; 1 to 3 pick FXAA, SMAA and TAA. Any
        // other value enables the layer and leaves the mode unchanged.
        GlobalRef.Instance.postProcessLayer.enabled = Value != 0;
        switch (Value)
        {
            case 0: GlobalRef.Instance.postProcessLayer.antialiasingMode = PostProcessLayer.Antialiasing.None; break;
            case 1: GlobalRef.Instance.postProcessLayer.antialiasingMode = PostProcessLayer.Antialiasing.FastApproximateAntialiasing; break;
            case 2: GlobalRef.Instance.postProcessLayer.antialiasingMode = PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing; break;
            case 3: GlobalRef.Instance.postProcessLayer.antialiasingMode = PostProcessLayer.Antialiasing.TemporalAntialiasing; break;


        }
    }

    /// <summary>
    /// FPS显示
    /// </summary>
    /// <param name="Value"></param>
    public void Advanced_FPSCounter(bool Value)
    {
        GlobalRef.Instance.FPSText.SetActive(Value);
        Notifications("其他配置", "帧率显示已 " + (Value ? "开启" : "关闭"),
            "Other settings", "FPS Text " + (Value ? "enabled" : "disabled"),
            "기타 구성", "프레임 속도 표시가 " + (Value ? "켜짐" : "꺼짐"),
            "その他の設定", "フレームレート表示が" + (Value ? "オン" : "オフ"), true);
    }

    /// <summary>
    /// 新帧点云开关，只显示动态物体的点云
    /// </summary>
    /// <param name="Value"></param>
    public void Advanced_DynamicPointsOnly(bool Value)
    {
        // Turning this on clears the stored mesh data at once; turning it off clears nothing.
        DynamicPointsOnly = Value;
        if (DynamicPointsOnly)
        {
            MeshesManager.Instance.ClearAllMeshData();
        }
    }

    public void Advanced_CameraCenterMarker(bool Value)
    {
        PivotMeshActive = Value;
        Notifications("其他配置", "中心标记已 " + (Value ? "开启" : "关闭"),
            "Other settings", "Pivot center object " + (Value ? "enabled" : "disabled"),
            "기타 구성", "중앙 마커가 " + (Value ? "켜짐" : "꺼짐"),
            "その他の設定", "中心マーカーが" + (Value ? "オン" : "オフ"), true);
    }
    /// <summary>
    /// 点包围盒开关
    /// </summary>
    /// <param name="Value"></param>
    public void Advanced_BoundingBoxSwitch(bool Value)
    {
        // Master switch only. Unlike Color_SwitchBoundingBox(bool), the eleven type flags keep
        // their values, although every legend alpha follows the master.
        bool_EnableBoundingBoxes = Value;

        BoundingBoxesManager.Instance.root.SetActive(Value);
        ColorManager.Instance.ColorType0.color = new Color(ColorManager.Instance.ColorType0.color.r, ColorManager.Instance.ColorType0.color.g, ColorManager.Instance.ColorType0.color.b,
            bool_EnableBoundingBoxes ? 1 : 0.2f);
        ColorManager.Instance.ColorType1.color = new Color(ColorManager.Instance.ColorType1.color.r, ColorManager.Instance.ColorType1.color.g, ColorManager.Instance.ColorType1.color.b,
            bool_EnableBoundingBoxes ? 1 : 0.2f);
        ColorManager.Instance.ColorType2.color = new Color(ColorManager.Instance.ColorType2.color.r, ColorManager.Instance.ColorType2.color.g, ColorManager.Instance.ColorType2.color.b,
            bool_EnableBoundingBoxes ? 1 : 0.2f);
        ColorManager.Instance.ColorType3.color = new Color(ColorManager.Instance.ColorType3.color.r, ColorManager.Instance.ColorType3.color.g, ColorManager.Instance.ColorType3.color.b,
            bool_EnableBoundingBoxes ? 1 : 0.2f);
        ColorManager.Instance.ColorType4.color = new Color(ColorManager.Instance.ColorType4.color.r, ColorManager.Instance.ColorType4.color.g, ColorManager.Instance.ColorType4.color.b,
            bool_EnableBoundingBoxes ? 1 : 0.2f);
        ColorManager.Instance.ColorType5.color = new Color(ColorManager.Instance.ColorType5.color.r, ColorManager.Instance.ColorType5.color.g, ColorManager.Instance.ColorType5.color.b,
            bool_EnableBoundingBoxes ? 1 : 0.2f);
        ColorManager.Instance.ColorType6.color = new Color(ColorManager.Instance.ColorType6.color.r, ColorManager.Instance.ColorType6.color.g, ColorManager.Instance.ColorType6.color.b,
            bool_EnableBoundingBoxes ? 1 : 0.2f);
        ColorManager.Instance.ColorType7.color = new Color(ColorManager.Instance.ColorType7.color.r, ColorManager.Instance.ColorType7.color.g, ColorManager.Instance.ColorType7.color.b,
          bool_EnableBoundingBoxes ? 1 : 0.2f);
        ColorManager.Instance.ColorType8.color = new Color(ColorManager.Instance.ColorType8.color.r, ColorManager.Instance.ColorType8.color.g, ColorManager.Instance.ColorType8.color.b,
          bool_EnableBoundingBoxes ? 1 : 0.2f);
        ColorManager.Instance.ColorType9.color = new Color(ColorManager.Instance.ColorType9.color.r, ColorManager.Instance.ColorType9.color.g, ColorManager.Instance.ColorType9.color.b,
         bool_EnableBoundingBoxes ? 1 : 0.2f);
        ColorManager.Instance.ColorType10.color = new Color(ColorManager.Instance.ColorType10.color.r, ColorManager.Instance.ColorType10.color.g, ColorManager.Instance.ColorType10.color.b,
               bool_EnableBoundingBoxes ? 1 : 0.2f);
    }

    /// <summary>
    /// 慢速飞行距离
    /// </summary>
    public void Advanced_SlowFlightLength()
    {
        // Parses straight into LowSpeedFlyValue. Only exactly 0 is replaced, by 200, and values
        // are saved to PlayerPrefs only.
        if (int.TryParse(GlobalRef.Instance.SlowFlightLengthInputField.text, out LowSpeedFlyValue))
        {
            if (LowSpeedFlyValue == 0)
            {
                Notifications("值错误", "请勿输入0值", "Error value", "Do not enter 0 value",
                    "값 오류", "0 값을 입력하지 마세요", "値エラー", "0値を入力しないでください", true);
                LowSpeedFlyValue = 200;
                PlayerPrefs.SetInt("LowSpeedFlyValue", 200);
            }
            else
            {
                PlayerPrefs.SetInt("LowSpeedFlyValue", LowSpeedFlyValue);
            }
        }
        else
        {
            Notifications("值错误", "请勿输入非数字字符", "Error value", "Do not enter non-digit characters",
                 "값 오류", "숫자가 아닌 문자를 입력하지 마세요", "値エラー", "非数字文字を入力しないでください", true);
        }
    }

    /// <summary>
    /// 快速飞行距离
    /// </summary>
    public void Advanced_FastFlightLength()
    {
        // Same rule for the fast length, with 60 replacing an entry of 0.
        if (int.TryParse(GlobalRef.Instance.FastFlightLengthInputField.text, out HighSpeedFlyValue))
        {
            if (HighSpeedFlyValue == 0)
            {
                Notifications("值错误", "请勿输入0值", "Error value", "Do not enter 0 value",
                    "값 오류", "0 값을 입력하지 마세요", "値エラー", "0値を入力しないでください", true);
                HighSpeedFlyValue = 60;
                PlayerPrefs.SetInt("HighSpeedFlyValue", 60);
            }
            else
            {
                PlayerPrefs.SetInt("HighSpeedFlyValue", HighSpeedFlyValue);
            }
        }
        else
        {
            Notifications("值错误", "请勿输入非数字字符", "Error value", "Do not enter non-digit characters",
                       "값 오류", "숫자가 아닌 문자를 입력하지 마세요", "値エラー", "非数字文字を入力しないでください", true);
        }
    }

    /// <summary>
    /// Applies dynamic decay on each slider change; the second argument is false here and true in
    /// the static handler. Saving waits for the end-drag handler.
    /// </summary>
    public void Advanced_DynamicPointsDecay()
    {
        if (!UpdateUIOnly)
        {
            MeshesManager.Instance.ChangeFrameDecay(GlobalRef.Instance.DynamicPointsDecaySlider.mainSlider.value, false);
            UpdateUIOnly = false;
        }
    }
    public void EndDrag_DynamicPointsDecay()
    {
        if (SysConfig.Instance.IsStandalone)
        {
            // Compares the default ToString text, so any change in the float rewrites the config.
            if (SysConfig.Instance.DynamicDecay != GlobalRef.Instance.DynamicPointsDecaySlider.mainSlider.value.ToString())
            {
                SysConfig.Instance.DynamicDecay = GlobalRef.Instance.DynamicPointsDecaySlider.mainSlider.value.ToString();
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {

            PlayerPrefs.SetFloat("DynimicDecay", GlobalRef.Instance.DynamicPointsDecaySlider.mainSlider.value);
        }
    }
    /// <summary>
    /// Static counterpart, passing true to ChangeFrameDecay.
    /// </summary>
    public void Advanced_StaticPointsDecay()
    {
        if (!UpdateUIOnly)
        {
            MeshesManager.Instance.ChangeFrameDecay(GlobalRef.Instance.StaticPointsDecaySlider.mainSlider.value, true);
            UpdateUIOnly = false;
        }
    }
    public void EndDrag_StaticPointsDecay()
    {
        if (SysConfig.Instance.IsStandalone)
        {
            if (SysConfig.Instance.StaticDecay != GlobalRef.Instance.StaticPointsDecaySlider.mainSlider.value.ToString())
            {
                SysConfig.Instance.StaticDecay = GlobalRef.Instance.StaticPointsDecaySlider.mainSlider.value.ToString();
                SysConfig.Instance.RewriteConfig();
            }
        }
        else
        {

            PlayerPrefs.SetFloat("StaticDecay", GlobalRef.Instance.StaticPointsDecaySlider.mainSlider.value);
        }
    }

    /// <summary>
    /// 隐藏除了视窗外的显示
    /// </summary>
    /// <param name="Value"></param>
    public void Advanced_HideUISwitch(bool Value)
    {
        // Fades the main panels and both sub-canvas groups over 0.3 s and turns off the
        // TranslucentImageSource on CameraRViz. It also hides the direction marker and stops the
        // main panels from taking input while hidden.
        GlobalRef.Instance.MainPanels.DOFade(Value ? 0 : 1, 0.3f);
        SubCanvasController.Instance.HomepagePanelSubCanvasGroup.DOFade(Value ? 0 : 1, 0.3f);
        SubCanvasController.Instance.MainPanelSubCanvasGroup.DOFade(Value ? 0 : 1, 0.3f);
        GlobalRef.Instance.CameraRViz.GetComponent<TranslucentImageSource>().enabled = !Value;
        Advanced_HideDirectionMarkerSwitch(Value);
        GlobalRef.Instance.MainPanels.blocksRaycasts = !Value;
        NoUIMode = Value;
    }
    /// <summary>
    /// Switch handler. It hides the UI, then sets the switch back to off after 0.3 s, matching the
    /// fade. Escape brings the UI back through Shortcut_NoUIMode.
    /// </summary>
    public void Advanced_HideUISwitch(SwitchManager SM)
    {
        Advanced_HideUISwitch(true);
        StartCoroutine(DelayOffHideUISwitch(SM));
    }
    private IEnumerator DelayOffHideUISwitch(SwitchManager SM)
    {
        yield return new WaitForSeconds(0.3f);
        SM.isOn = false;
        SM.UpdateUI();
    }
    public void Advanced_OpenLiDARSource()
    {
        // Acts only when the net source is off. The switch UI is updated to match.
        if (!ws_script.Instance.EnableNetSource)
        {
            ws_script.Instance.EnableLiDARConnection(true);
            GlobalRef.Instance.NetSwitch.isOn = true;
            GlobalRef.Instance.NetSwitch.UpdateUI();
            Debug.Log("OpenOnlineDataSource | start play online data");
        }
    }
    public void Advanced_ConnectOrReconnect()
    {

        // With the switch on, it reconnects: fire the Off events, wait 0.1 s, reapply the IP and
        // port fields, wait 0.1 s, fire the On events. With the switch off, only the On events
        // fire. The connecting overlay runs in both cases.
        if (GlobalRef.Instance.NetSwitch.isOn)
        {
            StartCoroutine(ReconnectBehaviour());
        }
        else
        {
            GlobalRef.Instance.NetSwitch.OnEvents.Invoke();
        }
        StartCoroutine(ShowConnectingThenHide());
    }
    private IEnumerator ReconnectBehaviour()
    {
        GlobalRef.Instance.NetSwitch.OffEvents.Invoke();
        yield return new WaitForSeconds(0.1f);
        // Net_PointCloudIP and Net_PointCloudPort still require start-up to be over and the value
        // to differ; otherwise they change nothing.
        Net_PointCloudIP();
        Net_PointCloudPort();
        yield return new WaitForSeconds(0.1f);
        GlobalRef.Instance.NetSwitch.OnEvents.Invoke();
    }
    private IEnumerator ShowConnectingThenHide()
    {
        // The overlay fades in; after 1 s the homepage and the Configuration panel open and the
        // overlay fades out over 0.3 s.
        GlobalRef.Instance.Connecting.DOFade(1, 0.3f);
        yield return new WaitForSeconds(1);
        PanelState.Instance.OpenTopPanel(PanelState.TopPanels.Homepage);
        GlobalRef.Instance.Connecting.DOFade(0, 0.3f);
        PanelState.Instance.OpenFunctionPanel(PanelState.FunctionPanels.Configuration);
    }

    public void Advanced_HideDirectionMarkerSwitch(bool Value)
    {
        DirectionMarker.Instance.LiDARMarker.gameObject.SetActive(!Value);
    }

    public void Advanced_ChangeTargetFrameRate(int Idx)
    {
        // Indices 0 to 5 map to 30, 60, 120, 144, 240 and -1, Unity's value for the platform
        // default rate. Other indices leave the rate as it is.
        switch (Idx)
        {
            case 0:
                Application.targetFrameRate = 30;
                Debug.Log("Target Frame Rate: 30");
                break;
            case 1:
                Application.targetFrameRate = 60;
                Debug.Log("Target Frame Rate: 60");
                break;
            case 2:
                Application.targetFrameRate = 120;
                Debug.Log("Target Frame Rate: 120");
                break;
            case 3:
                Application.targetFrameRate = 144;
                Debug.Log("Target Frame Rate: 144");
                break;
            case 4:
                Application.targetFrameRate = 240;
                Debug.Log("Target Frame Rate: 240");
                break;
            case 5:
                Application.targetFrameRate = -1;
                Debug.Log("Target Frame Rate: Unlimited");
                break;
        }
    }
    public void Advanced_SwitchPlutoMode(SwitchManager SM)
    {
        IsPluto = SM.isOn;
    }
    /// <summary>
    /// Both logo overloads hide or show the two logo objects and save the flag to SysConfig; this
    /// one reads the switch state.
    /// </summary>
    public void Advanced_HideLogoSwitch(SwitchManager SM)
    {
        NoLogoMode = SM.isOn;
        GlobalRef.Instance.Logo1.SetActive(!NoLogoMode);
        GlobalRef.Instance.Logo2.SetActive(!NoLogoMode);
        SysConfig.Instance.NoLogo = NoLogoMode ? "1" : "0";
        SysConfig.Instance.RewriteConfig();
    }
    /// <summary>
    /// Called from Start with the saved NoLogo value.
    /// </summary>
    private void Advanced_HideLogoSwitch(bool Value)
    {
        NoLogoMode = Value;
        GlobalRef.Instance.Logo1.SetActive(!NoLogoMode);
        GlobalRef.Instance.Logo2.SetActive(!NoLogoMode);
        SysConfig.Instance.NoLogo = NoLogoMode ? "1" : "0";
        SysConfig.Instance.RewriteConfig();
    }
    public void Advanced_SDKLog(bool Value)
    {
        UDPClient.Instance.RecordLogMsg = Value;
    }

    /// <summary>
    /// 更换为半透明/非半透明渲染
    /// </summary>
    /// <param name="Value"></param>
    public void Advanced_TranslucentEffect(bool Value)
    {
        // Switches the main camera's TranslucentImageSource after a 0.3 s wait.
        StartCoroutine(LaterSwitch(Value));
    }

    private IEnumerator LaterSwitch(bool Value)
    {
        yield return new WaitForSeconds(0.3f);
        Camera.main.GetComponent<TranslucentImageSource>().enabled = Value;
    }

    public void Advanced_ExhibitionMode(bool Value)
    {
        ExhibitionMode = Value;
    }
    private void ExhibitionModeFilterOffTimerEvent()
    {
        // Below 5 s the timer advances and the space filter is held on; at 5 s or more it is held
        // off. For example, a timer set to 0 keeps the filter on for about 5 s. AnimateSwitch runs
        // only on a mismatch, so the switch is not flipped every frame.
        if (ExhibitionMode)
        {
            if (ExhibitionModeFilterOffTimer < 5)
            {
                ExhibitionModeFilterOffTimer += Time.deltaTime;
                if (!PointCloudFilter.Instance.SpaceFilterSwitch.isOn)
                {
                    PointCloudFilter.Instance.SpaceFilterSwitch.AnimateSwitch();
                }

            }
            else
            {
                if (PointCloudFilter.Instance.SpaceFilterSwitch.isOn)
                {
                    PointCloudFilter.Instance.SpaceFilterSwitch.AnimateSwitch();
                }

            }
        }
    }

    /// <summary>
    /// Passes the text unchanged as k_mean; nothing is parsed or checked here.
    /// </summary>
    public void Advanced_SettingFrameAveraging(TMP_InputField Frames)
    {
        UDPClient.Instance.k_mean = Frames.text;
    }

    public void Advanced_SettingNoiseThreshold(TMP_InputField NT)
    {
        UDPClient.Instance.noise_threshold = NT.text;
    }

    /// <summary>
    /// 自然化处理器开关
    /// </summary>
    /// <param name="Value"></param>
    public void Advanced_SwitchSkyNaturalization(bool Value)
    {
        SkyNaturalization.Instance.EnableSN = Value;
    }
    #endregion

    #region 分析筛选

    #region 点选器

    public void BoxSelectedDataFontAreaChanges(string data)
    {
    }
    /// <summary>
    /// Opens the points-selector panel if it is closed and shows data as its text.
    /// </summary>
    public void BoxSelectedDataNew(string data)
    {
        if (!PanelState.Instance.IsPanelOpened(PanelState.FunctionPanels.PointsSelector))
        {
            PanelState.Instance.OpenFunctionPanel(PanelState.FunctionPanels.PointsSelector);
        }
        GlobalRef.Instance.PointsSelectorText.text = data;
    }

    #endregion

    #region 一帧分析
    /// <summary>
    /// Entering highlight mode records the current shader mode and sets mode 4. Leaving it restores
    /// the recorded mode and resumes playback, since PointsPlayPause(false) means resume. The point
    /// UVs are reset on every toggle.
    /// </summary>
    public void Analysis_BoxSelectorHighlightMode(Transform button)
    {
        HightlightMode = !HightlightMode;
        if (HightlightMode)
        {
            Color_ChangeShaderMode(4, true);
        }
        else
        {
            Color_ChangeToLastShaderMode();
        }

        PointCloud.Instance.ResetUV2(PointCloud.Instance.CurrentFramePMI);

        // The first button passed is cached; later calls ignore the one they pass.
        if (HighlightButton == null)
        {
            HighlightButton = button;
        }

        // Child 0 of the button is shown while highlight mode is off, child 1 while it is on.
        if (HightlightMode)
        {
            HighlightButton.GetChild(0).gameObject.SetActive(false);
            HighlightButton.GetChild(1).gameObject.SetActive(true);
        }
        else
        {
            PointsPlayPause(false);
            HighlightButton.GetChild(0).gameObject.SetActive(true);
            HighlightButton.GetChild(1).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Passes HightlightMode as NeedRecord, so the shader mode is recorded only when turning on;
    /// turning off applies LastShaderMode. Both button children need a CanvasGroup for the 0.1 s
    /// fades.
    /// </summary>
    public void Analysis_BoxSelectorHighlightMode(bool IsOn)
    {
        HightlightMode = IsOn;
        Color_ChangeShaderMode(HightlightMode ? 4 : LastShaderMode, HightlightMode);
        HighlightButton.GetChild(0).GetComponent<CanvasGroup>().DOFade(HightlightMode ? 0 : 1, 0.1f);
        HighlightButton.GetChild(1).GetComponent<CanvasGroup>().DOFade(HightlightMode ? 1 : 0, 0.1f);
    }

    /// <summary>
    /// If highlight mode is on, this resumes playback; the mode flag itself stays as it is.
    /// </summary>
    public void Analysis_BoxSelectorExitClose()
    {
        if (HightlightMode)
        {
            PointsPlayPause(false);
        }
    }

    #endregion

    #endregion

    #region 聚焦
    private void Focus_FocusThisPoint()
    {
        // With F held, a left click focuses the first point found in a 4 by 4 pixel box around the
        // cursor, offset ±2 on each axis.
        if (Input.GetKey(KeyCode.F) && Input.GetMouseButtonDown(0))
        {
            Vector3 pointPos = MeshesManager.Instance.GetFirstPointsInRect(UnityEngine.Camera.main, Input.mousePosition + new Vector3(-2, 2, 0), Input.mousePosition + new Vector3(2, -2, 0));
            // A zero vector means no point was found, so a point exactly at the origin is never
            // focused.
            if (pointPos != Vector3.zero)
            {
                Focusing = true;
                // Tweens the focal point over 0.3 s; Focusing stays true until the tween
                // completes.
                DOTween.To(() => GlobalRef.Instance.CameraRViz.focalPoint, x => GlobalRef.Instance.CameraRViz.focalPoint = x, pointPos, 0.3f).OnComplete(() => { Focusing = false; });
            }

            // The info panel opens even when no point was found, and it then shows zeros.
            if (!PanelState.Instance.IsPanelOpened(PanelState.FunctionPanels.Focus))
            {
                PanelState.Instance.OpenFunctionPanel(PanelState.FunctionPanels.Focus);
            }
            // Only the Chinese and English texts are written; other languages keep the previous
            // values.
            switch (MultiLanguage.Instance.CurrentLanguage)
            {
                case MultiLanguage.PresetLanguage.Chinese:
                    GlobalRef.Instance.Focus_Infos0.text = pointPos.ToString("F2");
                    // Distance from the origin, with a metre suffix.
                    GlobalRef.Instance.Focus_Infos1.text = Vector3.Distance(pointPos, Vector3.zero).ToString("F2") + "米";
                    GlobalRef.Instance.Focus_Infos2.text = pointPos.ToHV().x.ToString("F2") + "度";
                    GlobalRef.Instance.Focus_Infos3.text = pointPos.ToHV().y.ToString("F2") + "度";
                    GlobalRef.Instance.Focus_Infos4.text = pointPos == Vector3.zero ? "0" : MeshesManager.Instance.SinglePointInformations.SPI_Reflectance.ToString();
                    GlobalRef.Instance.Focus_Infos5.text = pointPos == Vector3.zero ? "0" : MeshesManager.Instance.SinglePointInformations.SPI_FrameIndex.ToString();

                    break;
                case MultiLanguage.PresetLanguage.English:
                    GlobalRef.Instance.Focus_Infos0.text = pointPos.ToString("F2");
                    GlobalRef.Instance.Focus_Infos1.text = Vector3.Distance(pointPos, Vector3.zero).ToString("F2") + " M";
                    GlobalRef.Instance.Focus_Infos2.text = pointPos.ToHV().x.ToString("F2") + " °";
                    GlobalRef.Instance.Focus_Infos3.text = pointPos.ToHV().y.ToString("F2") + " °";
                    GlobalRef.Instance.Focus_Infos4.text = pointPos == Vector3.zero ? "0" : MeshesManager.Instance.SinglePointInformations.SPI_Reflectance.ToString();
                    GlobalRef.Instance.Focus_Infos5.text = pointPos == Vector3.zero ? "0" : MeshesManager.Instance.SinglePointInformations.SPI_FrameIndex.ToString();
                    break;
            }
        }
    }
    /// <summary>
    /// Same tween for a given point; a zero vector is ignored.
    /// </summary>
    public void Focus_FocusThisPoint(Vector3 Point)
    {



        if (Point != Vector3.zero)
        {
            Focusing = true;
            DOTween.To(() => GlobalRef.Instance.CameraRViz.focalPoint, x => GlobalRef.Instance.CameraRViz.focalPoint = x, Point, 0.3f).OnComplete(() => { Focusing = false; });
        }
    }
    #endregion

    #region 本地解析部分
    public void LocalData_CheckPlatform()
    {
        if (ws_script.Instance.EnableNetSource)
        {

        }
    }
    /// <summary>
    /// Turns off the LiDAR connection and hides the car parent before local playback. It does
    /// nothing when the net source is already off.
    /// </summary>
    public void LocalData_CloseOnlineBeforeLocalPlay()
    {

        if (ws_script.Instance.EnableNetSource)
        {
            ws_script.Instance.EnableLiDARConnection(false);
            InitializeCarsMesh.Instance.carGrandParent.gameObject.SetActive(false);
        }
    }
    public void LocalData_FirstTimeOpenFile()
    {
        if (!string.IsNullOrWhiteSpace(lordalio.LocalDataPlayer.Instance.FilePath))
        {

        }
    }
    public void LocalData_StopLocalBeforeConnectLiDAR()
    {
        // Stops playback only when a file is open and not paused.
        if (lordalio.LocalDataPlayer.Instance.ReadFile != null && !lordalio.LocalDataPlayer.Instance.Pause)
        {
            lordalio.LocalDataPlayer.Instance.Player_StopPlay();
        }
    }
    public void LocalData_PlayLocalData()
    {
        if (lordalio.LocalDataPlayer.Instance.ReadFile != null && !lordalio.LocalDataPlayer.Instance.Pause)
        {
            lordalio.LocalDataPlayer.Instance.Player_Play();
            Debug.Log("OpenLocalDataSource | start play local data");
        }
    }
    #endregion

    #region update 启动时参数记载部分


    private IEnumerator DataInitializationAfterStart()
    {
        // Waits 0.3 s before reading the WebSocket objects' addresses.
        yield return new WaitForSeconds(0.3f);

        if (SysConfig.Instance.IsStandalone)
        {
            // A lock value of "0" means the WebSocket object's address wins and is shown in the
            // fields; the saved RecordIP is then not used. The IP branch also sets the UDP
            // client's address, but the port branch does not.
            if (SysConfig.Instance.IPLock == "0")
            {
                UDPClient.Instance.lidarAMsg.LidarIP = GlobalRef.Instance.LiDARIPInputField_Secondary.text = GlobalRef.Instance.LiDARIPInputField.text = GlobalRef.Instance.WebSocket_Default.ip;
            }
            if (SysConfig.Instance.PortLock == "0")
            {
                GlobalRef.Instance.LiDARPortInputField_Secondary.text = GlobalRef.Instance.LiDARPortInputField.text = GlobalRef.Instance.WebSocket_Default.port;
            }
            if (SysConfig.Instance.O_IPLock == "0")
            {
                GlobalRef.Instance.ZalvitixIPInputField.text = GlobalRef.Instance.WebSocket_Zalvitix.Ip;
            }
            if (SysConfig.Instance.O_PortLock == "0")
            {
                GlobalRef.Instance.ZalvitixPortInputField.text = GlobalRef.Instance.WebSocket_Zalvitix.Port;
            }
        }
        else
        {


            // The Lock_ keys default to 0, so unless they are set, the PlayerPrefs addresses
            // loaded in Start are replaced here.
            if (PlayerPrefs.GetInt("Lock_PointCloudIP", 0) == 0)
            {
                UDPClient.Instance.lidarAMsg.LidarIP = GlobalRef.Instance.LiDARIPInputField_Secondary.text = GlobalRef.Instance.LiDARIPInputField.text = GlobalRef.Instance.WebSocket_Default.ip;
            }
            if (PlayerPrefs.GetInt("Lock_PointCloudPort", 0) == 0)
            {
                GlobalRef.Instance.LiDARPortInputField_Secondary.text = GlobalRef.Instance.LiDARPortInputField.text = GlobalRef.Instance.WebSocket_Default.port;
            }
            if (PlayerPrefs.GetInt("Lock_WebGLIP", 0) == 0)
            {
                GlobalRef.Instance.ZalvitixIPInputField.text = GlobalRef.Instance.WebSocket_Zalvitix.Ip;
            }
            if (PlayerPrefs.GetInt("Lock_WebGLPort", 0) == 0)
            {
                GlobalRef.Instance.ZalvitixPortInputField.text = GlobalRef.Instance.WebSocket_Zalvitix.Port;
            }
        }
        // Applies the selector's anti-aliasing, then clears DataInitialization so the network
        // handlers and notifications start working.
        Advanced_AntiAliasing(GlobalRef.Instance.AntiAliasingSelector.index);
        DataInitialization = false;

    }

    #endregion

    #region input区域
    /// <summary>
    /// Resets the orbit camera and flags MouseRViz to reset as well.
    /// </summary>
    public void ResetCamera()
    {
        GlobalRef.Instance.CameraRViz.Reset();
        MouseRViz.Instance.NeedReset = true;
        Notifications("视角控制", "视角已重置", "Camera control", "Camera has been reset",
            "시점 제어", "시점이 재설정되었습니다", "視角制御", "視角がリセットされました", true);


    }

    /// <summary>
    /// 查询指针是否指向UI
    /// </summary>
    public void FindPointer()
    {
        // Checked only when one of the three mouse buttons is pressed. Mouse control is paused for
        // an interaction that starts over UI.
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
        {
            bool_PointerOnUI = UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject();
            MouseRViz.Instance.ControlPause = bool_PointerOnUI;
        }
    }

    private void ControllerSwitch()
    {

        // While the director panel is open, the orbit camera is off during DirectorCuts playback,
        // and the editor camera is kept off.
        if (PanelState.Instance.IsPanelOpened(PanelState.DirectorEnum.Director))
        {

            if (DirectorCuts.Instance.Playing)
            {
                GlobalRef.Instance.CameraRViz.enabled = false;
            }
            else
            {
                GlobalRef.Instance.CameraRViz.enabled = true;
            }

            GlobalRef.Instance.EditorCamera.enabled = false;
        }
        else
        {
            // Otherwise, holding X or M takes input away from the orbit camera, with a cyan
            // selection rectangle; in edition "2" the editor camera takes over. Releasing both
            // keys restores the orbit camera.
            if (Input.GetKey(KeyCode.X) || Input.GetKey(KeyCode.M))
            {
                GlobalRef.Instance.CameraRViz.enabled = false;
                MouseRViz.Instance.rectColor = Color.cyan;

                if (SysConfig.Instance.Edition == "2")
                {
                    GlobalRef.Instance.EditorCamera.enabled = true;
                }
            }
            else
            {
                GlobalRef.Instance.CameraRViz.enabled = true;

                if (SysConfig.Instance.Edition == "2")
                {
                    GlobalRef.Instance.EditorCamera.enabled = false;
                }
            }
        }

    }
    private void RayCheck_SingleObject()
    {
        if (Input.GetMouseButtonDown(0))
        {
            //创建一条射线，它从主摄像头起始位置到鼠标当前位置
            Ray ray = UnityEngine.Camera.main.ScreenPointToRay(Input.mousePosition);
            Debug.DrawRay(ray.origin, ray.direction, Color.red);
            RaycastHit hit;
            //射出射线
            Physics.Raycast(ray, out hit);
        }
    }

    #endregion

    #region 本地快捷键体系

    /// <summary>
    /// Order each frame: Tab panel, Escape handling, F-click focus, camera handoff, pointer-over-UI
    /// check, then H/Escape UI hiding.
    /// </summary>
    private void ShortcutKeys()
    {
        ShowFunctionPanelTab();

        ExitApp_InUpdate();
        Focus_FocusThisPoint();

        ControllerSwitch();
        FindPointer();
        Shortcut_NoUIMode();
    }

    private void Shortcut_SendFrameSwitch()
    {

    }
    private void Shortcut_NoUIMode()
    {
        // While the UI is hidden, any frame with Escape held brings it back.
        if (NoUIMode)
        {
            if (Input.GetKey(KeyCode.Escape))
            {
                Advanced_HideUISwitch(false);
            }
        }
        else
        {
            if (Input.GetKey(KeyCode.H))
            {
                // H must be held for 1 s. For example, releasing at 0.6 s resets the timer and
                // nothing happens.
                if (HideUITimer < 1)
                {
                    HideUITimer += Time.deltaTime;
                }
                else
                {
                    Advanced_HideUISwitch(true);
                    HideUITimer = 0;
                }


            }

            if (Input.GetKeyUp(KeyCode.H))
            {
                HideUITimer = 0;
            }
        }
    }
    #endregion

    #region MGS界面管理模式

    #region 说明更新
    /// <summary>
    /// 更新版本信息及日期
    /// </summary>
    public void UI_UpdateVersionInfo()
    {
        // Replaces the placeholders once. After the first call the text no longer contains them,
        // so later calls change nothing.
        GlobalRef.Instance.DevelopmentInfo.descriptionText = GlobalRef.Instance.DevelopmentInfo.descriptionText.Replace("UnknownVersion", SysConfig.Instance.Version);
        GlobalRef.Instance.DevelopmentInfo.descriptionText = GlobalRef.Instance.DevelopmentInfo.descriptionText.Replace("UnknownRT", SysConfig.Instance.ReleaseTime);
        GlobalRef.Instance.DevelopmentInfo.windowDescription.text = GlobalRef.Instance.DevelopmentInfo.descriptionText;
    }
    #endregion

    /// <summary>
    /// 镜像旋转180度
    /// </summary>
    public void UI_MirrorPoints()
    {
        // Flips the point pool's x scale between -1 and 1, which reflects it along x.
        MirrorPoints = !MirrorPoints;
        PointsRotater.Instance.PointCloudPool.localScale = new Vector3(MirrorPoints ? -1 : 1,
            1, 1);

    }
    #region  输入用户管理
    /// <summary>
    /// 点击开始使用，进入输入密码界面
    /// </summary>
    public void PW_GetUserPassword()
    {
        // Toggles modal window 8.
        ModalWindowManagerControl(8);
    }

    /// <summary>
    /// 点击密码输入框或输入时提交更新
    /// </summary>
    public void PW_EnterPW()
    {
        UserPW = GlobalRef.Instance.PWInputField.text;
        Debug.Log("PW entered");
    }

    /// <summary>
    /// MGS风格的隐藏显示密码
    /// </summary>
    public void PW_ShowPW()
    {
        // Switches the field to plain text, stores the displayed masked text in TempPW and puts
        // UserPW on the text component. PW_HidePW reverses this and relies on this method having
        // run first.
        GlobalRef.Instance.PWInputField.contentType = TMP_InputField.ContentType.Alphanumeric;
        GlobalRef.Instance.PWInputField.inputType = TMP_InputField.InputType.Standard;
        TempPW = GlobalRef.Instance.PWInputField.textComponent.text;
        GlobalRef.Instance.PWInputField.textComponent.text = UserPW;
        Debug.Log("contentType: " + GlobalRef.Instance.PWInputField.contentType);
    }
    /// <summary>
    /// Restores the password content type and the text saved by PW_ShowPW.
    /// </summary>
    public void PW_HidePW()
    {
        GlobalRef.Instance.PWInputField.contentType = TMP_InputField.ContentType.Password;
        GlobalRef.Instance.PWInputField.inputType = TMP_InputField.InputType.Password;
        GlobalRef.Instance.PWInputField.textComponent.text = TempPW;
        Debug.Log("contentType: " + GlobalRef.Instance.PWInputField.contentType);
    }
    #endregion

    #region 最近活动
    public void Quit_ShowReasonWindow(string Title_Chn, string Description_Chn, string Title_Eng, string Description_Eng)
    {
        // Toggles window 9 before setting its texts, so calling this on an open window closes it.
        // Only the Chinese and English texts are set.
        ModalWindowManagerControl(9);

        switch (MultiLanguage.Instance.CurrentLanguage)
        {
            case MultiLanguage.PresetLanguage.Chinese:
                ModalWindowsGroup[9].titleText = ModalWindowsGroup[9].windowTitle.text = Title_Chn;
                ModalWindowsGroup[9].descriptionText = ModalWindowsGroup[9].windowDescription.text = Description_Chn;
                break;

            case MultiLanguage.PresetLanguage.English:
                ModalWindowsGroup[9].titleText = ModalWindowsGroup[9].windowTitle.text = Title_Eng;
                ModalWindowsGroup[9].descriptionText = ModalWindowsGroup[9].windowDescription.text = Description_Eng;
                break;
        }

    }
    #endregion

    #region  测试用
    public void TESTONLY()
    {
        Debug.Log("111111111111111111111111111111111111111111111111111111111");
    }
    #endregion

    #region UI弹窗方式

    /// <summary>
    /// 弹窗管理
    /// </summary>
    /// <param name="ModalWindow"></param>
    public void ModalWindowManagerControl(ModalWindowManager ModalWindow)
    {
        // Toggles: opens the window when it is closed, closes it when it is open.
        if (!ModalWindow.isOn)
        {
            ModalWindow.ModalWindowIn();
        }
        else
        {
            ModalWindow.ModalWindowOut();
        }

    }

    /// <summary>
    /// 弹窗管理 By索引
    /// </summary>
    /// <param name="windowIndex"></param>
    public void ModalWindowManagerControl(int windowIndex)
    {
        // windowIndex must be below ModalWindowsGroup.Count or indexing throws.
        if (!ModalWindowsGroup[windowIndex].isOn)
        {
            ModalWindowsGroup[windowIndex].ModalWindowIn();
        }
        else
        {
            ModalWindowsGroup[windowIndex].ModalWindowOut();
        }

    }

    /// <summary>
    /// Esc关闭弹窗使用，每次只关闭一个已打开的弹窗
    /// </summary>
    public void ModalWindowManagerControl()
    {
        // Closes the first open window in ModalWindowsGroup order and stops, so each Escape tap
        // closes one window.
        if (ModalWindowsGroup.Count > 0)
        {
            for (int i = 0; i < ModalWindowsGroup.Count; i++)
            {
                if (ModalWindowsGroup[i].isOn)
                {
                    ModalWindowsGroup[i].ModalWindowOut();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// 弹窗管理/By索引并修改窗口标题
    /// </summary>
    /// <param name="windowIndex"></param>
    public void ModalWindowManagerControl(int windowIndex, string titleText, string descriptionText)
    {
        // Sets the stored titleText and descriptionText before toggling. Unlike
        // Quit_ShowReasonWindow, it does not write the displayed text components directly.
        ModalWindowsGroup[windowIndex].titleText = titleText;
        ModalWindowsGroup[windowIndex].descriptionText = descriptionText;

        if (!ModalWindowsGroup[windowIndex].isOn)
        {
            ModalWindowsGroup[windowIndex].ModalWindowIn();
        }
        else
        {
            ModalWindowsGroup[windowIndex].ModalWindowOut();
        }
    }



    #endregion

    #region 消息提示
    //消息提示
    /// <summary>
    /// 自定义提示窗口，仅提供给控制内部提示
    /// </summary>
    /// <param name="Notification"></param>
    public void Notifications(Michsky.UI.ModernUIPack.NotificationManager Notification)
    {
        Notification.OpenNotification();
    }

    /// <summary>
    /// 信息提示窗口
    /// </summary>
    /// <param name="titleText"></param>
    /// <param name="descriptionText"></param>
    public void Notifications(string titleText, string descriptionText, bool DefaultColor = true)
    {
        // Sets and opens the shared notification, then colours the gradients at
        // GetChild(0).GetChild(0) and GetChild(0).GetChild(1); DefaultColor false uses
        // Gradient_Red. The notification's hierarchy must keep that shape.
        GlobalRef.Instance.UniversalNotification.title = titleText;
        GlobalRef.Instance.UniversalNotification.description = descriptionText;
        GlobalRef.Instance.UniversalNotification.UpdateUI();
        GlobalRef.Instance.UniversalNotification.OpenNotification();
        GlobalRef.Instance.UniversalNotification.transform.GetChild(0).GetChild(0).GetComponent<Michsky.UI.ModernUIPack.UIGradient>().EffectGradient = DefaultColor ? GlobalRef.Instance.Gradient_Main : GlobalRef.Instance.Gradient_Red;
        GlobalRef.Instance.UniversalNotification.transform.GetChild(0).GetChild(1).GetComponent<Michsky.UI.ModernUIPack.UIGradient>().EffectGradient = DefaultColor ? GlobalRef.Instance.Gradient_Main : GlobalRef.Instance.Gradient_Red;
    }

    public void Notifications(string titleTextC, string descriptionTextC, string titleTextE,
        string descriptionTextE, string titleTextK, string descriptionTextK, string titleTextJ, string descriptionTextJ, bool DefaultColor = true)
    {
        // Picks the text pair for the current language. Any other language keeps the previous
        // title and description.
        switch (MultiLanguage.Instance.CurrentLanguage)
        {
            case MultiLanguage.PresetLanguage.Chinese:
                GlobalRef.Instance.UniversalNotification.title = titleTextC;
                GlobalRef.Instance.UniversalNotification.description = descriptionTextC;
                break;
            case MultiLanguage.PresetLanguage.English:
                GlobalRef.Instance.UniversalNotification.title = titleTextE;
                GlobalRef.Instance.UniversalNotification.description = descriptionTextE;
                break;
            case MultiLanguage.PresetLanguage.Japanese:
                GlobalRef.Instance.UniversalNotification.title = titleTextJ;
                GlobalRef.Instance.UniversalNotification.description = descriptionTextJ;
                break;
            case MultiLanguage.PresetLanguage.Korean:
                GlobalRef.Instance.UniversalNotification.title = titleTextK;
                GlobalRef.Instance.UniversalNotification.description = descriptionTextK;
                break;
        }

        GlobalRef.Instance.UniversalNotification.UpdateUI();
        GlobalRef.Instance.UniversalNotification.OpenNotification();
        GlobalRef.Instance.UniversalNotification.transform.GetChild(0).GetChild(0).GetComponent<Michsky.UI.ModernUIPack.UIGradient>().EffectGradient = DefaultColor ? GlobalRef.Instance.Gradient_Main : GlobalRef.Instance.Gradient_Red;
        GlobalRef.Instance.UniversalNotification.transform.GetChild(0).GetChild(1).GetComponent<Michsky.UI.ModernUIPack.UIGradient>().EffectGradient = DefaultColor ? GlobalRef.Instance.Gradient_Main : GlobalRef.Instance.Gradient_Red;
    }
    #endregion

    #region 按下Tab，展现功能面板窗口

    private void ShowFunctionPanelTab()
    {
        // Tab toggles the function panel only while the terminal is closed.
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            if (GlobalRef.Instance.Terminal.IsClosed)
            {
                GlobalRef.Instance.FunctionPanelTab.AnimateWindow();
            }
        }
    }
    #endregion

    #region  Warning处理
    public void Warning_Developing()
    {
        Notifications("注意", "此项功能当前不可用,正在开发中",
            "Attention", "This feature is currently unavailable and is under development",
            "주의", "이 기능은 현재 사용할 수 없으며 개발 중입니다", "注意", "この機能は現在利用できません。開発中です", true);
    }
    #endregion



    #region 退出APP

    public void ExitApp()
    {
        Application.Quit();
    }

    /// <summary>
    /// Esc主菜单返回应用
    /// </summary>
    public void ExitMenuBehaviour()
    {
        // Escape menu: away from the homepage it returns there and restores panel alpha; on the
        // homepage it toggles window 4.
        if (!PanelState.Instance.IsMenuOpened(PanelState.TopPanels.Homepage))
        {
            PanelState.Instance.OpenTopPanel(PanelState.TopPanels.Homepage);
            SubCanvasController.Instance.SwitchAllHomepagePanelAlpha(true);

        }
        else
        {
            ModalWindowManagerControl(4);
        }
    }

    /// <summary>
    /// 重新加载应用
    /// </summary>
    public void ReloadApp()
    {
        // Runs ws_script's quit routine, then reloads the first scene in build order after 3 s.
        ws_script.Instance.QuitBehaviour();
        StartCoroutine(WaitToReload());
    }

    private IEnumerator WaitToReload()
    {
        yield return new WaitForSeconds(3.0f);
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
    }

    /// <summary>
    /// 解决长按Escape两次弹出的问题
    /// </summary>
    private void ExitApp_InUpdate()
    {
        // A long hold toggles window 4 once after 1 s, and EscapeLock blocks repeats until
        // release. On a release under 1 s, one open window closes. For example, a 0.3 s tap closes
        // a window; a 1.5 s hold opens window 4 and the release does nothing more.
        if (Input.GetKey(KeyCode.Escape))
        {
            if (HoldEscapeTimer < 1)
            {
                HoldEscapeTimer += Time.deltaTime;
            }
            else if (HoldEscapeTimer >= 1)
            {
                if (!EscapeLock)
                {
                    ModalWindowManagerControl(4);
                }
                EscapeLock = true;
            }
        }

        // The release check runs after the hold check, so the timer and lock reset only once the
        // key is up.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (HoldEscapeTimer < 1)
            {
                ModalWindowManagerControl();
            }
            HoldEscapeTimer = 0;
            EscapeLock = false;
        }
    }
    #endregion

    #region 文本处理
    /// <summary>
    /// 计算中文和空格在指定字符串中占据的空间
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public int GetStringBytes(string str)
    {
        //将字符串转换成字符数组
        byte[] bytes = Encoding.Unicode.GetBytes(str);

        // Encoding.Unicode gives two little-endian bytes per UTF-16 unit. Each low byte counts 1,
        // and each high byte counts 1 only if nonzero, so units below 256 count 1 and others count
        // 2. For example, "a中" gives the bytes 61 00 2D 4E and a count of 3. An empty string gives
        // 0, and null throws.
        int count = 0;
        for (int i = 0; i < bytes.GetLength(0); i++)
        {
            if (i % 2 == 0)
                count = count + 1;
            else if (bytes[i] > 0)
                count = count + 1;
        }

        return count;
    }
    #endregion

    #region 根据浮点数大小返回对应颜色

    public Color GetRGBByFloat(float Value, Range range)
    {
        return BoxColor;
    }

    #endregion

    #region 通用功能

    #region 按下鼠标发光射线指定UI获取父物体

    /// <summary>
    /// Ray-casts the pointer against this canvas's GraphicRaycaster only and returns the first hit,
    /// or null. The canvas must have a GraphicRaycaster.
    /// </summary>
    public GameObject GetOverUI(GameObject canvas)
    {
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = Input.mousePosition;

        GraphicRaycaster gr = canvas.GetComponent<GraphicRaycaster>();
        List<RaycastResult> results = new List<RaycastResult>();
        gr.Raycast(eventData, results);

        if (results.Count > 0)
        {
            Debug.Log(results[0].gameObject.name);
            return results[0].gameObject;
        }
        return null;

    }
    #endregion

    #endregion

    #region 对UI方法进行抽象自定义封装动画效果

    #region 查找可供调用的UI初始量
    /// <summary>
    /// Editor context-menu command. It rebuilds textures_sprite from textures, using each whole
    /// texture with a centred pivot.
    /// </summary>
    [ContextMenu("InspectorUpdate: TextureToSprite")]
    private void InspectorUpdate_TextureToSprite()
    {
        for (int i = 0; i < textures.Length; i++)
        {
            textures_sprite[i] = Sprite.Create(textures[i], new Rect(0, 0, textures[i].width, textures[i].height), new Vector2(0.5f, 0.5f));
        }
    }
    /// <summary>
    /// Names the dropdown items "0", "1", "2" and so on and gives each its sprite. Run
    /// TextureToSprite first; dropdownItems needs at least textures.Length entries.
    /// </summary>
    [ContextMenu("InspectorUpdate: TextureDropDown")]
    private void InspectorUpdate_TextureDropDown()
    {
        for (int i = 0; i < textures.Length; i++)
        {
            GlobalRef.Instance.Mode_FixedMulticolor.dropdownItems[i].itemName = i.ToString();
            GlobalRef.Instance.Mode_FixedMulticolor.dropdownItems[i].itemIcon = textures_sprite[i];
        }
    }
    #endregion



    #region WindowManager 更新面板函数

    public void WindowManager_UpdatePanel(Michsky.UI.ModernUIPack.WindowManager WM)
    {
        // The size is taken from the first child of the current window's object.
        float panelHeight = WM.windows[WM.currentWindowIndex].windowObject.transform.GetChild(0).GetComponent<RectTransform>().rect.height;   //获取当前面板高度用于新面板的生成比例
        float panelWidth = WM.windows[WM.currentWindowIndex].windowObject.transform.GetChild(0).GetComponent<RectTransform>().rect.width;    //获取当前面板宽度用于新面板的生成比例

        RectTransform UIParentContainer = WM.transform.parent.GetComponent<RectTransform>();
        // The container animates over 0.3 s to the panel's width and to its height plus 55.
        UIParentContainer.DOSizeDelta(new Vector2(panelWidth, panelHeight + 55), 0.3f);

        RectTransform UIRootContainer = UIParentContainer.parent.parent.GetComponent<RectTransform>();
        float canvasWidth = Michsky.UI.Shift.CanvasManager.Instance.ScaledWidth;
        float canvasHeight = Michsky.UI.Shift.CanvasManager.Instance.ScaleHeight;

        // x is clamped to [0, canvasWidth - 100 - panelWidth] and y to
        // [panelHeight + 305 - canvasHeight, 0]. E.g. canvasWidth 1920 and panelWidth 400 give a max
        // x of 1420; canvasHeight 1080 and panelHeight 500 give a min y of -275.
        float MaxPosX = canvasWidth - 100 - panelWidth;
        float MinPosX = 0;
        float MaxPosY = 0;
        float MinPosY = panelHeight + 305 - canvasHeight;

        // Each axis is clamped separately, and the position is tweened over 0.3 s only when a
        // bound was crossed.
        Vector3 FinalPosValue = UIParentContainer.localPosition;
        bool NeedMove = false;

        if (UIParentContainer.localPosition.x > MaxPosX)
        {
            FinalPosValue = new Vector3(MaxPosX, FinalPosValue.y, 0);
            NeedMove = true;
        }
        if (UIParentContainer.localPosition.x < MinPosX)
        {
            FinalPosValue = new Vector3(MinPosX, FinalPosValue.y, 0);
            NeedMove = true;
        }
        if (UIParentContainer.localPosition.y > MaxPosY)
        {
            FinalPosValue = new Vector3(FinalPosValue.x, MaxPosY, 0);
            NeedMove = true;
        }
        if (UIParentContainer.localPosition.y < MinPosY)
        {
            FinalPosValue = new Vector3(FinalPosValue.x, MinPosY, 0);
            NeedMove = true;
        }
        if (NeedMove)
        {
            UIParentContainer.DOLocalMove(FinalPosValue, 0.3f);
        }
    }

    #endregion

    #region 检查设备参数

    public void CheckDeviceInfo()
    {

        // Builds a multi-line summary from SystemInfo, shows it in DeviceInfoText and logs it.
        StringBuilder sb = new StringBuilder();

        //系统产品名
        sb.AppendLine("System: " + SystemInfo.operatingSystem);
        sb.AppendLine("Device: " + SystemInfo.deviceModel);

        //cpu：处理器型号,线程数量
        sb.AppendLine("CPU: " + SystemInfo.processorType + " " + SystemInfo.processorCount.ToString() + " Core");

        //显示卡：显示卡型号, 显卡ID,显存大小
        sb.AppendLine("GPU: " + SystemInfo.graphicsDeviceName + " " + SystemInfo.graphicsMemorySize.ToString() + " MB ID - " + SystemInfo.graphicsDeviceID.ToString());

        sb.AppendLine("GPU Vendor: " + SystemInfo.graphicsDeviceVendor + " " + SystemInfo.graphicsDeviceVersion);

        //系统内存: 系统总的 RAM MB
        sb.AppendLine("Memory: " + SystemInfo.systemMemorySize.ToString() + " MB");

        sb.AppendLine("Battery: " + SystemInfo.batteryLevel.ToString() + " " + SystemInfo.batteryStatus.ToString());

        GlobalRef.Instance.DeviceInfoText.text = sb.ToString();
        Debug.Log("DeviceInfo: " + sb.ToString());

    }

    public void ShowDeviceInfo()
    {
        // Toggles the text and fills it only when it becomes visible.
        GlobalRef.Instance.DeviceInfoText.gameObject.SetActive(!GlobalRef.Instance.DeviceInfoText.gameObject.activeSelf);
        if (GlobalRef.Instance.DeviceInfoText.gameObject.activeSelf)
        {
            CheckDeviceInfo();
        }
    }

    #endregion

    #region 适配语言切换

    /// <summary>
    /// 按窗口名称查找对应索引，未找到时返回0
    /// </summary>
    /// <param name="WM"></param>
    /// <param name="windowname"></param>
    /// <returns></returns>
    public int GetWindowManagerIndex(Michsky.UI.ModernUIPack.WindowManager WM, string windowname)
    {
        // Returns the first match. A match at index 0 and no match both return 0.
        for (int i = 0; i < WM.windows.Count; i++)
        {
            if (WM.windows[i].windowName == windowname)
            {
                return i;
            }
        }
        return 0;
    }

    #endregion
    #endregion

    #region Gizmo

    public void OnDragStart(Gizmo gizmo)
    {
        dragStartPosition = gizmo.transform.position;
        Debug.Log("DragStart");

    }

    public void OnDragUpdate(Gizmo gizmo)
    {
        // On every drag frame this marks fence editing, pauses camera control, refreshes the
        // edited fence's labels, laser frame and walls, and redraws every fence.
        ElectronicFenceGenerator.Instance.NowMovingPointsOrShape = true;
        MouseRViz.Instance.ControlPause = true;
        ElectronicFenceGenerator.Instance.UpdatePointTextAndInfoPosition();
        ElectronicFenceGenerator.Instance.CurrentEditingEFS.UpdateLaserFrame();
        ElectronicFenceGenerator.Instance.CurrentEditingEFS.UpdateWallTransform();

        for (int i = 0; i < ElectronicFenceGenerator.Instance.ElectronicFenceSystem.Count; i++)
        {
            ElectronicFenceGenerator.Instance.ElectronicFenceSystem[i].ElectronicFenceDrawer.Draw();
        }


        Debug.Log("DragUpdate");
    }

    public void OnDragEnd(Gizmo gizmo)
    {
        // Ends editing, resumes the camera and pushes the fence data.
        ElectronicFenceGenerator.Instance.NowMovingPointsOrShape = false;
        MouseRViz.Instance.ControlPause = false;
        ElectronicFenceGenerator.Instance.UpdateDataInWebConnection();

        // EFChanged is set only if the gizmo moved. Unity's Vector3 != allows a tiny tolerance, so
        // a drag that ends almost exactly where it started counts as no change.
        if (dragStartPosition != gizmo.transform.position)
        {
            WebConnection.Instance.EFChanged = true;
            Debug.Log("EFChanged here!");

        }
        Debug.Log("DragEnd");
    }

    public void OnChangeSelectObject(ObjectSelectionChangedEventArgs args)
    {
        // Ignored while M is held; ControllerSwitch also hands control to the editor camera while
        // M is down.
        if (!Input.GetKey(KeyCode.M))
        {

            SelectedObjCenter = Vector3.zero;
            // The list is rebuilt from scratch on each change.
            ElectronicFenceSelectedObjects.Clear();
            if (args.SelectedObjects.Count > 0)
            {
                for (int i = 0; i < args.SelectedObjects.Count; i++)
                {
                    // Only objects tagged ElectronicFenceSelectedObjects are counted.
                    if (args.SelectedObjects[i].tag == ("ElectronicFenceSelectedObjects"))
                    {
                        ElectronicFenceSelectedObjects.Add(args.SelectedObjects[i]);
                    }
                    // True just after a tagged object is added. For example, tagged objects at
                    // (0,0,0) then (2,0,0) give a centre of 0, then 0 + (2 - 0)/2 = 1 on x.
                    if (ElectronicFenceSelectedObjects.Contains(args.SelectedObjects[i]))
                    {
                        // Resets all fence states, then looks for the fence whose root is the
                        // selected object's grandparent; the object therefore needs two parents.
                        ElectronicFenceGenerator.Instance.ResetAllEFState();
                        for (int j = 0; j < ElectronicFenceGenerator.Instance.ElectronicFenceSystem.Count; j++)
                        {
                            if (ElectronicFenceGenerator.Instance.ElectronicFenceSystem[j].ElectronicFence == args.SelectedObjects[i].transform.parent.parent.gameObject)
                            {

                                ElectronicFenceGenerator.Instance.CurrentEditingEFS = ElectronicFenceGenerator.Instance.ElectronicFenceSystem[j];
                                ElectronicFenceGenerator.Instance.UpdateCurrentEditingEFSIndex();
                                ElectronicFenceGenerator.Instance.UI_ReNameElectronicFence.text = ElectronicFenceGenerator.Instance.CurrentEditingEFS.ElectronicFenceInfo.text;

                                switch (MultiLanguage.Instance.CurrentLanguage)
                                {
                                    case MultiLanguage.PresetLanguage.Chinese:
                                        ElectronicFenceGenerator.Instance.TipsUpdate("已变更当前编辑的电子围栏为:" + ElectronicFenceGenerator.Instance.CurrentEditingEFS.ElectronicFenceName);
                                        break;
                                    case MultiLanguage.PresetLanguage.English:
                                        ElectronicFenceGenerator.Instance.TipsUpdate("Change editing E-Fence to:" + ElectronicFenceGenerator.Instance.CurrentEditingEFS.ElectronicFenceName);
                                        break;
                                }
                                // Stops at the first matching fence.
                                break;
                            }
                        }
                        // A running mean, so the centre is right after each fence object.
                        SelectedObjCenter += (args.SelectedObjects[i].transform.position - SelectedObjCenter) / ElectronicFenceSelectedObjects.Count;
                        CameraFocusCenter = SelectedObjCenter;
                    }
                }
            }
            else
            {
                // An empty selection also ends any fence move and resumes camera control.
                ElectronicFenceGenerator.Instance.NowMovingPointsOrShape = false;
                MouseRViz.Instance.ControlPause = false;
                SelectedObjCenter = Vector3.zero;
                ElectronicFenceSelectedObjects.Clear();

            }
        }
    }
    #endregion

    #region FirePoint_BButton 事件
    /// <summary>
    /// 暂停/继续，恢复播放/暂停播放
    /// </summary>
    public void PointsPlayPause()
    {

        // Toggles playback: a WebSocket source through its pause key, a UDP source through
        // ifPause, and otherwise the local file player.
        if (ws_script.Instance.EnableNetSource)
        {
            if (isWebSocketConnectLidar)
            {
                ws_script.Instance.OnPauseKey();
            }
            else
            {
                UDPClient.Instance.ifPause = !UDPClient.Instance.ifPause;
            }

        }
        else
        {
            lordalio.LocalDataPlayer.Instance.Player_PlayPause();
        }

    }

    /// <summary>
    /// 暂停/继续，恢复播放/暂停播放 By参数
    /// </summary>
    /// <param name="Pause">Pause： true | Resume: false</param>
    public void PointsPlayPause(bool Pause)
    {
        // Pause true pauses and false resumes, on whichever source is active.
        if (ws_script.Instance.EnableNetSource)
        {
            if (isWebSocketConnectLidar)
            {
                if (Pause)
                {
                    ws_script.Instance.PauseOnly();
                }
                else
                {
                    ws_script.Instance.ResumeOnly();
                }
            }
            else
            {
                UDPClient.Instance.ifPause = Pause;
            }

        }
        else
        {
            if (Pause)
            {
                lordalio.LocalDataPlayer.Instance.Player_Pause();
            }
            else
            {
                lordalio.LocalDataPlayer.Instance.Player_Play();
            }


        }

    }

    #endregion
    #endregion
}
