// The scene data of the camera paths (DirectorCuts) and super slow motion: five path slots, each a
// frame in the path list (Empty/New/Edit panels with their switches, texts and buttons) and a Pegasus
// manager in the world; the laser prefab; the keyframe and slider controls; the slow-motion buttons and
// the phantom-mode button's two children.
using System;
using System.Collections.Generic;
using Michsky.UI.Shift;
using Pegasus;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VolumetricLines;

public static partial class SceneBuilder
{
    /// <summary>Number of camera-path slots in the director panel.</summary>
    public const int PathSlots = 5;

    /// <summary>
    /// Fills DirectorCuts and SuperSlowMotion with the objects and listeners they use. Path slots
    /// come first, so each slot's frame, panels and Pegasus manager exist before the shared
    /// keyframe, slider and slow-motion controls are wired.
    /// </summary>
    static partial void ScenePaths()
    {
        DirectorCuts director = Get<DirectorCuts>();
        SuperSlowMotion slowMotion = Get<SuperSlowMotion>();

        // Creates a named object with the given components and parents it with worldPositionStays
        // false, so its local position, rotation and scale are kept as set rather than adjusted to
        // the parent.
        GameObject Make(Transform parent, string name, params Type[] components)
        {
            GameObject go = new GameObject(name, components);
            go.transform.SetParent(parent, false);
            return go;
        }

        // Every button made here has a RectTransform, an Image and a Button. The click action is
        // added at creation, and the button is returned so callers can store it or give it
        // children.
        Button Click(Transform parent, string name, UnityAction onClick)
        {
            Button button = Make(parent, name, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
            button.onClick.AddListener(onClick);
            return button;
        }

        // The switch's animator field is set to the Animator on the same object. The on and off
        // events take separate actions.
        SwitchManager Switch(Transform parent, string name, UnityAction onOn, UnityAction onOff)
        {
            SwitchManager sm = Make(parent, name, typeof(RectTransform), typeof(Animator), typeof(SwitchManager)).GetComponent<SwitchManager>();
            sm.switchAnimator = sm.GetComponent<Animator>();
            sm.OnEvents.AddListener(onOn);
            sm.OffEvents.AddListener(onOff);
            return sm;
        }

        // The laser drawn along a path: one pooled copy per segment.
        director.PathLaserPrefeb = Prefab("PathLaser", typeof(MeshRenderer), typeof(VolumetricLineBehavior));

        // The Pegasus managers sit in the world at the origin; their POIs are their children.
        Transform managers = new GameObject("PegasusManagers").transform;
        // The world root is registered by name in Objects.
        Objects["PegasusManagers"] = managers.gameObject;

        // The path list: the slot frames are its only children, their order is the on-screen order.
        Transform list = Make(director.transform, "PathList", typeof(RectTransform)).transform;
        // Holds exactly PathSlots (5) entries; the loop below fills each index in order.
        director.PathManagers = new DirectorCuts.PathManager[PathSlots];
        for (int i = 0; i < PathSlots; i++)
        {
            // The for variable i is shared by every iteration, so lambdas capturing it would all
            // see 5 after the loop. The copy gives each slot's handlers its own number.
            int index = i;
            Transform frame = Make(list, "PathManagerFrame" + i, typeof(RectTransform)).transform;
            DirectorCuts.PathManager pm = new DirectorCuts.PathManager();
            // Each slot's manager is a child of PegasusManagers named PegasusManager0 to
            // PegasusManager4, one per slot.
            pm.pegasusManager = Make(managers, "PegasusManager" + i, typeof(PegasusManager)).GetComponent<PegasusManager>();
            pm.PathManagerFatherObject = frame;
            // The first slot offers a new path, the others are empty.
            pm.CurrentManagerState = i == 0 ? DirectorCuts.PathManagerState.New : DirectorCuts.PathManagerState.Empty;
            // Panels are added in the order Empty, New, Edit, so index 1 is the New panel and
            // index 2 is the Edit panel used below.
            pm.PathManagerStateGameObject = new List<GameObject>();
            foreach (string state in new[] { "Empty", "New", "Edit" })
            {
                GameObject panel = Make(frame, state, typeof(RectTransform), typeof(CanvasGroup));
                // A panel is active only when its name equals the state's enum name. For example,
                // slot 0 (New) shows only "New", and slots 1 to 4 show only "Empty".
                panel.SetActive(state == pm.CurrentManagerState.ToString());
                pm.PathManagerStateGameObject.Add(panel);
            }

            Click(pm.PathManagerStateGameObject[1].transform, "NewPathButton", () => director.PathManager_CreateNewPath(index));

            Transform edit = pm.PathManagerStateGameObject[2].transform;
            // Both the on and off events call the same toggle with the slot index, so either flip
            // of the switch runs one call.
            pm.SM_FlyType = Switch(edit, "FlyTypeSwitch",
                () => director.PathManager_SwitchManager_SwitchFlyType(index), () => director.PathManager_SwitchManager_SwitchFlyType(index));
            pm.SM_FlyEnd = Switch(edit, "FlyEndSwitch",
                () => director.PathManager_SwitchManager_SwitchFlyEnd(index), () => director.PathManager_SwitchManager_SwitchFlyEnd(index));
            pm.DistanceInfo = Make(edit, "DistanceInfo", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            pm.DurationInfo = Make(edit, "DurationInfo", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            // Only the button's GameObject is stored, not the Button component.
            pm.SwitchButton = Click(edit, "SwitchButton", () => director.PathManager_Button_SwitchCurrentIndex(index)).gameObject;

            // The function keys work once the path has two POIs.
            Transform keys = Make(edit, "FunctionKeys", typeof(RectTransform), typeof(CanvasGroup)).transform;
            pm.FunctionKeys = keys.GetComponent<CanvasGroup>();
            pm.PlayPauseButton = Click(keys, "PlayPauseButton", () => director.PathManager_Button_PlayOrPause(index));
            // The play/pause button gets two image children, Background (child 0) and Icon (child
            // 1).
            Make(pm.PlayPauseButton.transform, "Background", typeof(RectTransform), typeof(Image));
            Make(pm.PlayPauseButton.transform, "Icon", typeof(RectTransform), typeof(Image));
            Click(keys, "StopButton", () => director.PathManager_Button_Stop(index));
            Click(keys, "FirstPOIButton", () => director.PathManager_Button_MoveToFirstPOI(index));
            Click(keys, "LastPOIButton", () => director.PathManager_Button_MoveToLastPOI(index));

            Click(edit, "LaserButton", () => director.PathLaser_StateSwitch(index));
            // Move, save and load receive the slot's frame Transform rather than the slot index.
            Click(edit, "MoveUpButton", () => director.PathManager_PathManagerMoveUp(frame));
            Click(edit, "MoveDownButton", () => director.PathManager_PathManagerMoveDown(frame));
            Click(edit, "SaveButton", () => director.PathManager_SavePathData(frame));
            Click(edit, "LoadButton", () => director.PathManager_LoadPathData(frame));
            // The delete button sits inside its own CanvasGroup, which is the slot's DeleteKey.
            pm.DeleteKey = Make(edit, "DeleteKey", typeof(RectTransform), typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            Click(pm.DeleteKey.transform, "DeletePathButton", () => director.PathManager_DeleteThisPath(index));

            // The finished slot is stored at its own index, matching its frame's order under
            // PathList.
            director.PathManagers[i] = pm;
        }

        // Keyframe controls.
        Transform keyFrames = Make(director.transform, "KeyFrame", typeof(RectTransform)).transform;
        Click(keyFrames, "CaptureButton", director.KeyFrame_Button_Captrue);
        // true adds a key before the current one and false adds one after, as the button names
        // show.
        Click(keyFrames, "AddPrevButton", () => director.KeyFrame_Button_AddPrevOrNext(true));
        Click(keyFrames, "AddNextButton", () => director.KeyFrame_Button_AddPrevOrNext(false));
        Click(keyFrames, "DeleteButton", director.KeyFrame_Button_Delete);
        Click(keyFrames, "SpeedSyncButton", director.KeyFrame_Button_SpeedSync);
        // These two switches already exist on DirectorCuts and are not built here; only their
        // on/off listeners are added, each passing the matching bool.
        director.SwitchManager_TargetLookat.OnEvents.AddListener(() => director.KeyFrame_Switch_TargetLookat(true));
        director.SwitchManager_TargetLookat.OffEvents.AddListener(() => director.KeyFrame_Switch_TargetLookat(false));
        director.SwitchManager_AutoRoll.OnEvents.AddListener(() => director.KeyFrame_Switch_AutoRoll(true));
        director.SwitchManager_AutoRoll.OffEvents.AddListener(() => director.KeyFrame_Switch_AutoRoll(false));

        // Slider ranges: key index (0 while fewer than two keys), progress in percent, Pegasus's
        // dampings (0..1), roll speed and angle, the POI start speed in m/s.
        director.Slider_CurrentKey.mainSlider.wholeNumbers = true;
        // With min and max both 0 and whole numbers on, the slider can hold only 0.
        Range(director.Slider_CurrentKey, 0, 0);
        Range(director.Slider_Scrubber, 0, 100);
        Range(director.Slider_RotationDamp, 0, 1);
        Range(director.Slider_PositionDamp, 0, 1);
        Range(director.Slider_MaxRollSpeed, 0, 100);
        Range(director.Slider_MaxRollAngle, 0, 90);
        Range(director.Slider_TargetSpeed, 0.5f, 50);
        // The handlers take no argument, so the slider's new value v is dropped here.
        director.Slider_RotationDamp.mainSlider.onValueChanged.AddListener(v => director.PathOverview_Slider_RotationDamp());
        director.Slider_PositionDamp.mainSlider.onValueChanged.AddListener(v => director.PathOverview_Slider_PositionDamp());
        director.Slider_MaxRollSpeed.mainSlider.onValueChanged.AddListener(v => director.PathOverview_Slider_MaxRollSpeed());
        director.Slider_MaxRollAngle.mainSlider.onValueChanged.AddListener(v => director.PathOverview_Slider_MaxRollAngle());
        director.Slider_TargetSpeed.mainSlider.onValueChanged.AddListener(v => director.KeyFrame_Slider_StartSpeed());

        // Super slow motion: its buttons; the phantom-mode button shows child 0 when off, child 1 when on.
        Transform slow = slowMotion.transform;
        // The slow-motion slider moves in whole steps only.
        slowMotion.SuperSlowMotionSlider.mainSlider.wholeNumbers = true;
        Click(slow, "CaptureButton", slowMotion.Button_CaptureCurrentFrame);
        Click(slow, "StopButton", slowMotion.Button_StopSlowMotionMode);
        Click(slow, "PlayPauseButton", slowMotion.Button_PlayOrPause);
        Click(slow, "PreviousButton", () => slowMotion.Button_PreviousOrNext(true));
        Click(slow, "NextButton", () => slowMotion.Button_PreviousOrNext(false));
        Click(slow, "FrequencyUpButton", () => slowMotion.Button_ChangeUpdateFrequency(true));
        Click(slow, "FrequencyDownButton", () => slowMotion.Button_ChangeUpdateFrequency(false));
        Click(slow, "LengthUpButton", () => slowMotion.Button_ChangeUpdateLength(true));
        Click(slow, "LengthDownButton", () => slowMotion.Button_ChangeUpdateLength(false));
        // phantom is given a value before the lambda captures it, because C# rejects capturing an
        // unassigned local. The click reads the variable when it runs, by which time it holds the
        // button's transform.
        Transform phantom = null;
        phantom = Click(slow, "PhantomModeButton", () => slowMotion.Button_PhantomMode(phantom)).transform;
        Make(phantom, "Off", typeof(RectTransform), typeof(Image));
        // The button starts in its off look: the On child is created inactive and the Off child
        // stays active.
        Make(phantom, "On", typeof(RectTransform), typeof(Image)).SetActive(false);
    }
}
