/*
 * Drives a director-mode camera path editor built on Pegasus flythroughs: a fixed array of slots,
 * each pairing a PegasusManager with its UI panel, is kept in one of three states, and the sibling
 * order of the slot panels sets both the display order and the play-next chain. Keyframes (POIs)
 * are captured from the main camera into whichever Edit slot is current, edited through sliders
 * and switches that index the POI list by the key slider's value, and drawn as a pool of
 * volumetric laser segments. Each frame the current path's playback is polled to drive the
 * scrubber, to stop at the end or to hand editing focus to the linked next path. The current
 * editing slot, the SelectedPathManagers scratch list and the recordPegasusManager snapshot are
 * shared across methods, so a query's result must be read before the next query refills the list.
 * A path can be written to, and read back from, a JSON file in StreamingAssets named by its
 * panel's position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using DG.Tweening;
using LitJson;
using Michsky.UI.Shift;
using Pegasus;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VolumetricLines;
using Random = UnityEngine.Random;

/// <summary>
/// Scene component with a static Instance; most public methods are UI callbacks that take a slot
/// index, a slot panel Transform or no argument, and act on CurrentEditingPathManager.
/// </summary>
public class DirectorCuts : MonoBehaviour
{
    /// <summary>
    /// If left unassigned, Start takes the PegasusCapture from this same GameObject and clears its
    /// recorded path.
    /// </summary>
    public PegasusCapture Capture;

    /// <summary>
    /// Icons swapped into the play/pause button by ButtonIconSwitch: Pause is shown while a path
    /// runs, Play while it is paused or stopped.
    /// </summary>
    public Sprite Play, Pause;

    /// <summary>
    /// Its value is the index of the selected POI in the current path's m_poiList, cast to int
    /// wherever it is read. PathOverview_UpdateCurrentKeySlider keeps maxValue at Count - 1, so the
    /// index stays within the list when the list is not empty.
    /// </summary>
    public SliderManager Slider_CurrentKey;
    /// <summary>
    /// Holds the current path's travelled distance as a percentage from 0 to 100; the Update
    /// monitor treats the value 100 as the end of the flythrough.
    /// </summary>
    public SliderManager Slider_Scrubber;
    /// <summary>
    /// Each of these is written straight onto the current editing manager by its
    /// PathOverview_Slider_ handler, without re-initialising the flythrough.
    /// </summary>
    public SliderManager Slider_RotationDamp, Slider_PositionDamp, Slider_MaxRollSpeed, Slider_MaxRollAngle;
    /// <summary>
    /// Start speed of the selected POI; KeyFrame_Slider_StartSpeed writes it to one POI and
    /// KeyFrame_Button_SpeedSync applies it to the whole path.
    /// </summary>
    public SliderManager Slider_TargetSpeed;

    /// <summary>
    /// Show the selected POI's look-at mode (on means Target) and its auto-roll flag; they are
    /// refreshed by KeyFrame_UpdateAllPOIInfo.
    /// </summary>
    public SwitchManager SwitchManager_TargetLookat, SwitchManager_AutoRoll;

    /// <summary>
    /// Labels for the selected POI's segment distance, segment start time, segment duration and the
    /// whole path's duration.
    /// </summary>
    public TextMeshProUGUI TMP_POIDistance, TMP_POIStartTime, TMP_POISegmentTime, TMP_POITotalTime;

    //track the current editing PathManager
    private PathManager CurrentEditingPathManager;
    /// <summary>
    /// The slot currently shown as the New (create path) panel, or null when no Empty slot was left
    /// to become one. During playback NewPathButtonAndDeleteKeyControl dims and blocks its panel.
    /// </summary>
    private PathManager CurrentNewPathManager;
    private int CurrentEditingPathManagerIndex;

    /// <summary>
    /// Scratch list refilled by PathManager_GetPathManagerSiblingIndexListWithState, which clears
    /// it first. Callers that need a result after a later query copy it into a local first, as
    /// PathManager_CreateNewPath does with the Edit count.
    /// </summary>
    private List<PathManager> SelectedPathManagers = new List<PathManager>();

    /// <summary>
    /// Fixed slots addressed by the int index that UI buttons pass. Array order is not play order;
    /// play order is the sibling order of each slot's PathManagerFatherObject.
    /// </summary>
    public PathManager[] PathManagers;

    /// <summary>
    /// When shown, NoPathTip0 and NoPathTip1 block raycasts. PathManager_NoEnoughPOICheck reads
    /// NoPathTip0.blocksRaycasts as its flag for whether any Edit path exists.
    /// </summary>
    public CanvasGroup NoPathTip0;
    public CanvasGroup NoPathTip1;
    /// <summary>
    /// Shown over the editor while the current path has fewer than two POIs, the least that forms a
    /// segment.
    /// </summary>
    public CanvasGroup NoEnoughPOITip;

    /// <summary>
    /// Prefab for one laser segment; its MeshRenderer and VolumetricLineBehavior components are
    /// read on every pooled instance.
    /// </summary>
    public GameObject PathLaserPrefeb;
    /// <summary>
    /// Parent of the laser pool. Child i draws the segment that starts at POI i, and the pool grows
    /// but is never shrunk in this class.
    /// </summary>
    public Transform PathLasersTransform;

    /// <summary>
    /// True while a flythrough runs, and also forced true for 0.5 s after a slider jump through the
    /// DelayEnableController timer.
    /// </summary>
    [HideInInspector] public bool Playing;
    /// <summary>
    /// Set by the key and scrubber slider handlers. While the timer counts down, the Update monitor
    /// holds Playing true, then clears both.
    /// </summary>
    private bool DelayEnableController;
    private float DelayEnableControllerTimer;

    /// <summary>
    /// While the scrubber is being dragged, PathLaser_UpdateLaser hides the whole laser pool and
    /// returns without redrawing.
    /// </summary>
    private bool BeginDragScrubber;

    /// <summary>
    /// One cached 0.2 s wait, reused by every coroutine here so each yield allocates nothing new.
    /// </summary>
    private WaitForSeconds wfs = new WaitForSeconds(0.2f);

    /// <summary>
    /// Set by the first instance to wake; any later instance leaves it unchanged.
    /// </summary>
    public static DirectorCuts Instance;

    /// <summary>
    /// The numeric values match the PathManagerStateGameObject indices toggled for each state: 0
    /// for the empty look, 1 for the New panel, 2 for the Edit panel.
    /// </summary>
    public enum PathManagerState
    {
        Empty = 0,
        New = 1,
        Edit = 2,
    }

    /// <summary>
    /// One editor slot: the Pegasus manager that holds the path, plus the panel objects, switches,
    /// labels and buttons that show it.
    /// </summary>
    [Serializable]
    public class PathManager
    {
        /// <summary>
        /// Holds the POI list; POI GameObjects are created as children of this manager's transform.
        /// </summary>
        public PegasusManager pegasusManager;
        public PathManagerState CurrentManagerState;
        /// <summary>
        /// The slot's panel in the UI list; its sibling index is the slot's position in display and
        /// play order.
        /// </summary>
        public Transform PathManagerFatherObject;
        /// <summary>
        /// Expected to hold three panels indexed by PathManagerState. Entries 1 and 2 need a
        /// CanvasGroup, because they are faded and blocked by index.
        /// </summary>
        public List<GameObject> PathManagerStateGameObject;
        /// <summary>
        /// On selects Looped and off selects SingleShot, as applied in
        /// PathManager_SwitchManager_SwitchFlyType.
        /// </summary>
        public SwitchManager SM_FlyType;
        /// <summary>
        /// On selects PlayNextPegasus and off selects StopFlythrough; SetNextPath turns it back off
        /// when no later path can be linked.
        /// </summary>
        public SwitchManager SM_FlyEnd;
        public TextMeshProUGUI DistanceInfo;
        public TextMeshProUGUI DurationInfo;
        public Button PlayPauseButton;
        /// <summary>
        /// Shown on Edit slots other than the current one by ResetCurrentSelectPathMask.
        /// </summary>
        public GameObject SwitchButton;
        /// <summary>
        /// Faded to 0.25 and blocked by FunctionKeysStateControl while the path has fewer than two
        /// POIs.
        /// </summary>
        public CanvasGroup FunctionKeys;
        /// <summary>
        /// Disabled during playback by NewPathButtonAndDeleteKeyControl and re-enabled by
        /// PathManager_InitialisePath.
        /// </summary>
        public CanvasGroup DeleteKey;
        public List<GameObject> markerList = new List<GameObject>();
        /// <summary>
        /// Toggled by PathLaser_StateSwitch. When false, PathLaser_UpdateLaser leaves every laser
        /// hidden for this path.
        /// </summary>
        public bool ShowPathLaser = true;
    }

    #region 数据存储

    #region 数据存储类

    /// <summary>
    /// Snapshot of one manager's flythrough settings and POIs, written and read with Unity's
    /// JsonUtility. Field names mirror PegasusManager so LoadPegasusManager copies each back one to
    /// one.
    /// </summary>
    [Serializable]
    public class RecordPegasusManager
    {
        public PegasusConstants.FlythroughType m_flythroughType = PegasusConstants.FlythroughType.Looped;
        public PegasusConstants.FlythroughEndAction m_flythroughEndAction;
        public float m_rotationDamping = 0.75f;
        public float m_positionDamping = 0.3f;
        public float m_autoRollMaxSpeed = 25f;
        public float m_autoRollMaxAngle = 15f;

        /// <summary>
        /// Same order as the manager's m_poiList, which is also the order in which the POIs are
        /// recreated on load.
        /// </summary>
        public List<RecordPegasusPoi> PoiList;

        /// <summary>
        /// Copies the six settings and wraps each POI in list order, so the saved file reproduces
        /// the path's point sequence.
        /// </summary>
        public RecordPegasusManager(PegasusManager pegasusManager)
        {
            m_flythroughType = pegasusManager.m_flythroughType;
            m_flythroughEndAction = pegasusManager.m_flythroughEndAction;
            m_rotationDamping = pegasusManager.m_rotationDamping;
            m_positionDamping = pegasusManager.m_positionDamping;
            m_autoRollMaxSpeed = pegasusManager.m_autoRollMaxSpeed;
            m_autoRollMaxAngle = pegasusManager.m_autoRollMaxAngle;
            PoiList = new List<RecordPegasusPoi>();
            for (int i = 0; i < pegasusManager.m_poiList.Count; i++)
            {
                PoiList.Add(new RecordPegasusPoi(pegasusManager.m_poiList[i]));
            }
        }
    }

    /// <summary>
    /// Saved form of one POI. The position is taken from its world transform, because POI placement
    /// lives in the GameObject and not in a field.
    /// </summary>
    [Serializable]
    public class RecordPegasusPoi
    {
        public Vector3 m_poiPosition = Vector3.zero;
        public PegasusConstants.LookatType m_lookatType;
        public Vector3 m_lookatLocation = Vector3.zero;
        public PegasusConstants.SpeedType m_startSpeedType = PegasusConstants.SpeedType.Medium;
        public float m_startSpeed = 1f;
        /// <summary>
        /// Copied on save; loading ignores it and points each recreated POI at the manager being
        /// filled instead.
        /// </summary>
        public PegasusManager m_manager;
        public bool m_autoRollOn;

        public RecordPegasusPoi(PegasusPoi poi)
        {
            m_poiPosition = poi.transform.position;
            m_lookatType = poi.m_lookatType;
            m_lookatLocation = poi.m_lookatLocation;
            m_startSpeedType = poi.m_startSpeedType;
            m_startSpeed = poi.m_startSpeed;
            m_manager = poi.m_manager;
            m_autoRollOn = poi.m_autoRollOn;
        }
    }

    #endregion

    /// <summary>
    /// Shared by save and load. LoadPegasusPoi reads positions from it, so it must hold the parsed
    /// file before LoadPegasusManager runs.
    /// </summary>
    private RecordPegasusManager recordPegasusManager;

    /// <summary>
    /// Copies the saved settings into pm and appends one new POI per saved entry. It does not clear
    /// m_poiList, so Cor_PathManager_LoadPathData destroys and clears the old POIs first.
    /// </summary>
    public void LoadPegasusManager(PegasusManager pm)
    {
        pm.m_flythroughType = recordPegasusManager.m_flythroughType;
        pm.m_flythroughEndAction = recordPegasusManager.m_flythroughEndAction;
        pm.m_rotationDamping = recordPegasusManager.m_rotationDamping;
        pm.m_positionDamping = recordPegasusManager.m_positionDamping;
        pm.m_autoRollMaxSpeed = recordPegasusManager.m_autoRollMaxSpeed;
        pm.m_autoRollMaxAngle = recordPegasusManager.m_autoRollMaxAngle;
        for (int i = 0; i < recordPegasusManager.PoiList.Count; i++)
        {
            pm.m_poiList.Add(LoadPegasusPoi(recordPegasusManager.PoiList[i], pm, i));
        }
    }

    /// <summary>
    /// Builds one POI GameObject named by its index. It is parented under the current editing
    /// manager's transform, which is the pm passed in at the single call site shown here.
    /// </summary>
    public PegasusPoi LoadPegasusPoi(RecordPegasusPoi rpp, PegasusManager pm, int index)
    {
        GameObject poi_go = new GameObject("POI" + index);
        var poi = poi_go.AddComponent<PegasusPoi>();
        poi_go.transform.parent = CurrentEditingPathManager.pegasusManager.transform;
        // Position comes from recordPegasusManager by index, which is the same entry as rpp when
        // called from LoadPegasusManager's loop.
        poi_go.transform.position = recordPegasusManager.PoiList[index].m_poiPosition;
        poi.m_lookatType = rpp.m_lookatType;
        poi.m_lookatLocation = rpp.m_lookatLocation;
        poi.m_startSpeedType = rpp.m_startSpeedType;
        poi.m_startSpeed = rpp.m_startSpeed;
        poi.m_manager = pm;
        poi.m_autoRollOn = rpp.m_autoRollOn;
        return poi;
    }

    #endregion

    /// <summary>
    /// Singleton assignment runs in Awake so Instance is set before other components' Start
    /// methods.
    /// </summary>
    private void Awake()
    {
        if (Instance == null) Instance = this;
    }

    private void Start()
    {
        // An assigned Capture is used as is; only one fetched from this GameObject gets its path
        // cleared.
        if (Capture == null)
        {
            Capture = GetComponent<PegasusCapture>();
            Capture.m_path.ClearPath();
        }
    }

    private void Update()
    {
        // All per-frame work, playback tracking and the post-scrub timer, lives in
        // InUpdate_PathMonitor.
        InUpdate_PathMonitor();
    }

    #region PathManager相关功能

    /// <summary>
    /// Turns slot index into an Edit path at the end of the existing paths and promotes the next
    /// Empty slot to New. Example: with Edit paths at sibling 0 and 1, the Edit count 2 is saved
    /// before the change, so the new path is placed at sibling 2 and the New panel comes after it.
    /// </summary>
    public void PathManager_CreateNewPath(int index)
    {
        // Resets the slot's settings, switches, labels and POI list before it becomes visible as
        // an Edit path.
        PathManager_InitialisePath(index);
        // Counts Edit slots before this one joins them; the count is the new slot's target sibling
        // position.
        PathManager_GetPathManagerSiblingIndexListWithState(PathManagerState.Edit, false);
        int SelectedEditPathManagerCount = SelectedPathManagers.Count;
        for (int i = 0; i < PathManagers.Length; i++)
        {
            if (i == index)
            {
                PathManager_PathManagerStateChangeBehaviour(PathManagers[i], PathManagerState.Edit);
                PathManager_ChangeCurrentEditingPathManagerToThisOne(index);
                // Looks for Empty slots only after this slot left the New state, so a different
                // slot becomes the create panel.
                PathManager_GetPathManagerSiblingIndexListWithState(PathManagerState.Empty, false);
                if (SelectedPathManagers.Count > 0)
                {
                    PathManager_PathManagerStateChangeBehaviour(SelectedPathManagers[0], PathManagerState.New);
                    CurrentNewPathManager = SelectedPathManagers[0];
                }
                else
                {
                    // No Empty slot is left, so no create panel remains until a path is deleted.
                    CurrentNewPathManager = null;
                }

                // Packs Edit panels to the top in their current order and puts the New panel right
                // after them, before the new path is moved to its final position.
                PathManager_Realignment();
                PathManager_ChangePathManagerIndex(PathManagers[i], SelectedEditPathManagerCount);
                break;
            }
        }

        // Hides the no-path tips now that an Edit path exists and refreshes the POI-count tip for
        // the new current path.
        PathManager_NoPathCheck();
        PathLaser_UpdateLaser(CurrentEditingPathManager);
    }

    /// <summary>
    /// Deletes the Edit path in slot index and its POIs, then picks the last remaining path in
    /// display order as the current one. Calls for a slot that is not in Edit state do nothing
    /// except the refresh steps after the loop.
    /// </summary>
    public void PathManager_DeleteThisPath(int index)
    {
        for (int i = 0; i < PathManagers.Length; i++)
        {
            if (PathManagers[i].CurrentManagerState == PathManagerState.Edit && i == index)
            {
                // If a create panel already exists, the freed slot goes Empty; if every slot was
                // an Edit path, the freed slot becomes the create panel.
                PathManager_GetPathManagerSiblingIndexListWithState(PathManagerState.New, false);
                if (SelectedPathManagers.Count > 0)
                {
                    PathManager_PathManagerStateChangeBehaviour(PathManagers[i], PathManagerState.Empty);
                }
                else
                {
                    PathManager_PathManagerStateChangeBehaviour(PathManagers[i], PathManagerState.New);
                    CurrentNewPathManager = PathManagers[i];
                }

                // Destroys the POI objects and empties the list so the slot holds no stale path
                // when it is reused.
                PathManager_ClearPathPoints(PathManagers[i]);
                PathManager_Realignment();

                //Switch to last edit scene once this delete
                PathManager_GetPathManagerSiblingIndexListWithState(PathManagerState.Edit, true);
                // Gets Edit paths sorted by sibling order so the last element is the bottom path
                // in the list.
                if (SelectedPathManagers.Count > 0)
                {
                    // When no Edit path remains, this call is skipped and
                    // CurrentEditingPathManager is left unchanged.
                    PathManager_ChangeCurrentEditingPathManagerToThisOne(
                        SelectedPathManagers[(SelectedPathManagers.Count - 1)]);
                }

                Debug.Log($"{index.ToString()} become {PathManagers[index].CurrentManagerState.ToString()}");

                break;
            }
        }

        PathManager_NoPathCheck();
        PathLaser_UpdateLaser(CurrentEditingPathManager);

        // Rebuilds every m_nextPegasus link because removing a path changes which path follows
        // which.
        ResetAllNextPath();
    }

    /// <summary>
    /// Destroys every child of the manager, then empties the list. Destroy takes effect at the end
    /// of the frame, so the children keep their indices and GetChild(i) stays valid during the
    /// loop.
    /// </summary>
    public void PathManager_ClearPathPoints(PathManager PM)
    {
        for (int i = 0; i < PM.pegasusManager.transform.childCount; i++)
        {
            Destroy(PM.pegasusManager.transform.GetChild(i).gameObject);
        }

        PM.pegasusManager.m_poiList.Clear();
    }

    /// <summary>
    /// Moves a slot panel one place up. Index 0 is the top and is left alone; after any move the
    /// play-next links are rebuilt to follow the new order.
    /// </summary>
    public void PathManager_PathManagerMoveUp(Transform OriginTransform)
    {
        int index = PathManager_GetPathManagerSiblingIndex(OriginTransform);

        if (index == 0)
        {
            Debug.Log("到顶了，别往上了");
        }
        else
        {
            Debug.Log("当前顺序为: " + index + " 即将调整为: " + (index - 1));
            PathManager_ChangePathManagerIndex(OriginTransform, index - 1);
        }

        ResetAllNextPath();
    }

    /// <summary>
    /// Moves a slot panel one place down. The limit is the Edit count minus one, so with Edit
    /// panels packed at the top a path cannot pass below the last path onto the New or Empty
    /// panels.
    /// </summary>
    public void PathManager_PathManagerMoveDown(Transform OriginTransform)
    {
        int index = PathManager_GetPathManagerSiblingIndex(OriginTransform);
        PathManager_GetPathManagerSiblingIndexListWithState(PathManagerState.Edit, false);
        int SelectedEditPathManagerCount = SelectedPathManagers.Count;
        // Example: with three Edit paths the bottom path is at index 2, and that case only logs.
        if (index == SelectedEditPathManagerCount - 1)
        {
            Debug.Log("到底了，别往下了");
        }
        else
        {
            Debug.Log("当前顺序为: " + index + " 即将调整为: " + (index + 1));
            PathManager_ChangePathManagerIndex(OriginTransform, index + 1);
        }

        ResetAllNextPath();
    }

    /// <summary>
    /// Maps the switch to Looped or SingleShot and re-initialises so Pegasus recomputes the path.
    /// Looped also adds the closing laser from the last POI back to the first.
    /// </summary>
    public void PathManager_SwitchManager_SwitchFlyType(int index)
    {
        PathManagers[index].pegasusManager.m_flythroughType = PathManagers[index].SM_FlyType.isOn
            ? PegasusConstants.FlythroughType.Looped
            : PegasusConstants.FlythroughType.SingleShot;
        PathManagers[index].pegasusManager.InitialiseFlythrough();
        PathLaser_UpdateLaser(CurrentEditingPathManager);

        // A running flythrough is stopped so it does not continue on settings computed for the
        // other type.
        if (PathManagers[index].pegasusManager.m_currentState == PegasusConstants.FlythroughState.Started)
        {
            PathManager_Button_Stop(index);
        }
    }

    /// <summary>
    /// Maps the switch to the end action. When it turns on PlayNextPegasus, SetNextPath either
    /// links the next playable path or turns the switch back off.
    /// </summary>
    public void PathManager_SwitchManager_SwitchFlyEnd(int index)
    {
        PathManagers[index].pegasusManager.m_flythroughEndAction = PathManagers[index].SM_FlyEnd.isOn
            ? PegasusConstants.FlythroughEndAction.PlayNextPegasus
            : PegasusConstants.FlythroughEndAction.StopFlythrough;
        PathManagers[index].pegasusManager.InitialiseFlythrough();

        if (PathManagers[index].pegasusManager.m_flythroughEndAction ==
            PegasusConstants.FlythroughEndAction.PlayNextPegasus)
        {
            SetNextPath(index);
        }

        if (PathManagers[index].pegasusManager.m_currentState == PegasusConstants.FlythroughState.Started)
        {
            PathManager_Button_Stop(index);
        }
    }

    /// <summary>
    /// Applies the switch to the end action without any linking; SetNextPath uses it after
    /// resetting a switch.
    /// </summary>
    public void PathManager_SwitchManager_SwitchFlyEnd(PathManager PM)
    {
        PM.pegasusManager.m_flythroughEndAction = PM.SM_FlyEnd.isOn
            ? PegasusConstants.FlythroughEndAction.PlayNextPegasus
            : PegasusConstants.FlythroughEndAction.StopFlythrough;
        PM.pegasusManager.InitialiseFlythrough();
    }

    /// <summary>
    /// Stops the old current path first, because the Update monitor only watches the current path
    /// and would stop tracking a flythrough left running.
    /// </summary>
    public void PathManager_Button_SwitchCurrentIndex(int index)
    {
        if (CurrentEditingPathManager.pegasusManager.m_currentState == PegasusConstants.FlythroughState.Started)
        {
            PathManager_Button_Stop(CurrentEditingPathManager);
        }

        PathManager_ChangeCurrentEditingPathManagerToThisOne(index);
        PathLaser_UpdateLaser(CurrentEditingPathManager);
        PathManager_NoEnoughPOICheck();
    }

    /// <summary>
    /// Drives the key slider to 0 and applies it through PathOverview_Slider_CurrentKey. The guard
    /// checks slot index, while the move acts on the current editing path.
    /// </summary>
    public void PathManager_Button_MoveToFirstPOI(int index)
    {
        if (PathManagers[index].pegasusManager.m_poiList.Count > 0)
        {
            Slider_CurrentKey.mainSlider.value = 0;
            PathOverview_Slider_CurrentKey();
        }
    }

    /// <summary>
    /// Same as the first-POI button, with the slider set to the last index, Count - 1.
    /// </summary>
    public void PathManager_Button_MoveToLastPOI(int index)
    {
        if (PathManagers[index].pegasusManager.m_poiList.Count > 0)
        {
            Slider_CurrentKey.mainSlider.value = PathManagers[index].pegasusManager.m_poiList.Count - 1;
            PathOverview_Slider_CurrentKey();
        }
    }

    /// <summary>
    /// Flythrough state decides the action: Initialising or Stopped starts from the beginning,
    /// Started pauses, Paused resumes. The New and Delete controls are then refreshed for the new
    /// state.
    /// </summary>
    public void PathManager_Button_PlayOrPause(int index)
    {
        if (PathManagers[index].pegasusManager.m_currentState == PegasusConstants.FlythroughState.Initialising)
        {
            PathManager_Button_Start(index);
        }
        else if (PathManagers[index].pegasusManager.m_currentState == PegasusConstants.FlythroughState.Started)
        {
            PathManager_Button_Pause(index);
        }
        else if (PathManagers[index].pegasusManager.m_currentState == PegasusConstants.FlythroughState.Paused)
        {
            PathManager_Button_Resume(index);
        }
        else if (PathManagers[index].pegasusManager.m_currentState == PegasusConstants.FlythroughState.Stopped)
        {
            PathManager_Button_Start(index);
        }

        NewPathButtonAndDeleteKeyControl();
    }

    /// <summary>
    /// Same state switch as the index overload, for callers that hold the slot itself.
    /// </summary>
    public void PathManager_Button_PlayOrPause(PathManager PM)
    {
        if (PM.pegasusManager.m_currentState == PegasusConstants.FlythroughState.Initialising)
        {
            PathManager_Button_Start(PM);
        }
        else if (PM.pegasusManager.m_currentState == PegasusConstants.FlythroughState.Started)
        {
            PathManager_Button_Pause(PM);
        }
        else if (PM.pegasusManager.m_currentState == PegasusConstants.FlythroughState.Paused)
        {
            PathManager_Button_Resume(PM);
        }
        else if (PM.pegasusManager.m_currentState == PegasusConstants.FlythroughState.Stopped)
        {
            PathManager_Button_Start(PM);
        }

        NewPathButtonAndDeleteKeyControl();
    }

    /// <summary>
    /// Each start, pause and resume helper pairs the Pegasus call with the Playing flag, the button
    /// icon and a laser refresh; the laser step hides the pool while the state is Started.
    /// </summary>
    private void PathManager_Button_Start(int index)
    {
        PathManagers[index].pegasusManager.StartFlythrough(false);
        Playing = true;
        ButtonIconSwitch(PathManagers[index].PlayPauseButton, Pause);
        PathLaser_UpdateLaser(PathManagers[index]);
    }

    private void PathManager_Button_Start(PathManager PM)
    {
        PM.pegasusManager.StartFlythrough(false);
        Playing = true;
        ButtonIconSwitch(PM.PlayPauseButton, Pause);
        PathLaser_UpdateLaser(PM);
    }

    private void PathManager_Button_Pause(int index)
    {
        PathManagers[index].pegasusManager.PauseFlythrough();
        Playing = false;
        ButtonIconSwitch(PathManagers[index].PlayPauseButton, Play);
        PathLaser_UpdateLaser(PathManagers[index]);
    }

    private void PathManager_Button_Pause(PathManager PM)
    {
        PM.pegasusManager.PauseFlythrough();
        Playing = false;
        ButtonIconSwitch(PM.PlayPauseButton, Play);
        PathLaser_UpdateLaser(PM);
    }

    private void PathManager_Button_Resume(int index)
    {
        PathManagers[index].pegasusManager.ResumeFlythrough();
        Playing = true;
        ButtonIconSwitch(PathManagers[index].PlayPauseButton, Pause);
        PathLaser_UpdateLaser(PathManagers[index]);
    }

    private void PathManager_Button_Resume(PathManager PM)
    {
        PM.pegasusManager.ResumeFlythrough();
        Playing = true;
        ButtonIconSwitch(PM.PlayPauseButton, Pause);
        PathLaser_UpdateLaser(PM);
    }

    /// <summary>
    /// Besides stopping, resets the scrubber to 0 and re-enables the New and Delete controls that
    /// playback disabled.
    /// </summary>
    public void PathManager_Button_Stop(int index)
    {
        PathManagers[index].pegasusManager.StopFlythrough();
        Playing = false;
        Slider_Scrubber.mainSlider.value = 0;
        ButtonIconSwitch(PathManagers[index].PlayPauseButton, Play);
        PathLaser_UpdateLaser(PathManagers[index]);
        NewPathButtonAndDeleteKeyControl();
    }

    private void PathManager_Button_Stop(PathManager PM)
    {
        PM.pegasusManager.StopFlythrough();
        Playing = false;
        Slider_Scrubber.mainSlider.value = 0;
        ButtonIconSwitch(PM.PlayPauseButton, Play);
        PathLaser_UpdateLaser(PM);
        NewPathButtonAndDeleteKeyControl();
    }

    /// <summary>
    /// Per-frame tracking of the current path only: while it is Started, the scrubber follows the
    /// travelled percentage, and the end of the path is handled by the path's end action.
    /// </summary>
    void InUpdate_PathMonitor()
    {
        if (CurrentEditingPathManager != null)
        {
            if (CurrentEditingPathManager.pegasusManager.m_currentState == PegasusConstants.FlythroughState.Started)
            {
                PathOverview_UpdateScrubberSlider();

                // Exact comparison, so the end branch runs on the frame the travelled percentage
                // reaches 1.
                if (Slider_Scrubber.mainSlider.value == 100)
                {
                    if (CurrentEditingPathManager.pegasusManager.m_flythroughEndAction ==
                        PegasusConstants.FlythroughEndAction.StopFlythrough)
                    {
                        PathManager_Button_Stop(CurrentEditingPathManager);
                    }
                    else if (CurrentEditingPathManager.pegasusManager.m_flythroughEndAction ==
                        PegasusConstants.FlythroughEndAction.PlayNextPegasus)
                    {
                        // The finished path's button goes back to Play, and editing focus moves to
                        // the slot whose manager is the linked next one, so the scrubber and
                        // lasers follow that path.
                        ButtonIconSwitch(CurrentEditingPathManager.PlayPauseButton, Play);
                        if (CurrentEditingPathManager.pegasusManager.m_nextPegasus != null)
                        {
                            for (int i = 0; i < PathManagers.Length; i++)
                            {
                                if (PathManagers[i].pegasusManager ==
                                    CurrentEditingPathManager.pegasusManager.m_nextPegasus)
                                {
                                    PathManager_ChangeCurrentEditingPathManagerToThisOne(PathManagers[i]);
                                    PathOverview_UpdateScrubberSlider();
                                    PathLaser_UpdateLaser(CurrentEditingPathManager);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // No path follows (it was moved or deleted), so playback ends here.
                            Debug.Log("未指定下一段路径");
                            PathManager_Button_Stop(CurrentEditingPathManager);
                        }
                    }
                }
            }

            // Runs whether or not a path is playing; it is set by the key and scrubber sliders and
            // counts 0.5 s of frame time before clearing Playing.
            if (DelayEnableController)
            {
                if (DelayEnableControllerTimer > 0)
                {
                    Playing = true;
                    DelayEnableControllerTimer -= Time.deltaTime;
                }
                else
                {
                    Playing = false;
                    DelayEnableController = false;
                    DelayEnableControllerTimer = 0;
                }
            }
        }
    }

    /// <summary>
    /// Draws the given path with the laser pool: each laser sits at a POI and its EndPos is the
    /// offset to the next POI. Example: three POIs on a Looped path give lasers 0→1, 1→2 and 2→0;
    /// on SingleShot the third laser's renderer is off.
    /// </summary>
    private void PathLaser_UpdateLaser(PathManager PM)
    {
        // Shows the pool only when the scrubber is not being dragged; the return below keeps
        // lasers hidden for the whole drag.
        PathLasersTransform.gameObject.SetActive(!BeginDragScrubber);

        if (BeginDragScrubber)
        {
            return;
        }

        // Position of PM in the slot array, used only when its lasers are turned off; it stays 0
        // if PM is not found.
        int PMindex = 0;
        for (int i = 0; i < PathManagers.Length; i++)
        {
            if (PM == PathManagers[i])
            {
                PMindex = i;
            }
        }

        List<PegasusPoi> curPoiList = PM.pegasusManager.m_poiList;

        // Every laser is hidden first, so a path with fewer POIs than the pool never shows
        // leftover segments.
        for (int j = 0; j < PathLasersTransform.childCount; j++)
        {
            PathLasersTransform.GetChild(j).gameObject.SetActive(false);
            PathLasersTransform.GetChild(j).GetComponent<MeshRenderer>().enabled = false;
        }

        if (PM.ShowPathLaser)
        {
            // A single POI shows one laser at that point with a zero-length EndPos. A laser newly
            // made from the prefab keeps the prefab's own renderer state and EndPos.
            if (curPoiList.Count == 1)
            {
                if (PathLasersTransform.childCount > 0)
                {
                    PathLasersTransform.GetChild(0).gameObject.SetActive(true);
                    PathLasersTransform.GetChild(0).position = curPoiList[0].transform.position;
                    PathLasersTransform.GetChild(0).GetComponent<MeshRenderer>().enabled = true;
                    PathLasersTransform.GetChild(0).GetComponent<VolumetricLineBehavior>().EndPos = Vector3.zero;
                }
                else
                {
                    GameObject laserObject = Instantiate(PathLaserPrefeb, PathLasersTransform);
                    laserObject.name = "PathLaser " + 0;
                    PathLasersTransform.GetChild(0).position = curPoiList[0].transform.position;
                }
            }
            else if (curPoiList.Count >= 2)
            {
                // Grows the pool to one laser per POI and names new ones by their child index.
                // Example: 2 lasers and 5 POIs create "PathLaser 2" to "PathLaser 4".
                if (PathLasersTransform.childCount < curPoiList.Count)
                {
                    int beginCount = PathLasersTransform.childCount;
                    int instancingLaserNum = curPoiList.Count - PathLasersTransform.childCount;
                    for (int i = 0; i < instancingLaserNum; i++)
                    {
                        GameObject laserObject = Instantiate(PathLaserPrefeb, PathLasersTransform);
                        laserObject.name = "PathLaser " + (i + beginCount);
                    }
                }
                else
                {
                    for (int i = PathLasersTransform.childCount - curPoiList.Count;
                        i < PathLasersTransform.childCount;
                        i++)
                    {
                        PathLasersTransform.GetChild(i).gameObject.SetActive(false);
                    }
                }

                // The first Count lasers are reactivated and placed; lasers beyond Count stay
                // hidden from the reset above.
                for (int i = 0; i < curPoiList.Count; i++)
                {
                    PathLasersTransform.GetChild(i).gameObject.SetActive(true);
                    PathLasersTransform.GetChild(i).position = curPoiList[i].transform.position;
                    // The last POI has no following POI, so its laser either closes the loop back
                    // to POI 0 or is hidden for a single-shot path.
                    if (i == curPoiList.Count - 1)
                    {
                        if (PM.pegasusManager.m_flythroughType == PegasusConstants.FlythroughType.SingleShot)
                        {
                            PathLasersTransform.GetChild(i).GetComponent<MeshRenderer>().enabled = false;
                            continue;
                        }
                        else
                        {
                            PathLasersTransform.GetChild(i).GetComponent<MeshRenderer>().enabled = true;
                            //设定起始点为(0,0,0)点进行计算
                            PathLasersTransform.GetChild(i).GetComponent<VolumetricLineBehavior>().EndPos =
                                curPoiList[0].transform.localPosition - curPoiList[i].transform.localPosition;
                            continue;
                        }
                    }
                    else
                    {
                        PathLasersTransform.GetChild(i).GetComponent<MeshRenderer>().enabled = true;
                    }

                    //设定起始点为(0,0,0)点进行计算
                    PathLasersTransform.GetChild(i).GetComponent<VolumetricLineBehavior>().EndPos =
                        curPoiList[i + 1].transform.localPosition - curPoiList[i].transform.localPosition;
                }
            }

            // While the path is Started, the whole pool is hidden so the lasers do not show in the
            // flythrough.
            if (PM.pegasusManager.m_currentState == PegasusConstants.FlythroughState.Started)
            {
                PathLasersTransform.gameObject.SetActive(false);
                return;
            }
        }
        else
        {
            // ShowPathLaser off hides the laser whose index equals this path's slot index, after
            // all of them were already hidden above; the pool may have fewer lasers than slots.
            if (PMindex < PathLasersTransform.childCount)
            {
                PathLasersTransform.GetChild(PMindex).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Re-runs the laser update for the current path, so it also hides the pool while the scrubber
    /// is dragged or the path is running.
    /// </summary>
    public void PathLaser_ForceClose()
    {
        PathLaser_UpdateLaser(CurrentEditingPathManager);
    }

    /// <summary>
    /// Flips the slot's laser visibility and redraws that slot's path.
    /// </summary>
    public void PathLaser_StateSwitch(int index)
    {
        PathManagers[index].ShowPathLaser = !PathManagers[index].ShowPathLaser;
        PathLaser_UpdateLaser(PathManagers[index]);
    }

    /// <summary>
    /// Both branches refresh the current path's lasers, so the panel state does not change the
    /// result here.
    /// </summary>
    public void PathLaser_StateCheck()
    {
        if (!PanelState.Instance.IsPanelOpened(PanelState.DirectorEnum.Director))
        {
            if (CurrentEditingPathManager != null)
            {
                PathLaser_UpdateLaser(CurrentEditingPathManager);
            }
        }
        else
        {
            if (CurrentEditingPathManager != null)
            {
                PathLaser_UpdateLaser(CurrentEditingPathManager);
            }
        }
    }

    #endregion

    #region 关键帧相关功能

    /// <summary>
    /// Captures the camera as a keyframe: with 0 or 1 POIs, or with the slider on the last POI, a
    /// new POI is appended; otherwise the selected POI is moved to the camera pose. Example: 3 POIs
    /// with the slider at 1 replace POI 1, and with the slider at 2 a fourth POI is appended.
    /// </summary>
    public void KeyFrame_Button_Captrue()
    {
        //如果正在播放则暂停播放
        if (CurrentEditingPathManager.pegasusManager.m_currentState == PegasusConstants.FlythroughState.Started)
        {
            PathManager_Button_Stop(CurrentEditingPathManager);
        }

        //若当前路径中关键帧长度为0或为1时，直接捕获
        if (CurrentEditingPathManager.pegasusManager.m_poiList.Count == 0 ||
            CurrentEditingPathManager.pegasusManager.m_poiList.Count == 1)
        {
            CurrentEditingPathManager.pegasusManager.m_poiList
                .Add(PathManager_CreateNewPOIBaseOnCurrentCameraTransform(CurrentEditingPathManager));
            // Moves the key slider to the new last POI so later edits act on the point just
            // captured.
            PathOverview_UpdateCurrentKeySlider(CurrentEditingPathManager.pegasusManager.m_poiList.Count -
                                                1); //将滑块手动滚动到最后一个
        }
        //若当前路径中关键帧数量大于1时且关键帧滑动到最后一个关键帧时，在队尾增加捕获关键帧
        else if (CurrentEditingPathManager.pegasusManager.m_poiList.Count > 1 &&
            Slider_CurrentKey.mainSlider.value == CurrentEditingPathManager.pegasusManager.m_poiList.Count - 1)
        {
            CurrentEditingPathManager.pegasusManager.m_poiList
                .Add(PathManager_CreateNewPOIBaseOnCurrentCameraTransform(CurrentEditingPathManager));
            PathOverview_UpdateCurrentKeySlider(CurrentEditingPathManager.pegasusManager.m_poiList.Count - 1);
        }
        //在其他情况下，用现在镜头状态来替换掉滑块所在关键帧的状态(替换currentkey)
        else
        {
            // Replacing keeps the POI's speed, look-at type and auto-roll; only position and
            // look-at point change.
            PathManager_ReplacePOIBaseOnCurrentCameraTransform(CurrentEditingPathManager,
                (int)Slider_CurrentKey.mainSlider.value);
        }

        // Re-initialising recomputes segment distances and durations, which the label, scrubber
        // and laser updates that follow read.
        CurrentEditingPathManager.pegasusManager.InitialiseFlythrough(); //初始化流程
        PathManager_UpdateAllPathInfo(CurrentEditingPathManager);
        KeyFrame_UpdateAllPOIInfo();
        PathOverview_UpdateScrubberSlider();
        PathLaser_UpdateLaser(CurrentEditingPathManager);
        FunctionKeysStateControl();
        PathManager_NoEnoughPOICheck();
    }

    /// <summary>
    /// Inserts a camera keyframe before the selected POI (IsPrev) or after it. On the last POI the
    /// after case is an append, matching the capture button.
    /// </summary>
    public void KeyFrame_Button_AddPrevOrNext(bool IsPrev)
    {
        //如果正在播放则暂停播放
        if (CurrentEditingPathManager.pegasusManager.m_currentState == PegasusConstants.FlythroughState.Started)
        {
            PathManager_Button_Stop(CurrentEditingPathManager);
        }

        //移动到关键帧中间：根据是否是Prev点击了上一帧还是下一帧
        if (IsPrev)
        {
            //当上一个点击时，直接在滑块位置插入新的关键帧
            PegasusPoi poi = PathManager_CreateNewPOIBaseOnCurrentCameraTransform(CurrentEditingPathManager);
            // Keeps the child order under the manager the same as the list order once the POI is
            // inserted.
            poi.transform.SetSiblingIndex((int)Slider_CurrentKey.mainSlider.value);
            CurrentEditingPathManager.pegasusManager.m_poiList.Insert((int)Slider_CurrentKey.mainSlider.value, poi);
            // The slider index stays the same but now points at the inserted POI; the call updates
            // maxValue for the longer list.
            PathOverview_UpdateCurrentKeySlider((int)Slider_CurrentKey.mainSlider.value);
        }
        else
        {
            //当滑块值等于关键帧数量减去1时，等同于KeyFrame_Button_Captrue添加关键帧
            if (Slider_CurrentKey.mainSlider.value == CurrentEditingPathManager.pegasusManager.m_poiList.Count - 1)
            {
                CurrentEditingPathManager.pegasusManager.m_poiList
                    .Add(PathManager_CreateNewPOIBaseOnCurrentCameraTransform(CurrentEditingPathManager));
                PathOverview_UpdateCurrentKeySlider(CurrentEditingPathManager.pegasusManager.m_poiList.Count - 1);
            }
            else
            {
                //当下一个点击时，在滑块+1位置插入新的关键帧
                PegasusPoi poi = PathManager_CreateNewPOIBaseOnCurrentCameraTransform(CurrentEditingPathManager);
                // Example: with the slider at 1 of 4 POIs, the new POI goes to index 2 and the
                // slider moves to 2.
                poi.transform.SetSiblingIndex((int)Slider_CurrentKey.mainSlider.value + 1);
                CurrentEditingPathManager.pegasusManager.m_poiList
                    .Insert((int)Slider_CurrentKey.mainSlider.value + 1, poi);
                PathOverview_UpdateCurrentKeySlider((int)Slider_CurrentKey.mainSlider.value + 1);
            }
        }

        //将所有关键帧命名统一安排
        RenamePOI(CurrentEditingPathManager);

        //重新初始化路线信息
        CurrentEditingPathManager.pegasusManager.InitialiseFlythrough();
        PathManager_UpdateAllPathInfo(CurrentEditingPathManager);
        KeyFrame_UpdateAllPOIInfo();
        PathOverview_UpdateScrubberSlider();
        PathLaser_UpdateLaser(CurrentEditingPathManager);
        FunctionKeysStateControl();
        PathManager_NoEnoughPOICheck();
    }

    /// <summary>
    /// Removes the selected POI, then selects the last remaining POI and refreshes the path,
    /// labels, lasers and controls.
    /// </summary>
    public void KeyFrame_Button_Delete()
    {
        //如果正在播放则暂停播放
        if (CurrentEditingPathManager.pegasusManager.m_currentState == PegasusConstants.FlythroughState.Started)
        {
            PathManager_Button_Stop(CurrentEditingPathManager);
        }

        //删除滑块显示的那个捕获点
        if (CurrentEditingPathManager.pegasusManager.m_poiList.Count > 0)
        {
            GameObject poi = CurrentEditingPathManager.pegasusManager.m_poiList[
                (int)
                Slider_CurrentKey.mainSlider.value].gameObject;
            // Moving the POI off the manager before Destroy takes it out of the manager's children
            // at once, because Destroy only completes at the end of the frame.
            poi.transform.parent = transform;
            Destroy(poi);
            CurrentEditingPathManager.pegasusManager.m_poiList.RemoveAt((int)Slider_CurrentKey.mainSlider.value);
        }

        //删除后重新命名所有关键帧
        RenamePOI(CurrentEditingPathManager);

        //重新初始化路线信息
        CurrentEditingPathManager.pegasusManager.InitialiseFlythrough();
        // After removal the key slider's range shrinks to the new count and the last POI is
        // selected.
        PathOverview_UpdateCurrentKeySlider(CurrentEditingPathManager.pegasusManager.m_poiList.Count - 1);
        PathManager_UpdateAllPathInfo(CurrentEditingPathManager);
        PathOverview_UpdateScrubberSlider();
        KeyFrame_UpdateAllPOIInfo();

        PathLaser_UpdateLaser(CurrentEditingPathManager);
        FunctionKeysStateControl();
        PathManager_NoEnoughPOICheck();
    }

    /// <summary>
    /// On makes the selected POI look at its stored look-at location; off makes it look along the
    /// path. Re-initialising applies the change to the flythrough.
    /// </summary>
    public void KeyFrame_Switch_TargetLookat(bool IsOn)
    {
        if (CurrentEditingPathManager.pegasusManager.m_poiList.Count > 0)
        {
            if (CurrentEditingPathManager.pegasusManager.m_currentState == PegasusConstants.FlythroughState.Started)
            {
                PathManager_Button_Stop(CurrentEditingPathManager);
            }

            CurrentEditingPathManager.pegasusManager.m_poiList[
                    (int)
                    Slider_CurrentKey.mainSlider.value].m_lookatType =
                IsOn ? PegasusConstants.LookatType.Target : PegasusConstants.LookatType.Path;
            CurrentEditingPathManager.pegasusManager.InitialiseFlythrough();
        }
    }

    /// <summary>
    /// Sets auto-roll for the selected POI only and stops playback first so the flythrough restarts
    /// on recomputed data.
    /// </summary>
    public void KeyFrame_Switch_AutoRoll(bool IsOn)
    {
        if (CurrentEditingPathManager.pegasusManager.m_poiList.Count > 0)
        {
            if (CurrentEditingPathManager.pegasusManager.m_currentState == PegasusConstants.FlythroughState.Started)
            {
                PathManager_Button_Stop(CurrentEditingPathManager);
            }

            CurrentEditingPathManager.pegasusManager.m_poiList[
                (int)
                Slider_CurrentKey.mainSlider.value].m_autoRollOn = IsOn;
            CurrentEditingPathManager.pegasusManager.InitialiseFlythrough();
        }
    }

    /// <summary>
    /// Writes the speed slider to the selected POI's start speed. POIs captured here use the Custom
    /// speed type, so this value is the one used; durations are then recomputed and shown.
    /// </summary>
    public void KeyFrame_Slider_StartSpeed()
    {
        if (CurrentEditingPathManager.pegasusManager.m_poiList.Count > 0)
        {
            if (CurrentEditingPathManager.pegasusManager.m_currentState == PegasusConstants.FlythroughState.Started)
            {
                PathManager_Button_Stop(CurrentEditingPathManager);
            }

            CurrentEditingPathManager.pegasusManager.m_poiList[
                (int)
                Slider_CurrentKey.mainSlider.value].m_startSpeed = Slider_TargetSpeed.mainSlider.value;
            CurrentEditingPathManager.pegasusManager.InitialiseFlythrough();
            PathManager_UpdateAllPathInfo(CurrentEditingPathManager);
            KeyFrame_UpdateAllPOIInfo();
        }
    }

    /// <summary>
    /// Applies the speed slider to the whole path through the manager's SetSpeed, then recomputes
    /// and shows durations.
    /// </summary>
    public void KeyFrame_Button_SpeedSync()
    {
        if (CurrentEditingPathManager.pegasusManager.m_poiList.Count > 0)
        {
            if (CurrentEditingPathManager.pegasusManager.m_currentState == PegasusConstants.FlythroughState.Started)
            {
                PathManager_Button_Stop(CurrentEditingPathManager);
            }

            CurrentEditingPathManager.pegasusManager.SetSpeed(Slider_TargetSpeed.mainSlider.value);
            CurrentEditingPathManager.pegasusManager.InitialiseFlythrough();
            PathManager_UpdateAllPathInfo(CurrentEditingPathManager);
            KeyFrame_UpdateAllPOIInfo();
        }
    }

    #endregion

    #region 路线总览相关功能(关键帧滑块，scrubber滑块，可编辑属性)

    //通过滑块切换关键帧
    public void PathOverview_Slider_CurrentKey()
    {
        // Moves the Pegasus target to the selected POI. This reads m_poiList at the slider value,
        // so the list must not be empty.
        PegasusPoi poi = CurrentEditingPathManager.pegasusManager.m_poiList[
            (int)Slider_CurrentKey.mainSlider.value];
        CurrentEditingPathManager.pegasusManager.MoveTargetToPoi(poi);

        // On the last key the main camera is also placed at that POI's position.
        if (Slider_CurrentKey.mainSlider.value == (int)Slider_CurrentKey.mainSlider.maxValue)
        {
            Camera.main.transform.position = CurrentEditingPathManager.pegasusManager
                .m_poiList[
                    (int)
                    Slider_CurrentKey.mainSlider.value]
                .transform.position;
        }

        // For 0.5 s after the jump the Update monitor holds Playing true, then clears it.
        DelayEnableController = true;
        DelayEnableControllerTimer = 0.5f;

        // Syncs the scrubber to where the target now sits. Example: a POI reached after 40% of the
        // distance sets the scrubber to 40.
        Slider_Scrubber.mainSlider.value = CurrentEditingPathManager.pegasusManager.m_totalDistanceTravelledPct * 100;

        //如果播放中则暂停捕获
        if (CurrentEditingPathManager.pegasusManager.m_currentState == PegasusConstants.FlythroughState.Started)
        {
            PathManager_Button_Pause(CurrentEditingPathManager);
        }

        KeyFrame_UpdateAllPOIInfo();
        NewPathButtonAndDeleteKeyControl();
    }

    /// <summary>
    /// Moves the target to the scrubber's percentage (for example 25 becomes 0.25 of the distance)
    /// and sets the key slider to the segment now under the target.
    /// </summary>
    public void PathOverview_Slider_Scrubber()
    {
        CurrentEditingPathManager.pegasusManager.MoveTargetTo(Slider_Scrubber.mainSlider.value / 100);

        DelayEnableController = true;
        DelayEnableControllerTimer = 0.5f;

        Slider_CurrentKey.mainSlider.value = CurrentEditingPathManager.pegasusManager.m_currentSegmentIdx;

        // Past 1% the path is marked Paused, so the play button resumes from the scrub point; at
        // 1% or less it is marked Stopped, so the play button starts from the beginning.
        if (Slider_Scrubber.mainSlider.value > 1)
        {
            CurrentEditingPathManager.pegasusManager.m_currentState = PegasusConstants.FlythroughState.Paused;
            PathManager_Button_Pause(CurrentEditingPathManager);
        }
        else
        {
            CurrentEditingPathManager.pegasusManager.m_currentState = PegasusConstants.FlythroughState.Stopped;
            if (CurrentEditingPathManager.pegasusManager.m_currentState == PegasusConstants.FlythroughState.Started)
            {
                PathManager_Button_Stop(CurrentEditingPathManager);
            }
        }

        NewPathButtonAndDeleteKeyControl();
    }

    /// <summary>
    /// Pointer-drag hooks for the scrubber. While the flag is set, laser updates keep the pool
    /// hidden.
    /// </summary>
    public void PathOverview_Slider_CameraBeginDrag()
    {
        PathLasersTransform.gameObject.SetActive(false);
        BeginDragScrubber = true;
    }

    public void PathOverview_Slider_CameraEndDrag()
    {
        // Reactivates the pool without redrawing; the lasers keep the layout from the last update.
        PathLasersTransform.gameObject.SetActive(true);
        BeginDragScrubber = false;
    }

    /// <summary>
    /// These four handlers change the manager's damping and roll limits directly, with no
    /// re-initialisation or label refresh.
    /// </summary>
    public void PathOverview_Slider_RotationDamp()
    {
        CurrentEditingPathManager.pegasusManager.m_rotationDamping = Slider_RotationDamp.mainSlider.value;
    }

    public void PathOverview_Slider_PositionDamp()
    {
        CurrentEditingPathManager.pegasusManager.m_positionDamping = Slider_PositionDamp.mainSlider.value;
    }

    public void PathOverview_Slider_MaxRollSpeed()
    {
        CurrentEditingPathManager.pegasusManager.m_autoRollMaxSpeed = Slider_MaxRollSpeed.mainSlider.value;
    }

    public void PathOverview_Slider_MaxRollAngle()
    {
        CurrentEditingPathManager.pegasusManager.m_autoRollMaxAngle = Slider_MaxRollAngle.mainSlider.value;
    }

    #endregion

    #region PathManagerChangeState相关功能

    /// <summary>
    /// Switches the current path to slot index only if that slot is an Edit path, then fades every
    /// Edit panel to 0.4 except the current one at full opacity over 0.3 s.
    /// </summary>
    private void PathManager_ChangeCurrentEditingPathManagerToThisOne(int index)
    {
        if (PathManagers[index] != CurrentEditingPathManager)
        {
            if (PathManagers[index].CurrentManagerState == PathManagerState.Edit)
            {
                CurrentEditingPathManager = PathManagers[index];
                // Shows the switch button on the other Edit paths and hides it on the new current
                // one.
                ResetCurrentSelectPathMask();
            }
        }

        for (int i = 0; i < PathManagers.Length; i++)
        {
            if (CurrentEditingPathManager != PathManagers[i])
            {
                PathManagers[i].PathManagerStateGameObject[2].GetComponent<CanvasGroup>().DOFade(0.4f, 0.3f);
            }
            else
            {
                PathManagers[i].PathManagerStateGameObject[2].GetComponent<CanvasGroup>().DOFade(1f, 0.3f);
            }
        }
    }

    /// <summary>
    /// Same as the index overload but without the Edit-state check; the Update monitor uses it to
    /// follow a linked next path.
    /// </summary>
    private void PathManager_ChangeCurrentEditingPathManagerToThisOne(PathManager PM)
    {
        if (PM != CurrentEditingPathManager)
        {
            CurrentEditingPathManager = PM;
            ResetCurrentSelectPathMask();
        }

        for (int i = 0; i < PathManagers.Length; i++)
        {
            if (CurrentEditingPathManager != PathManagers[i])
            {
                PathManagers[i].PathManagerStateGameObject[2].GetComponent<CanvasGroup>().DOFade(0.4f, 0.3f);
            }
            else
            {
                PathManagers[i].PathManagerStateGameObject[2].GetComponent<CanvasGroup>().DOFade(1f, 0.3f);
            }
        }
    }

    /// <summary>
    /// Selects by panel Transform. It does not refresh the switch buttons, unlike the other two
    /// overloads.
    /// </summary>
    private void PathManager_ChangeCurrentEditingPathManagerToThisOne(Transform FatherObject)
    {
        for (int i = 0; i < PathManagers.Length; i++)
        {
            if (FatherObject != PathManagers[i].PathManagerFatherObject)
            {
                PathManagers[i].PathManagerStateGameObject[2].GetComponent<CanvasGroup>().DOFade(0.4f, 0.3f);
            }
            else
            {
                CurrentEditingPathManager = PathManagers[i];
                PathManagers[i].PathManagerStateGameObject[2].GetComponent<CanvasGroup>().DOFade(1f, 0.3f);
            }
        }
    }

    /// <summary>
    /// Changes only which of the three panels is visible for the current path; CurrentManagerState
    /// is left as it was. 0, 1 and 2 match Empty, New and Edit.
    /// </summary>
    public void PathManager_ChangeCurrentPathManagerState(int state)
    {
        switch (state)
        {
            case 0: //请求切换成标记默认
                CurrentEditingPathManager.PathManagerStateGameObject[0].SetActive(true);
                CurrentEditingPathManager.PathManagerStateGameObject[1].SetActive(false);
                CurrentEditingPathManager.PathManagerStateGameObject[2].SetActive(false);
                break;
            case 1: //请求切换成标记NEW
                CurrentEditingPathManager.PathManagerStateGameObject[0].SetActive(false);
                CurrentEditingPathManager.PathManagerStateGameObject[1].SetActive(true);
                CurrentEditingPathManager.PathManagerStateGameObject[2].SetActive(false);
                break;
            case 2: //请求切换成标记Edit
                CurrentEditingPathManager.PathManagerStateGameObject[0].SetActive(false);
                CurrentEditingPathManager.PathManagerStateGameObject[1].SetActive(false);
                CurrentEditingPathManager.PathManagerStateGameObject[2].SetActive(true);
                break;
        }

        Debug.Log("11111");
    }

    /// <summary>
    /// Same panel toggle for slot index, again without touching the stored state.
    /// </summary>
    private void PathManager_ChangePathManagerState(int index, int state)
    {
        switch (state)
        {
            case 0: //请求切换成标记默认
                PathManagers[index].PathManagerStateGameObject[0].SetActive(true);
                PathManagers[index].PathManagerStateGameObject[1].SetActive(false);
                PathManagers[index].PathManagerStateGameObject[2].SetActive(false);
                break;
            case 1: //请求切换成标记NEW
                PathManagers[index].PathManagerStateGameObject[0].SetActive(false);
                PathManagers[index].PathManagerStateGameObject[1].SetActive(true);
                PathManagers[index].PathManagerStateGameObject[2].SetActive(false);
                break;
            case 2: //请求切换成标记Edit
                PathManagers[index].PathManagerStateGameObject[0].SetActive(false);
                PathManagers[index].PathManagerStateGameObject[1].SetActive(false);
                PathManagers[index].PathManagerStateGameObject[2].SetActive(true);
                break;
        }

        Debug.Log("22222");
    }

    /// <summary>
    /// Shows the panel that matches the slot's stored state, so it must run after the state is
    /// assigned.
    /// </summary>
    private void PathManager_ChangePathManagerState(PathManager PM)
    {
        switch (PM.CurrentManagerState)
        {
            case PathManagerState.Empty: //请求切换成标记默认
                PM.PathManagerStateGameObject[0].SetActive(true);
                PM.PathManagerStateGameObject[1].SetActive(false);
                PM.PathManagerStateGameObject[2].SetActive(false);
                break;
            case PathManagerState.New: //请求切换成标记NEW
                PM.PathManagerStateGameObject[0].SetActive(false);
                PM.PathManagerStateGameObject[1].SetActive(true);
                PM.PathManagerStateGameObject[2].SetActive(false);
                break;
            case PathManagerState.Edit: //请求切换成标记Edit
                PM.PathManagerStateGameObject[0].SetActive(false);
                PM.PathManagerStateGameObject[1].SetActive(false);
                PM.PathManagerStateGameObject[2].SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Assigns the state, then syncs the panels, keeping the stored state and the visible panel in
    /// step; it is the only place in this class that assigns CurrentManagerState.
    /// </summary>
    private void PathManager_PathManagerStateChangeBehaviour(PathManager PM, PathManagerState state)
    {
        PM.CurrentManagerState = state;
        PathManager_ChangePathManagerState(PM);
    }

    public void PathManager_ChangePathManagerIndex(PathManager PM, int index)
    {
        // SetSiblingIndex shifts the other panels, so moving one slot renumbers the ones between
        // its old and new positions.
        PM.PathManagerFatherObject.SetSiblingIndex(index);
    }


    public void PathManager_ChangePathManagerIndex(int OriginIndex, int TargetIndex)
    {
        PathManagers[OriginIndex].PathManagerFatherObject.SetSiblingIndex(TargetIndex);
    }

    public void PathManager_ChangePathManagerIndex(Transform OriginTransform, int TargetIndex)
    {
        OriginTransform.SetSiblingIndex(TargetIndex);
    }

    private int PathManager_GetPathManagerSiblingIndex(PathManager PM)
    {
        return PM.PathManagerFatherObject.GetSiblingIndex();
    }

    private int PathManager_GetPathManagerSiblingIndex(Transform OriginTransform)
    {
        return OriginTransform.GetSiblingIndex();
    }

    /// <summary>
    /// Refills SelectedPathManagers with the slots in state PMS, either in array order or, with
    /// UseSiblingIndex, in display order. Example: A (sibling 2, Edit), B (sibling 0, Edit) and C
    /// (sibling 1, New) give [A, B] in array order and [B, A] in display order for Edit.
    /// </summary>
    private void PathManager_GetPathManagerSiblingIndexListWithState(PathManagerState PMS, bool UseSiblingIndex)
    {
        SelectedPathManagers.Clear();
        int counter = 0;

        if (!UseSiblingIndex)
        {
            for (int i = 0; i < PathManagers.Length; i++)
            {
                if (PathManagers[i].CurrentManagerState == PMS)
                {
                    SelectedPathManagers.Add(PathManagers[i]);
                }
            }

            return;
        }

        // Walks sibling positions 0 to Length - 1 and takes the slot at each one, so panels at a
        // sibling index of Length or more are not listed.
        while (counter < PathManagers.Length)
        {
            for (int i = 0; i < PathManagers.Length; i++)
            {
                if (PathManager_GetPathManagerSiblingIndex(PathManagers[i]) == counter &&
                    PathManagers[i].CurrentManagerState == PMS)
                {
                    SelectedPathManagers.Add(PathManagers[i]);
                    break;
                }
            }

            counter++;
        }
    }

    /// <summary>
    /// Packs Edit panels at the top in their current relative order and puts the New panel just
    /// after them. Example: Edits at 1 and 3 with New at 0 end up as Edits at 0 and 1 and New at 2.
    /// </summary>
    private void PathManager_Realignment()
    {
        int counter = 0;
        PathManager_GetPathManagerSiblingIndexListWithState(PathManagerState.Edit, true);
        if (SelectedPathManagers.Count > 0)
        {
            counter = SelectedPathManagers.Count;
            // Panels are moved in ascending order, so each move lands below the ones already
            // placed and does not disturb them.
            for (int i = 0; i < SelectedPathManagers.Count; i++)
            {
                PathManager_ChangePathManagerIndex(SelectedPathManagers[i], i);
            }
        }

        PathManager_GetPathManagerSiblingIndexListWithState(PathManagerState.New, false);
        if (SelectedPathManagers.Count > 0)
        {
            PathManager_ChangePathManagerIndex(SelectedPathManagers[0], counter);
        }
    }

    /// <summary>
    /// Shows both no-path tips, blocking input behind them, when no Edit path exists and hides them
    /// otherwise, then re-evaluates the POI-count tip.
    /// </summary>
    private void PathManager_NoPathCheck()
    {
        PathManager_GetPathManagerSiblingIndexListWithState(PathManagerState.Edit, false);
        if (SelectedPathManagers.Count > 0)
        {
            NoPathTip0.DOFade(0, 0.3f);
            NoPathTip0.blocksRaycasts = false;
            NoPathTip1.DOFade(0, 0.3f);
            NoPathTip1.blocksRaycasts = false;
        }
        else
        {
            NoPathTip0.DOFade(1, 0.3f);
            NoPathTip0.blocksRaycasts = true;
            NoPathTip1.DOFade(1, 0.3f);
            NoPathTip1.blocksRaycasts = true;
        }

        PathManager_NoEnoughPOICheck();
    }

    private void PathManager_NoEnoughPOICheck()
    {
        // A non-blocking NoPathTip0 means some Edit path exists; this ordering is why
        // PathManager_NoPathCheck calls this method after setting that flag.
        if (NoPathTip0.blocksRaycasts == false)
        {
            // Example: a current path with one POI shows the tip, and a second capture hides it.
            if (CurrentEditingPathManager.pegasusManager.m_poiList.Count >= 2)
            {
                NoEnoughPOITip.DOFade(0, 0.3f);
                NoEnoughPOITip.blocksRaycasts = false;
            }
            else
            {
                NoEnoughPOITip.DOFade(1, 0.3f);
                NoEnoughPOITip.blocksRaycasts = true;
            }
        }
        else
        {
            NoEnoughPOITip.DOFade(0, 0.3f);
            NoEnoughPOITip.blocksRaycasts = false;
        }
    }

    #endregion

    #region 其他辅助方法

    #region PathManager相关方法

    /// <summary>
    /// Refreshes the slot's distance and total duration labels; it is called after each
    /// re-initialisation, when Pegasus has recomputed both.
    /// </summary>
    private void PathManager_UpdateAllPathInfo(PathManager PM)
    {
        PathManager_TMP_GetPathDistance(PM);
        PathManager_TMP_GetPathTotalTime(PM);
    }

    //用于动态更新路线距离
    private void PathManager_TMP_GetPathDistance(PathManager PM)
    {
        // Two decimals in meters, for example 12.345 becomes "12.35 M".
        PM.DistanceInfo.text = PM.pegasusManager.m_totalDistance.ToString("F2") + " M";
    }

    //用于动态更新路线总时长
    private void PathManager_TMP_GetPathTotalTime(PathManager PM)
    {
        // Formats minutes:seconds.milliseconds, for example 83.5 s becomes "1:23.500".
        // TimeSpan.Minutes excludes whole hours, so a path of 1 h 5 min shows as "5:00.000".
        var kDuration = PM.pegasusManager.m_totalDuration;
        PM.DurationInfo.text = string.Format("{0}:{1:00}.{2:000}", kDuration.Minutes, kDuration.Seconds,
            kDuration.Milliseconds);
    }

    /// <summary>
    /// Stops every running flythrough without touching Playing, button icons or lasers.
    /// </summary>
    private void PathManager_StopAllPath()
    {
        for (int i = 0; i < PathManagers.Length; i++)
        {
            if (PathManagers[i].pegasusManager.m_currentState == PegasusConstants.FlythroughState.Started)
            {
                PathManagers[i].pegasusManager.StopFlythrough();
            }
        }
    }

    /// <summary>
    /// Returns a slot to a fresh path: stopped, SingleShot with StopFlythrough, empty lists, Play
    /// icon, zeroed labels and an enabled delete button.
    /// </summary>
    private void PathManager_InitialisePath(int index)
    {
        PathManager curPathManager = PathManagers[index];
        //若当前正在播放，则先暂停
        if (curPathManager.pegasusManager.m_currentState == PegasusConstants.FlythroughState.Started)
        {
            curPathManager.pegasusManager.StopFlythrough();
        }

        //参数初始化
        curPathManager.pegasusManager.m_flythroughType = PegasusConstants.FlythroughType.SingleShot;
        // These defaults match both switches off, which is why the switches are set to false
        // below.
        curPathManager.pegasusManager.m_flythroughEndAction = PegasusConstants.FlythroughEndAction.StopFlythrough;

        //清除捕获点
        curPathManager.pegasusManager.m_poiList.Clear();

        //清除路线标记
        curPathManager.markerList.Clear();

        //按键初始化
        ButtonIconSwitch(curPathManager.PlayPauseButton, Play);

        //信息初始化
        curPathManager.DistanceInfo.text = "0.00 M";
        curPathManager.DurationInfo.text = "0:00.00";

        //开关初始化
        curPathManager.SM_FlyEnd.isOn = false;
        curPathManager.SM_FlyType.isOn = false;

        //删除路线按钮状态初始化
        curPathManager.DeleteKey.DOFade(1, 0.3f);
        curPathManager.DeleteKey.blocksRaycasts = true;
    }

    //替换Button的Icon
    private void ButtonIconSwitch(Button button, Sprite icon)
    {
        // Expects the icon Image on the button's second child (index 1).
        button.transform.GetChild(1).GetComponent<Image>().sprite = icon;
    }

    #endregion

    #region KeyFrame相关方法

    #region 功能方法

    /// <summary>
    /// Each label and switch below reads the POI at the key slider's value, so the slider must
    /// point at the intended POI before this runs. Each step does nothing while the path is empty.
    /// </summary>
    private void KeyFrame_UpdateAllPOIInfo()
    {
        KeyFrame_TMP_GetPOIDistance();
        KeyFrame_TMP_GetPOIStartTime();
        KeyFrame_TMP_GetPOISegmentTime();
        KeyFrame_TMP_GetPOITotalTime();
        KeyFrame_TMP_GetPOILookAt();
        KeyFrame_TMP_GetPOIAutoRoll();
        KeyFrame_TMP_GetPOIStartSpeed();
    }

    //用于动态展示当前关键帧的视角参数
    private void KeyFrame_TMP_GetPOILookAt()
    {
        if (CurrentEditingPathManager.pegasusManager.m_poiList.Count > 0)
        {
            PegasusPoi curPegasusPoi = CurrentEditingPathManager.pegasusManager.m_poiList[
                (int)
                Slider_CurrentKey.mainSlider.value];
            SwitchManager_TargetLookat.isOn =
                curPegasusPoi.m_lookatType == PegasusConstants.LookatType.Target;
            // UpdateUI redraws the switch after isOn is set here.
            SwitchManager_TargetLookat.UpdateUI();
        }
    }

    private void KeyFrame_TMP_GetPOIAutoRoll()
    {
        if (CurrentEditingPathManager.pegasusManager.m_poiList.Count > 0)
        {
            PegasusPoi curPegasusPoi = CurrentEditingPathManager.pegasusManager.m_poiList[
                (int)
                Slider_CurrentKey.mainSlider.value];
            SwitchManager_AutoRoll.isOn = curPegasusPoi.m_autoRollOn;
            SwitchManager_AutoRoll.UpdateUI();
        }
    }

    private void KeyFrame_TMP_GetPOIStartSpeed()
    {
        if (CurrentEditingPathManager.pegasusManager.m_poiList.Count > 0)
        {
            PegasusPoi curPegasusPoi = CurrentEditingPathManager.pegasusManager.m_poiList[
                (int)
                Slider_CurrentKey.mainSlider.value];
            // Shows the selected POI's own start speed so the speed slider edits from its current
            // value.
            Slider_TargetSpeed.mainSlider.value = curPegasusPoi.m_startSpeed;
        }
    }

    private void KeyFrame_TMP_GetPOIDistance()
    {
        if (CurrentEditingPathManager.pegasusManager.m_poiList.Count > 0)
        {
            // Distance of the segment that starts at the selected POI, in meters with two
            // decimals.
            TMP_POIDistance.text =
                CurrentEditingPathManager.pegasusManager.m_poiList[
                        (int)
                        Slider_CurrentKey.mainSlider.value]
                    .m_segmentDistance.ToString("F2") + " M";
        }
    }

    //用于动态更新关键帧时间，实时动态更新
    private void KeyFrame_TMP_GetPOIStartTime()
    {
        if (CurrentEditingPathManager.pegasusManager.m_poiList.Count > 0)
        {
            PegasusPoi poi = CurrentEditingPathManager.pegasusManager.m_poiList[
                (int)
                Slider_CurrentKey.mainSlider.value];
            // Time into the flythrough at which this POI's segment begins, in the same
            // minutes:seconds.milliseconds format as the path duration.
            TimeSpan kDuration = poi.m_segmentStartTime;
            TMP_POIStartTime.text = string.Format("{0}:{1:00}.{2:000}", kDuration.Minutes, kDuration.Seconds,
                kDuration.Milliseconds);
        }
    }

    private void KeyFrame_TMP_GetPOISegmentTime()
    {
        if (CurrentEditingPathManager.pegasusManager.m_poiList.Count > 0)
        {
            PegasusPoi poi = CurrentEditingPathManager.pegasusManager.m_poiList[
                (int)
                Slider_CurrentKey.mainSlider.value];
            TimeSpan kDuration = poi.m_segmentDuration;
            TMP_POISegmentTime.text = string.Format("{0}:{1:00}.{2:000}", kDuration.Minutes, kDuration.Seconds,
                kDuration.Milliseconds);
        }
    }

    private void KeyFrame_TMP_GetPOITotalTime()
    {
        if (CurrentEditingPathManager.pegasusManager.m_poiList.Count > 0)
        {
            PegasusPoi poi = CurrentEditingPathManager.pegasusManager.m_poiList[
                (int)
                Slider_CurrentKey.mainSlider.value];
            // Reads the total through the POI's own manager, which is the current path's manager
            // for POIs made here.
            TimeSpan kDuration = poi.m_manager.m_totalDuration;
            TMP_POITotalTime.text = string.Format("{0}:{1:00}.{2:000}", kDuration.Minutes, kDuration.Seconds,
                kDuration.Milliseconds);
        }
    }

    #endregion

    /// <summary>
    /// Sets the key slider's range to the POI indices, then selects index. Example: with 0 or 1
    /// POIs maxValue is 0; going from 3 to 4 POIs raises maxValue to 3 before the value 3 is set,
    /// because a Unity Slider clamps its value to the current range.
    /// </summary>
    private void PathOverview_UpdateCurrentKeySlider(int index)
    {
        if (CurrentEditingPathManager.pegasusManager.m_poiList.Count > 1)
        {
            Slider_CurrentKey.mainSlider.maxValue = CurrentEditingPathManager.pegasusManager.m_poiList.Count - 1;
        }
        else
        {
            Slider_CurrentKey.mainSlider.maxValue = 0;
        }

        Slider_CurrentKey.mainSlider.value = index;
    }

    private void PathOverview_UpdateScrubberSlider()
    {
        // Travelled fraction 0 to 1 shown as 0 to 100, for example 0.375 becomes 37.5.
        Slider_Scrubber.mainSlider.value = CurrentEditingPathManager.pegasusManager.m_totalDistanceTravelledPct * 100;
    }

    /// <summary>
    /// Shows the switch button on every Edit slot except the current one and hides it on all other
    /// slots.
    /// </summary>
    private void ResetCurrentSelectPathMask()
    {
        for (int i = 0; i < PathManagers.Length; i++)
        {
            if (PathManagers[i].CurrentManagerState == PathManagerState.Edit)
            {
                if (PathManagers[i] != CurrentEditingPathManager)
                {
                    PathManagers[i].SwitchButton.SetActive(true);
                }
                else
                {
                    PathManagers[i].SwitchButton.SetActive(false);
                }
            }
            else
            {
                PathManagers[i].SwitchButton.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Links slot index to the first later path in display order that has at least two POIs. If
    /// none exists, or the slot is last, or there are fewer than two paths, its end switch turns
    /// off and the end action reverts to StopFlythrough. Example: order [A(5 POIs), B(1), C(3)]
    /// links A to C.
    /// </summary>
    private void SetNextPath(int index)
    {
        PathManager_GetPathManagerSiblingIndexListWithState(PathManagerState.Edit, true);

        if (SelectedPathManagers.Count >= 2)
        {
            for (int i = 0; i < SelectedPathManagers.Count; i++)
            {
                if (i < SelectedPathManagers.Count - 1)
                {
                    if (SelectedPathManagers[i] == PathManagers[index])
                    {
                        // The first later path with 2 or more POIs is the one linked. The switch
                        // is turned off only when the last later path is reached without one.
                        for (int j = i + 1; j < SelectedPathManagers.Count; j++)
                        {
                            if (SelectedPathManagers[j].pegasusManager.m_poiList.Count >= 2)
                            {
                                SelectedPathManagers[i].pegasusManager.m_nextPegasus =
                                    SelectedPathManagers[j].pegasusManager;
                                Debug.Log(
                                    $"Link success, {SelectedPathManagers[i].PathManagerFatherObject.name} will play: {SelectedPathManagers[j].PathManagerFatherObject.name}");
                                break;
                            }
                            else if (j == SelectedPathManagers.Count - 1)
                            {
                                // The switch flip waits 0.2 s (wfs) through WaitToChangeSwitch so
                                // it plays after the toggle the user just made. The switch value
                                // and the end action read from it are reset at once.
                                StartCoroutine(WaitToChangeSwitch(SelectedPathManagers[i].SM_FlyEnd, false));
                                // isOn is cleared right away so the end action computed on the
                                // next line is StopFlythrough; the coroutine only makes the switch
                                // graphic follow.
                                SelectedPathManagers[i].SM_FlyEnd.isOn = false;
                                PathManager_SwitchManager_SwitchFlyEnd(SelectedPathManagers[i]);
                                Debug.Log(
                                    $"Link fail, {SelectedPathManagers[j].pegasusManager} doesn't have enough POI ");
                            }
                        }
                    }
                }
                else
                {
                    if (SelectedPathManagers[i] == PathManagers[index])
                    {
                        // The last path in display order has nothing to play next.
                        StartCoroutine(WaitToChangeSwitch(SelectedPathManagers[i].SM_FlyEnd, false));
                        SelectedPathManagers[i].SM_FlyEnd.isOn = false;
                        PathManager_SwitchManager_SwitchFlyEnd(SelectedPathManagers[i]);
                        Debug.Log(
                            $"{SelectedPathManagers[i].PathManagerFatherObject.name} is last path,switch end to {SelectedPathManagers[i].pegasusManager.m_flythroughEndAction}");
                        continue;
                    }
                }
            }
        }
        else
        {
            // With a single Edit path this is that path; the method expects at least one Edit path
            // to exist.
            StartCoroutine(WaitToChangeSwitch(SelectedPathManagers[0].SM_FlyEnd, false));
            SelectedPathManagers[0].SM_FlyEnd.isOn = false;
            PathManager_SwitchManager_SwitchFlyEnd(SelectedPathManagers[0]);
            Debug.Log("No enough pathes");
        }
    }

    /// <summary>
    /// Links PM to the path directly after it in display order, without checking that path's POI
    /// count.
    /// </summary>
    private void SetNextPath(PathManager PM)
    {
        PathManager_GetPathManagerSiblingIndexListWithState(PathManagerState.Edit, true);

        if (SelectedPathManagers.Count >= 2)
        {
            for (int i = 0; i < SelectedPathManagers.Count; i++)
            {
                if (i < SelectedPathManagers.Count - 1)
                {
                    if (SelectedPathManagers[i] == PM)
                    {
                        for (int j = i + 1; j < SelectedPathManagers.Count; j++)
                        {
                            SelectedPathManagers[i].pegasusManager.m_nextPegasus = SelectedPathManagers[j].pegasusManager;
                            Debug.Log(
                                $"Link success, {SelectedPathManagers[i].PathManagerFatherObject.name} will play: {SelectedPathManagers[j].PathManagerFatherObject.name}");
                            break;
                        }
                    }
                }
                else
                {
                    if (SelectedPathManagers[i] == PM)
                    {
                        // The switch graphic turns off after 0.2 s, while the end action is
                        // recomputed from the switch's isOn as it is at this moment.
                        StartCoroutine(WaitToChangeSwitch(SelectedPathManagers[i].SM_FlyEnd, false));
                        PathManager_SwitchManager_SwitchFlyEnd(SelectedPathManagers[i]);
                        Debug.Log(
                            $"{SelectedPathManagers[i].PathManagerFatherObject.name} is last path,switch end to {SelectedPathManagers[i].pegasusManager.m_flythroughEndAction}");
                    }
                }
            }
        }
        else
        {
            Debug.Log("No enough pathes");
        }
    }

    /// <summary>
    /// Links each Edit path to the next one in display order and clears the last one's link,
    /// whatever their end switches say. Example: [A, B, C] gives A→B, B→C and C→null; with fewer
    /// than two paths the links are left as they were.
    /// </summary>
    private void ResetAllNextPath()
    {
        PathManager_GetPathManagerSiblingIndexListWithState(PathManagerState.Edit, true);

        if (SelectedPathManagers.Count >= 2)
        {
            for (int i = 0; i < SelectedPathManagers.Count; i++)
            {
                if (i < SelectedPathManagers.Count - 1)
                {
                    SelectedPathManagers[i].pegasusManager.m_nextPegasus = SelectedPathManagers[i + 1].pegasusManager;
                    Debug.Log($"{SelectedPathManagers[i].PathManagerFatherObject.name} is not last path");
                }
                else
                {
                    if (i == SelectedPathManagers.Count - 1)
                    {
                        SelectedPathManagers[i].pegasusManager.m_nextPegasus = null;
                        Debug.Log($"{SelectedPathManagers[i].PathManagerFatherObject.name} is last path");
                    }
                }
            }
        }
        else
        {
            Debug.Log("No enough pathes");
        }
    }

    /// <summary>
    /// Waits 0.2 s, then sets the switch and plays its animator state; the animator must contain
    /// states named "Switch On" and "Switch Off".
    /// </summary>
    IEnumerator WaitToChangeSwitch(SwitchManager SM, bool isOn)
    {
        yield return wfs;
        SM.isOn = isOn;
        SM.switchAnimator.Play(isOn ? "Switch On" : "Switch Off");
    }

    IEnumerator WaitToShowPath()
    {
        yield return wfs;
    }

    /// <summary>
    /// Enables the current path's function keys once it has two or more POIs; below that they are
    /// dimmed to 0.25 and blocked.
    /// </summary>
    private void FunctionKeysStateControl()
    {
        if (CurrentEditingPathManager.pegasusManager != null)
        {
            if (CurrentEditingPathManager.pegasusManager.m_poiList.Count >= 2)
            {
                CurrentEditingPathManager.FunctionKeys.DOFade(1, 0.3f);
                CurrentEditingPathManager.FunctionKeys.blocksRaycasts = true;
            }
            else
            {
                CurrentEditingPathManager.FunctionKeys.DOFade(0.25f, 0.3f);
                CurrentEditingPathManager.FunctionKeys.blocksRaycasts = false;
            }
        }
    }

    /// <summary>
    /// During playback, creating a new path and deleting the current one are both disabled. The
    /// New slot's panel is left alone while there is none (every slot is an Edit path).
    /// </summary>
    private void NewPathButtonAndDeleteKeyControl()
    {
        // Only the current editing path's state is checked, so playback of another slot does not
        // disable these controls.
        if (CurrentEditingPathManager != null)
        {
            if (CurrentEditingPathManager.pegasusManager.m_currentState == PegasusConstants.FlythroughState.Started)
            {
                if (CurrentNewPathManager != null)
                {
                    CurrentNewPathManager.PathManagerStateGameObject[1].GetComponent<CanvasGroup>().DOFade(0.25f, 0.3f);
                    CurrentNewPathManager.PathManagerStateGameObject[1].GetComponent<CanvasGroup>().blocksRaycasts = false;
                }

                CurrentEditingPathManager.DeleteKey.DOFade(0.25f, 0.3f);
                CurrentEditingPathManager.DeleteKey.blocksRaycasts = false;
            }
            else
            {
                if (CurrentNewPathManager != null)
                {
                    CurrentNewPathManager.PathManagerStateGameObject[1].GetComponent<CanvasGroup>().DOFade(1, 0.3f);
                    CurrentNewPathManager.PathManagerStateGameObject[1].GetComponent<CanvasGroup>().blocksRaycasts = true;
                }

                CurrentEditingPathManager.DeleteKey.DOFade(1f, 0.3f);
                CurrentEditingPathManager.DeleteKey.blocksRaycasts = true;
            }
        }
    }

    #region 将导演路线保存到StreamingAssets
    
    /// <summary>
    /// Writes the path of the slot whose panel is PathManagerFrame to StreamingAssets, then shows a
    /// notification in four languages.
    /// </summary>
    public void PathManager_SavePathData(Transform PathManagerFrame)
    {
        Debug.Log("???????");
        int index = PathManagerFrame.GetSiblingIndex();
        Debug.Log("开始保存路径数据" + index.ToString());

        // The frame's own path is saved, and the file is named from the frame's position as Load
        // names it. For example, the second frame saves "PathData1.json".
        string fileName = "PathData" + index.ToString() + ".json";
        string jsonFilePath = Path.Combine(Application.streamingAssetsPath, fileName);

        // The snapshot is kept in recordPegasusManager, the same field load reads.
        recordPegasusManager = new RecordPegasusManager(Array.Find(PathManagers, pm => pm.PathManagerFatherObject == PathManagerFrame).pegasusManager);

        // Pretty-printed JSON; an existing file of the same name is overwritten.
        File.WriteAllText(jsonFilePath, JsonUtility.ToJson(recordPegasusManager, true));
        Global.Instance.Notifications("导演模式", "路径数据已保存至streamingAssets文件夹", "Director",
            "Path data has been saved to the streamingAssets folder", "감독 모드", "경로 데이터가 streamingAssets 폴더에 저장되었습니다.", "ディレクターモード",
            "パスデータがstreamingAssetsフォルダに保存されました。", true);
    }

    #endregion

    #region 将导演路线从StreamingAssets中读取加载
    
    /// <summary>
    /// Only the file index comes from the frame's sibling position; the coroutine loads the file
    /// into the current editing path.
    /// </summary>
    public void PathManager_LoadPathData(Transform PathManagerFrame)
    {
        Debug.Log("!!!!!!!!");
        int index = PathManagerFrame.GetSiblingIndex();
        Debug.Log("开始加载路径数据" + index.ToString());
        StartCoroutine(Cor_PathManager_LoadPathData(index));
    }

    /// <summary>
    /// Loads PathData{index}.json into the current editing path: stops playback, ends with a
    /// warning if the file is missing, clears old POIs, rebuilds the path and refreshes all UI.
    /// </summary>
    IEnumerator Cor_PathManager_LoadPathData(int index)
    {
        //如果当前在导演模式播放时，停止播放
        if (CurrentEditingPathManager.pegasusManager.m_currentState == PegasusConstants.FlythroughState.Started)
        {
            PathManager_Button_Stop(CurrentEditingPathManager);
        }

        string fileName = "PathData" + index.ToString() + ".json";
        string jsonFilePath = Path.Combine(Application.streamingAssetsPath, fileName);

        if (!File.Exists(jsonFilePath))
        {
            Global.Instance.Notifications("警告", $"未检测到路径数据文件 {fileName}", "Warning",
                $"Path data file {fileName} not detected", "경고", $"경로 데이터 파일 {fileName} 이(가) 감지되지 않았습니다.", "警告",
                $"パスデータファイル{fileName}が検出されませんでした。", true);
            yield break;
        }


        //如果当前地图中有导演模式，先删除所有导演模式
        if (CurrentEditingPathManager.pegasusManager.m_poiList.Count > 0)
        {
            // The count is taken once before the loop; Destroy does not shrink the list, which is
            // cleared afterwards.
            for (int i = 0, count = CurrentEditingPathManager.pegasusManager.m_poiList.Count; i < count; i++)
            {
                Destroy(CurrentEditingPathManager.pegasusManager.m_poiList[i].gameObject);
            }

            CurrentEditingPathManager.pegasusManager.m_poiList.Clear();

            PathLaser_UpdateLaser(CurrentEditingPathManager);

            //此处可能需要协同等待一帧，而把下面的代码放在下一帧执行
            yield return null;
        }

        // Read only after old POIs are gone, so LoadPegasusManager appends to an empty list.
        string json = File.ReadAllText(jsonFilePath);
        recordPegasusManager = JsonUtility.FromJson<RecordPegasusManager>(json);


        LoadPegasusManager(CurrentEditingPathManager.pegasusManager);

        // Re-initialising computes the distances and durations that the label updates below read.
        CurrentEditingPathManager.pegasusManager.InitialiseFlythrough();
        // The key slider and the two switches show the loaded path.
        PathOverview_UpdateCurrentKeySlider(0);
        CurrentEditingPathManager.SM_FlyType.isOn = recordPegasusManager.m_flythroughType == PegasusConstants.FlythroughType.Looped;
        CurrentEditingPathManager.SM_FlyType.UpdateUI();
        CurrentEditingPathManager.SM_FlyEnd.isOn = recordPegasusManager.m_flythroughEndAction == PegasusConstants.FlythroughEndAction.PlayNextPegasus;
        CurrentEditingPathManager.SM_FlyEnd.UpdateUI();
        PathManager_UpdateAllPathInfo(CurrentEditingPathManager);
        KeyFrame_UpdateAllPOIInfo();
        PathOverview_UpdateScrubberSlider();
        PathLaser_UpdateLaser(CurrentEditingPathManager);
        FunctionKeysStateControl();
        PathManager_NoEnoughPOICheck();

        Global.Instance.Notifications("导演模式", "路径数据加载完成", "Director", "Path data load complete", "감독 모드",
            "경로 데이터 로드 완료", "ディレクターモード", "パスデータの読み込みが完了しました。", true);
    }

    #endregion

    //停止或开始播放指定的路径
    private void PathManager_PlayOrPausePath(bool IsPlay, PathManager PM)
    {
        // Starts or stops the path with no change to Playing, icons or lasers.
        if (IsPlay)
        {
            PM.pegasusManager.StartFlythrough(false);
        }
        else
        {
            PM.pegasusManager.StopFlythrough();
        }
    }

    //重置捕获状态：清除所有路径
    private void PathManager_ResetCaptrueState()
    {
        // Clears the path recorded by the capture component.
        Capture.m_path.ClearPath();
    }

    //创建一个新的PathManager
    private void PathManager_GenerateNewPegasusManager()
    {
        // Replaces the current slot's manager with one built from the capture's recorded path and
        // turns off its auto start at runtime.
        CurrentEditingPathManager.pegasusManager = Capture.m_path.CreatePegasusFromPath();
        CurrentEditingPathManager.pegasusManager.m_autoStartAtRuntime = false;
        ChangeTipPathPos();
    }

    //调整PathManager的播放方式
    private void PathManager_ChangePathManagerWorkMode(PathManager PM,
        PegasusConstants.FlythroughType m_flythroughType)
    {
        // Sets the mode without re-initialising; PathManager_SwitchManager_SwitchFlyType
        // re-initialises after its own change.
        PM.pegasusManager.m_flythroughType = m_flythroughType;
    }

    //调整PathManager的播放结束后变化
    private void PathManager_ChangePathManagerWorkMode(PathManager PM,
        PegasusConstants.FlythroughEndAction m_flythroughEndAction)
    {
        PM.pegasusManager.m_flythroughEndAction = m_flythroughEndAction;
    }

    //隐藏和显示路径标记
    private void PathManager_HideOrShowPathMaker()
    {
        // Deactivates every marker of the current path.
        for (int count = CurrentEditingPathManager.markerList.Count, i = 0; i < count; i++)
        {
            CurrentEditingPathManager.markerList[i].SetActive(false);
        }
    }

    //关键帧部分

    //返回选中的关键帧的参数
    private PegasusPoi PegasusPoiControl(int poiIndex)
    {
        // Returns the POI at poiIndex of the current path, with no range check.
        return CurrentEditingPathManager.pegasusManager.m_poiList[poiIndex];
    }

    //调整关键帧的参数
    private void AdjustPegasusPoi(int poiIndex, string paramName, float paramNumber)
    {
        // Sets one POI field chosen by name; names not listed leave the POI unchanged, and the
        // flythrough is not re-initialised.
        PegasusPoi poi = CurrentEditingPathManager.pegasusManager.m_poiList[poiIndex];
        switch (paramName)
        {
            case "m_lookAtAngle":
                poi.m_lookAtAngle = paramNumber;
                break;
            case "m_lookAtDistance":
                poi.m_lookAtDistance = paramNumber;
                break;
            case "m_lookAtHeight":
                poi.m_lookAtHeight = paramNumber;
                break;
            case "m_speed":
                poi.m_startSpeed = paramNumber;
                break;
        }
    }

    private void ChangeSelectPoi(int poiIndex)
    {
        // Moves the Pegasus target to a POI without moving the key slider or the scrubber.
        PegasusPoi poi = CurrentEditingPathManager.pegasusManager.m_poiList[poiIndex];
        CurrentEditingPathManager.pegasusManager.MoveTargetToPoi(poi);
    }

    //将摄像机切换到第一个关键帧（true）或最后一个关键帧（false）
    private void PathManager_MoveToFirstOrLastPOI(bool IsFirst)
    {
        // Moves the target to the first or last POI; it does nothing on an empty path and leaves
        // the sliders where they were.
        if (CurrentEditingPathManager.pegasusManager.m_poiList.Count > 0)
        {
            if (IsFirst)
            {
                PegasusPoi poi = CurrentEditingPathManager.pegasusManager.m_poiList[0];
                CurrentEditingPathManager.pegasusManager.MoveTargetToPoi(poi);
                return;
            }

            PegasusPoi poiLast = CurrentEditingPathManager.pegasusManager.m_poiList[
                CurrentEditingPathManager.pegasusManager.m_poiList.Count - 1];
            CurrentEditingPathManager.pegasusManager.MoveTargetToPoi(poiLast);
        }
    }

    //创造新的关键帧
    private PegasusPoi PathManager_CreateNewPOIBaseOnCurrentCameraTransform(PathManager PM)
    {
        // Creates a POI at the camera position as a child of the path's manager, named by the
        // current count. The caller adds it to m_poiList and sets its place.
        GameObject poi_go =
            new GameObject("POI" + PM.pegasusManager.m_poiList.Count);
        PegasusPoi poi = poi_go.AddComponent<PegasusPoi>();
        poi_go.transform.parent = PM.pegasusManager.transform;

        //用摄像机构造新的关键帧
        Vector3 cam_pos = Camera.main.transform.position;
        Vector3 cam_rot = Camera.main.transform.rotation.eulerAngles;
        poi_go.transform.position = cam_pos;

        //以下为赋值过程
        poi.m_manager = PM.pegasusManager;
        poi.m_startSpeedType = PegasusConstants.SpeedType.Custom;
        poi.m_startSpeed = 8; //写死初速度是为了传递初速度给下一个关键帧

        // The PegasusPoint is built only to read the camera rotation back as Euler angles.
        PegasusPath.PegasusPoint pathPoint = new PegasusPath.PegasusPoint(cam_pos, cam_rot);

        // The look-at point is 2 units ahead of the camera along its forward direction. Example: a
        // camera at (0, 1, 0) with no rotation gives (0, 1, 2).
        poi.m_lookatLocation = cam_pos + Quaternion.Euler(pathPoint.m_rotationEuler) * (Vector3.forward * 2f);
        // Target look-at makes the flythrough face the same way the camera faced at capture.
        poi.m_lookatType = PegasusConstants.LookatType.Target;

        poi.m_autoRollOn = false;

        return poi;
    }

    private void RenamePOI(PathManager PM)
    {
        // Names follow list order, "POI0" to "POI" + (Count - 1), which keeps them matching after
        // inserts and deletes.
        for (int i = 0; i < PM.pegasusManager.m_poiList.Count; i++)
        {
            PM.pegasusManager.m_poiList[i].name = "POI" + i;
        }
    }

    //以新的摄像机状态代替关键帧的状态
    private void PathManager_ReplacePOIBaseOnCurrentCameraTransform(PathManager PM, int index)
    {
        // Moves an existing POI to the camera and re-aims it 2 units ahead, keeping its speed,
        // look-at type and auto-roll.
        PegasusPoi poi = PM.pegasusManager.m_poiList[index];

        //用摄像机修改新的关键帧
        Vector3 cam_pos = Camera.main.transform.position;
        Vector3 cam_rot = Camera.main.transform.rotation.eulerAngles;
        poi.transform.position = cam_pos;

        PegasusPath.PegasusPoint pathPoint = new PegasusPath.PegasusPoint(cam_pos, cam_rot);
        poi.m_lookatLocation = cam_pos + Quaternion.Euler(pathPoint.m_rotationEuler) * (Vector3.forward * 2f);
    }

    #endregion

    #region 导演路线存储功能(舍弃，使用关于导演路线对象的序列化数据存储)

    //加载导演数据
    private void LoadPegasusManagerFromManager()
    {
        // Reads DirectorData.json from StreamingAssets, logs it and parses it with LitJson.
        string json = File.ReadAllText(Application.streamingAssetsPath + "/DirectorData.json");
        Debug.Log(json);
        JsonData directorData = JsonMapper.ToObject(json);
    }

    //保存导演数据
    private void SavePegasusManagerAndPoiData()
    {
        // Writes the JSON of a new, empty LitJson JsonData to DirectorData.json, replacing any
        // existing file.
        StreamWriter sw = new StreamWriter(Application.streamingAssetsPath + "/DirectorData.json");
        string json = new JsonData().ToJson();
        sw.Write(json);
        sw.Close();
        sw.Dispose();
        Debug.Log("保存数据成功");
    }

    #endregion

    #region 弃用

    private void ChangeTipPathPos()
    {
    }

    #endregion

    #endregion
}
