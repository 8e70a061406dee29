/*
 * Steps through the points of one captured point-cloud frame, a "super slow motion" view. The
 * capture button enters the mode, and StoreCurrentFrame then supplies the point count and frame
 * id. While playing, Update advances CurrentSlowMotionIndex by SlowMotionUpdateLength each time
 * its timer passes SlowMotionUpdateFrequency. Every change of the index, whether from Update, the
 * previous/next buttons or the slider, goes through UpdateSlowMotionMesh, which passes the index
 * to PointCloud.Instance.UpdateMesh and refreshes the counter text. Normal playback, shader mode
 * and notifications are handled through Global.Instance, and other code reaches this component
 * through the static Instance.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class SuperSlowMotion : MonoBehaviour
{
    public Image PlayIcon;
    public Sprite Play;
    public Sprite Pause;
    public TextMeshProUGUI CaptureTip;

    /// <summary>
    /// Seconds between automatic steps; Button_ChangeUpdateFrequency keeps it between 0 and 1.
    /// </summary>
    public float SlowMotionUpdateFrequency = 1f;
    /// <summary>
    /// Points added per automatic step; the length buttons keep it between 1 and 1000.
    /// </summary>
    public int SlowMotionUpdateLength = 1;
    /// <summary>
    /// Id of the captured frame, shown on the capture tip; StoreCurrentFrame sets it and a reset
    /// zeroes it.
    /// </summary>
    int FrameIndex;

    public GameObject Capture_0;
    public GameObject Capture_1;


    public TextMeshProUGUI PlayStateTips;
    public TextMeshProUGUI UpdateLengthTips;

    /// <summary>
    /// 在超慢动作模式下的点数
    /// </summary>
    [HideInInspector] public int SlowMotionTotalPoints;
    /// <summary>
    /// Every button and slider handler checks this flag and, when it is false, only posts the
    /// "capture one frame first" notification.
    /// </summary>
    [HideInInspector] public bool IsSuperSlowMotionMode;
    bool IsPlaying;
    /// <summary>
    /// Set when the mode is entered; this class never clears it.
    /// </summary>
    [HideInInspector] public bool NeedCapture;
    /// <summary>
    /// 在超慢动作模式下的当前帧数
    /// </summary>
    public int CurrentSlowMotionIndex;

    public Michsky.UI.Shift.SliderManager SuperSlowMotionSlider;
    float SlowMotionUpdateTimer;

    public static SuperSlowMotion Instance;
    bool IsDragingSlider;
    bool IsHoldChangeLengthIncreasing;
    bool IsHoldChangeLengthDecreasing;
    bool ChangeNextLength;

    /// <summary>
    /// Seconds since the length button was pressed; only a new press resets it.
    /// </summary>
    float ChangeLengthTimer;

    [HideInInspector] public bool PhantomMode;
    [HideInInspector] public int IsCputrueFromOnlineData;
    void Awake()
    {
        // The first instance to wake keeps the slot, and later instances leave it unchanged.
        if (Instance == null)
        {
            Instance = this;
        }
    }   
    void Start()
    {
        UpdateStateTips();
        CaptureTip.text = "Captrue!";
    }

    // Update is called once per frame
    void Update()
    {
        // Auto-stepping pauses while the slider is being dragged, so the timer does not fight the
        // user's drag.
        if (IsPlaying && IsSuperSlowMotionMode && !IsDragingSlider)
        {
            // The timer only grows on frames that do not step. With a frequency of 0, one frame
            // adds deltaTime and the next frame steps, so the view advances every second frame.
            if (SlowMotionUpdateTimer > SlowMotionUpdateFrequency)
            {
                if (CurrentSlowMotionIndex < SlowMotionTotalPoints)
                {
                    // Example: total 100, index 95 and length 10 gives 105, so the index is
                    // clamped to 100. The following step sees index equal to total and wraps to 0,
                    // so the last point is always shown once.
                    if ((CurrentSlowMotionIndex + SlowMotionUpdateLength) < SlowMotionTotalPoints)
                    {
                        CurrentSlowMotionIndex += SlowMotionUpdateLength;
                    }
                    else
                    {
                        CurrentSlowMotionIndex = SlowMotionTotalPoints;
                    }
                }
                else if (CurrentSlowMotionIndex == SlowMotionTotalPoints)
                {
                    CurrentSlowMotionIndex = 0;
                }
                UpdateSlowMotionMesh();
                Slider_UpdateSliderUI();
                SlowMotionUpdateTimer = 0f;
            }
            else
            {
                SlowMotionUpdateTimer += Time.deltaTime;
            }
        }

        // While a length button is held, nothing changes for the first 0.4 s. After that the
        // length changes by 1 each frame until 1.6 s, by 2 until 2 s, by 5 until 3 s, and by 10
        // from then on. The rate therefore depends on frame rate.
        if (IsHoldChangeLengthIncreasing || IsHoldChangeLengthDecreasing)
        {
            ChangeLengthTimer += Time.deltaTime;
            if (ChangeLengthTimer >= .4f && ChangeLengthTimer < 1.6f)
            {
                Button_ChangeUpdateLength(IsHoldChangeLengthIncreasing, 1);
            }
            else if (ChangeLengthTimer >= 1.6f && ChangeLengthTimer < 2f)
            {
                Button_ChangeUpdateLength(IsHoldChangeLengthIncreasing, 2);
            }
            else if (ChangeLengthTimer >= 2f && ChangeLengthTimer < 3f)
            {
                Button_ChangeUpdateLength(IsHoldChangeLengthIncreasing, 5);
            }
            else if (ChangeLengthTimer >= 3f)
            {
                Button_ChangeUpdateLength(IsHoldChangeLengthIncreasing, 10);
            }
        }
    }
    /// <summary>
    /// Runs after a capture. It sizes the slider to 0..total, shows the frame id and pauses normal
    /// point playback.
    /// </summary>
    public void StoreCurrentFrame(int total, int frameIndex)
    {
        SlowMotionTotalPoints = total;
        FrameIndex = frameIndex;
        Slider_InitializeSliderUI();
        UpdateCaptrueButtonUI(true);
        Debug.Log($"StoreCurrentFrame TotalPoints: {SlowMotionTotalPoints}");
        Global.Instance.PointsPlayPause(true);
    }

    /// <summary>
    /// Capture_0 and Capture_1 are shown one at a time, as the before-capture and after-capture
    /// states.
    /// </summary>
    void UpdateCaptrueButtonUI(bool CaptrueDone)
    {
        if (CaptrueDone)
        {
            CaptureTip.text = "ID:" + FrameIndex;
        }
        else
        {
            CaptureTip.text = "Captrue!";
        }
        Capture_0.SetActive(!CaptrueDone);
        Capture_1.SetActive(CaptrueDone);
    }

    /// <summary>
    /// Leaving the mode resumes normal playback and restores the shader mode used before the
    /// capture.
    /// </summary>
    public void Button_StopSlowMotionMode()
    {
        if (IsSuperSlowMotionMode)
        {
            Global.Instance.Notifications("超慢动作", "已恢复数据播放", "Slow motion", "Data playback has resumed", "초슬로 모션", "데이터 재생이 복구되었습니다.", "超スローモーション", "データ再生が復元されました。", true);
            ResetSuperSlowMotionMode();
            Global.Instance.PointsPlayPause(false);
            Global.Instance.Color_ChangeToLastShaderMode();
        }
        else
        {
            Global.Instance.Notifications("超慢动作", "请先捕获一帧点云数据!", "Slow motion", "Please capture one frame point cloud data first", "초슬로 모션", "먼저 한 프레임의 점군 데이터를 캡처하세요!", "超スローモーション", "まず1フレームの点群データをキャプチャしてください！", true);
        }
    }


    /// <summary>
    /// Does nothing outside the mode. Otherwise it stops playing, zeroes the counters, shrinks the
    /// slider to 0..0 and brings back the empty state label.
    /// </summary>
    public void ResetSuperSlowMotionMode()
    {
        if (IsSuperSlowMotionMode)
        {
            SlowMotionTotalPoints = 0;
            FrameIndex = 0;
            SlowMotionUpdateTimer = 0;
            CurrentSlowMotionIndex = 0;
            IsSuperSlowMotionMode = IsPlaying = false;
            UpdateCaptrueButtonUI(false);
            UpdatePlayIconImage();
            Slider_InitializeSliderUI();
            UpdateStateTips();
        }
    }

    /// <summary>
    /// Phantom mode forces colour mode 2 before every mesh update, so it applies from the next step
    /// without any other call.
    /// </summary>
    public void UpdateSlowMotionMesh()
    {
        if (PhantomMode)
        {
            if (Global.Instance.ColorMode != 2)
            {
                Global.Instance.ChangeColorModeTo(2);
            }
        }
        PointCloud.Instance.UpdateMesh(CurrentSlowMotionIndex);
        UpdateStateTips();
    }


    public void Button_PlayOrPause()
    {
        if (IsSuperSlowMotionMode)
        {
            IsPlaying = !IsPlaying;
            UpdatePlayIconImage();
        }
        else
        {
            Global.Instance.Notifications("超慢动作", "请先捕获一帧点云数据!", "Slow motion", "Please capture one frame point cloud data first", "초슬로 모션", "먼저 한 프레임의 점군 데이터를 캡처하세요!", "超スローモーション", "まず1フレームの点群データをキャプチャしてください！", true);
        }

    }

    void UpdatePlayIconImage()
    {
        if (IsPlaying)
        {
            PlayIcon.sprite = Play;
        }
        else
        {
            PlayIcon.sprite = Pause;
        }
    }

    /// <summary>
    /// Shows "[index/total]" once a frame is stored. Otherwise it shows an empty label, for Chinese
    /// and English only; other languages keep whatever text was there.
    /// </summary>
    void UpdateStateTips()
    {
        if (SlowMotionTotalPoints > 0)
        {
            PlayStateTips.text = $"[{CurrentSlowMotionIndex}/{SlowMotionTotalPoints}]";
        }
        else
        {
            switch (MultiLanguage.Instance.CurrentLanguage)
            {
                case MultiLanguage.PresetLanguage.Chinese:
                    PlayStateTips.text = $"[空]";
                    break;
                case MultiLanguage.PresetLanguage.English:
                    PlayStateTips.text = $"[Empty]";
                    break;
            }
        }
    }

    /// <summary>
    /// A manual step stops auto-play and always moves by exactly 1, ignoring
    /// SlowMotionUpdateLength. Previous at 0 jumps to the total, and next at the total jumps to 0.
    /// </summary>
    public void Button_PreviousOrNext(bool IsPrevious)
    {
        if (IsSuperSlowMotionMode)
        {
            IsPlaying = false;
            UpdatePlayIconImage();
            //超慢动作模式下操作才会看上去有效果
            if (IsPrevious)
            {
                if (CurrentSlowMotionIndex > 0)
                {
                    CurrentSlowMotionIndex--;
                }
                else if (CurrentSlowMotionIndex == 0)
                {
                    CurrentSlowMotionIndex = SlowMotionTotalPoints;
                }
            }
            else
            {
                if (CurrentSlowMotionIndex < SlowMotionTotalPoints)
                {
                    CurrentSlowMotionIndex++;
                }
                else if (CurrentSlowMotionIndex == SlowMotionTotalPoints)
                {
                    CurrentSlowMotionIndex = 0;
                }
            }
            UpdateSlowMotionMesh();
            Slider_UpdateSliderUI();
        }
        else
        {
            Global.Instance.Notifications("超慢动作", "请先捕获一帧点云数据!", "Slow motion", "Please capture one frame point cloud data first", "초슬로 모션", "먼저 한 프레임의 점군 데이터를 캡처하세요!", "超スローモーション", "まず1フレームの点群データをキャプチャしてください！", true);
        }
    }


    public void Button_ChangeUpdateFrequency(bool IsIncrease)
    {
        if (IsIncrease)
        {
            SlowMotionUpdateFrequency += 0.1f;
        }
        else
        {
            SlowMotionUpdateFrequency -= 0.1f;
        }
        // Steps of 0.1, clamped to 0..1, so repeated presses stop at the bounds.
        SlowMotionUpdateFrequency = Mathf.Clamp(SlowMotionUpdateFrequency, 0f, 1f);
    }

    public void Slider_ChangeUpdateFrequency(UnityEngine.UI.Slider slider)
    {
        // Divides the slider value by -10 and does not clamp it; a slider value of -5 gives 0.5
        // seconds.
        SlowMotionUpdateFrequency = slider.value / -10f;
    }

    /// <summary>
    /// A single click changes the length by 1. The overload below takes larger amounts for the
    /// held-button acceleration in Update.
    /// </summary>
    public void Button_ChangeUpdateLength(bool IsIncrease)
    {
        if (IsIncrease)
        {
            SlowMotionUpdateLength++;
        }
        else
        {
            SlowMotionUpdateLength--;
        }
        SlowMotionUpdateLength = Mathf.Clamp(SlowMotionUpdateLength, 1, 1000);
        UpdateLengthTips.text = SlowMotionUpdateLength.ToString();
    }

    public void Button_ChangeUpdateLength(bool IsIncrease,int Length)
    {
        if (IsIncrease)
        {
            SlowMotionUpdateLength += Length;
        }
        else
        {
            SlowMotionUpdateLength -= Length;
        }
        SlowMotionUpdateLength = Mathf.Clamp(SlowMotionUpdateLength, 1, 1000);
        UpdateLengthTips.text = SlowMotionUpdateLength.ToString();
    }

    /// <summary>
    /// Restarts the hold timer and sets exactly one direction flag, which Update reads every frame.
    /// </summary>
    public void Button_HoldDownChangeUpdateLength(bool IsIncrease)
    {
        ChangeLengthTimer = 0f;
        IsHoldChangeLengthIncreasing = IsIncrease;
        IsHoldChangeLengthDecreasing = !IsIncrease;
    }
    /// <summary>
    /// Pointer up and pointer exit both clear the two flags, which stops the accelerating changes
    /// in Update.
    /// </summary>
    public void Button_HoldUpChangeUpdateLength(bool IsUp)
    {
        IsHoldChangeLengthIncreasing = false;
        IsHoldChangeLengthDecreasing = false;
        if (IsUp)
        {
            Debug.Log("Holding finished, pointer up");
        }
        else
        {
            Debug.Log("Holding finished, pointer exit");
        }
    }

    public void Button_CaptureCurrentFrame()
    {
        // The reset leaves IsSuperSlowMotionMode false, so the toggle below starts a fresh session
        // at index 0 with a cleared slider.
        ResetSuperSlowMotionMode();
        IsSuperSlowMotionMode = !IsSuperSlowMotionMode;
        if (IsSuperSlowMotionMode)
        {
            NeedCapture = true;
            // Switches to shader mode 4 and flags a capture. The mesh is drawn at index 0 until
            // StoreCurrentFrame supplies the total.
            Global.Instance.Color_ChangeShaderMode(4f, true);
            UpdateSlowMotionMesh();
        }
        else
        {
            Global.Instance.PointsPlayPause(false);
            Global.Instance.Color_ChangeToLastShaderMode();
        }
    }

    /// <summary>
    /// uGUI - UI Components/Sliders
    /// Thttps://docs.unity3d.com/jp/2018.2/Manual/script-Slider.html
    /// </summary>
    void Slider_UpdateSliderUI()
    {
        if (IsSuperSlowMotionMode)
        {
            // Keeps the slider handle in line with the index after automatic and manual steps.
            SuperSlowMotionSlider.mainSlider.value = CurrentSlowMotionIndex;
        }
        else
        {
            Global.Instance.Notifications("超慢动作", "请先捕获一帧点云数据!", "Slow motion", "Please capture one frame point cloud data first", "초슬로 모션", "먼저 한 프레임의 점군 데이터를 캡처하세요!", "超スローモーション", "まず1フレームの点群データをキャプチャしてください！", true);
        }
    }

    void Slider_InitializeSliderUI()
    {
        // Reset to 0 and then given the range 0..total; for example a total of 5000 gives a
        // 0..5000 slider with the handle at 0.
        SuperSlowMotionSlider.mainSlider.value = 0;

        SuperSlowMotionSlider.mainSlider.maxValue = SlowMotionTotalPoints;
        SuperSlowMotionSlider.mainSlider.minValue = 0;
        Debug.Log("Max value change to " + SlowMotionTotalPoints);
    }

    /// <summary>
    /// Only sets the drag flag that pauses auto-stepping; the index itself follows the slider in
    /// Slider_DragSlider.
    /// </summary>
    public void Slider_BeginDragSlider()
    {
        if (IsSuperSlowMotionMode)
        {
            IsDragingSlider = true;
        }
        else
        {
            Global.Instance.Notifications("超慢动作", "请先捕获一帧点云数据!", "Slow motion", "Please capture one frame point cloud data first", "초슬로 모션", "먼저 한 프레임의 점군 데이터를 캡처하세요!", "超スローモーション", "まず1フレームの点群データをキャプチャしてください！", true);
        }
    }

    public void Slider_EndDragSlider()
    {
        if (IsSuperSlowMotionMode)
        {
            IsDragingSlider = false;
        }
        else
        {
            Global.Instance.Notifications("超慢动作", "请先捕获一帧点云数据!", "Slow motion", "Please capture one frame point cloud data first", "초슬로 모션", "먼저 한 프레임의 점군 데이터를 캡처하세요!", "超スローモーション", "まず1フレームの点群データをキャプチャしてください！", true);
        }
    }

    public void Slider_DragSlider()
    {
        if (IsSuperSlowMotionMode)
        {
            // The slider value is truncated to an int and then drawn straight away.
            CurrentSlowMotionIndex = (int)SuperSlowMotionSlider.mainSlider.value;
            UpdateSlowMotionMesh();
        }
        else
        {
            Global.Instance.Notifications("超慢动作", "请先捕获一帧点云数据!", "Slow motion", "Please capture one frame point cloud data first", "초슬로 모션", "먼저 한 프레임의 점군 데이터를 캡처하세요!", "超スローモーション", "まず1フレームの点群データをキャプチャしてください！", true);
        }
    }

    public void Slider_PointerClickSlider()
    {
        if (IsSuperSlowMotionMode)
        {
            // Same as dragging, so a single click on the track jumps straight to that point.
            CurrentSlowMotionIndex = (int)SuperSlowMotionSlider.mainSlider.value;
            UpdateSlowMotionMesh();
        }
        else
        {
            Global.Instance.Notifications("超慢动作", "请先捕获一帧点云数据!", "Slow motion", "Please capture one frame point cloud data first", "초슬로 모션", "먼저 한 프레임의 점군 데이터를 캡처하세요!", "超スローモーション", "まず1フレームの点群データをキャプチャしてください！", true);
        }
    }
    public void Button_PhantomMode(Transform button)
    {
        // Children 0 and 1 of the button show the off and on states; the colour change takes
        // effect on the next UpdateSlowMotionMesh.
        PhantomMode = !PhantomMode;
        button.GetChild(0).gameObject.SetActive(!PhantomMode);
        button.GetChild(1).gameObject.SetActive(PhantomMode);
        Debug.Log($"PhantomMode: {PhantomMode}");
    }
}
