/*
 * Publishes one component per scene as a static entry point to scene-wired references: a public
 * field for each UI widget, scene object or component, grouped by kind, and a static Instance set
 * in Awake. The class holds no logic besides that assignment, so every behaviour lives in the
 * scripts that read these fields, and each read depends on the scene having filled the field
 * beforehand.
 */
using BestHTTP.Examples.Websockets;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// The scene's registry of UI objects and scene components. Every field is wired in the scene
/// (the host's scene builder does it before the first Awake); the other scripts reach them through
/// GlobalRef.Instance. Global.Awake already uses it, so this component must wake before Global.
/// </summary>
public class GlobalRef : MonoBehaviour
{
    /// <summary>
    /// Null until Awake runs; if the scene holds more than one GlobalRef, each Awake overwrites it,
    /// so the last one to wake wins.
    /// </summary>
    public static GlobalRef Instance;

    #region 场景组件
    /// <summary>
    /// The Header attributes only group the fields in the Unity Inspector; they have no effect at
    /// runtime.
    /// </summary>
    [Header("Scene components")]
    public CameraRViz CameraRViz;
    /// <summary>
    /// The editor camera of the runtime editor; only enabled/disabled.
    /// </summary>
    public Behaviour EditorCamera;
    /// <summary>
    /// The post-processing layer type comes from the UnityEngine.Rendering.PostProcessing namespace
    /// imported above.
    /// </summary>
    public PostProcessLayer postProcessLayer;
    /// <summary>
    /// Written fully qualified because the CommandTerminal namespace is not among the usings.
    /// </summary>
    public CommandTerminal.Terminal Terminal;
    /// <summary>
    /// The LiDAR's WebSocket stream.
    /// </summary>
    public ws_script WebSocket_Default;
    /// <summary>
    /// The web source's socket.
    /// </summary>
    public WebConnection WebSocket_Zalvitix;
    #endregion

    #region 场景物体
    /// <summary>
    /// Plain GameObject references; other scripts typically switch them with SetActive, so a field
    /// left unset shows up as a null reference in the script that uses it.
    /// </summary>
    [Header("Scene objects")]
    public GameObject RadialGridLiner;
    public GameObject Logo1;
    public GameObject Logo2;
    public GameObject FPSText;
    public GameObject FallBackShader;
    public GameObject Mode_CameraImage;
    public GameObject Mode_CustomMultiType;
    public GameObject DebugColorSample;
    public GameObject NormalColorSample;
    public GameObject TypeColorSample;
    public GameObject CamFusionSample;
    public GameObject RangeLimitFrame;
    public GameObject TypeLimitFrame;
    public GameObject SingleNetBlock1;
    public GameObject SingleNetBlock2;
    /// <summary>
    /// Parent of the modal windows; its child order gives the window indices Global uses.
    /// </summary>
    public Transform ModalWindowsGroups;
    #endregion

    #region 文本
    /// <summary>
    /// TextMeshPro labels whose text other scripts write; nothing here sets their content.
    /// </summary>
    [Header("Texts")]
    public TextMeshProUGUI ColorModeInfo;
    public TextMeshProUGUI RenderModeInfo;
    public TextMeshProUGUI LowValue;
    public TextMeshProUGUI HighValue;
    public TextMeshProUGUI IntensityRangeLimitValue;
    public TextMeshProUGUI DistanceRangeLimitValue;
    public TextMeshProUGUI PointsSelectorText;
    public TextMeshProUGUI DeviceInfoText;
    public TextMeshProUGUI Focus_Infos0;
    public TextMeshProUGUI Focus_Infos1;
    public TextMeshProUGUI Focus_Infos2;
    public TextMeshProUGUI Focus_Infos3;
    public TextMeshProUGUI Focus_Infos4;
    public TextMeshProUGUI Focus_Infos5;
    #endregion

    #region 输入框
    /// <summary>
    /// TMP input fields; any parsing of their text into addresses, ports or numbers happens in the
    /// scripts that read them.
    /// </summary>
    [Header("Input fields")]
    public TMP_InputField LiDARIPInputField;
    public TMP_InputField LiDARIPInputField_Secondary;
    public TMP_InputField LiDARPortInputField;
    public TMP_InputField LiDARPortInputField_Secondary;
    public TMP_InputField ZalvitixIPInputField;
    public TMP_InputField ZalvitixPortInputField;
    public TMP_InputField PointCloudBufferInputField;
    public TMP_InputField SlowFlightLengthInputField;
    public TMP_InputField FastFlightLengthInputField;
    public TMP_InputField PWInputField;
    public TMP_InputField LiDARIP_A;
    public TMP_InputField LiDARIP_B;
    public TMP_InputField LiDARIP_C;
    public TMP_InputField LiDARIP_D;
    public TMP_InputField LiDARPort_A;
    public TMP_InputField LiDARPort_B;
    public TMP_InputField LiDARPort_C;
    public TMP_InputField LiDARPort_D;
    #endregion

    #region 滑条、选择器、下拉框、开关
    /// <summary>
    /// The sliders mix two kinds: the Michsky Shift SliderManager wrappers, and one plain
    /// UnityEngine.UI Slider.
    /// </summary>
    [Header("Sliders")]
    public Michsky.UI.Shift.SliderManager BGIntensitySlider;
    public Michsky.UI.Shift.SliderManager IntensityRangeLimitSlider;
    public Michsky.UI.Shift.SliderManager DistanceRangeLimitSlider;
    public Michsky.UI.Shift.SliderManager DynamicPointsDecaySlider;
    public Michsky.UI.Shift.SliderManager StaticPointsDecaySlider;
    public Michsky.UI.Shift.SliderManager PixelSizeSlider;
    public Slider Mode_FixedSingleColor;

    [Header("Selectors and dropdowns")]
    public Michsky.UI.Shift.HorizontalSelector ColorModeSelector;
    public Michsky.UI.Shift.HorizontalSelector RenderModeSelector;
    public Michsky.UI.Shift.HorizontalSelector Mode_CustomGradient;
    public Michsky.UI.Shift.HorizontalSelector AntiAliasingSelector;
    /// <summary>
    /// These two dropdowns come from the Michsky ModernUIPack namespace, not from Shift like the
    /// selectors above.
    /// </summary>
    public Michsky.UI.ModernUIPack.CustomDropdown FontSizeDropdown;
    public Michsky.UI.ModernUIPack.CustomDropdown Mode_FixedMulticolor;

    [Header("Switches")]
    public Toggle GridSwitch;
    public Michsky.UI.Shift.SwitchManager NetSwitch;
    #endregion

    #region 面板、窗口、通知
    [Header("Panels, windows, notifications")]
    public CanvasGroup MainPanels;
    public CanvasGroup TypeLimitBlocker;
    public CanvasGroup Connecting;
    public Image ShowColorSettingButton;
    public Michsky.UI.Shift.ModalWindowManager DevelopmentInfo;
    public Michsky.UI.Shift.FriendsPanelManager FunctionPanelTab;
    public Michsky.UI.Shift.FriendsPanelManager CamConfig;
    public Michsky.UI.ModernUIPack.NotificationManager UniversalNotification;
    #endregion

    #region 渐变
    [Header("Gradients")]
    public Gradient Gradient_Main = new Gradient();
    public Gradient Gradient_Red = new Gradient();
    #endregion

    /// <summary>
    /// Only publishes the instance; it does not check the wired fields, so a missing reference
    /// fails later in whichever script reads it.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }
}
