/*
 * Lets the user build polygonal electronic fences in the scene by holding M and clicking, either
 * on the "ElectronicFencePlane" layer by raycast or on a point cloud, and rebuilds every fence
 * from data received over the network. Each fence is a _ElectronicFenceSystem entry holding a
 * prefab instance, its drawer, a floating label, a pool of point objects and the list of points
 * now in use. A point reuses the first inactive pooled object or instantiates a new one, and then
 * the walls are shown, laser lines are aimed and walls are oriented, in that order. Point and name
 * changes go to WebConnection keyed by the fence's list position, kept in CurrentEditingEFSIndex,
 * so that index must be refreshed whenever the list or the current fence changes.
 */
using System;
using System.Collections.Generic;
using BestHTTP.Examples.Websockets;
using RTEditor;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VolumetricLines;

/// <summary>
/// Scene singleton that owns every fence; the fences' own update methods read UseLaserFrame back
/// through Instance.
/// </summary>
public class ElectronicFenceGenerator : MonoBehaviour
{
    /// <summary>
    /// When true, child 2 of each point, a VolumetricLineBehavior, is switched on and its end is
    /// aimed at the next point. Only the singleton's value is read, through Instance.
    /// </summary>
    public bool UseLaserFrame;
    public bool UseMeshBasePlane;
    /// <summary>
    /// Instantiated under a fence's drawer whenever the pool has no inactive object left. The code
    /// expects child 0's child 0 to hold a TextMeshPro label, child 1 to be the wall named
    /// "EFWall", child 2 to be the laser line, and a MeshRenderer on the root.
    /// </summary>
    public GameObject EFPointPrefeb;
    public GameObject EFWallPrefeb;
    /// <summary>
    /// Shows the current fence's name and is the source for renames. When no fence exists, a
    /// "create new" prompt is written into it.
    /// </summary>
    public TMP_InputField UI_ReNameElectronicFence;
    /// <summary>
    /// Child 0 must carry ElectronicFenceDrawer, MeshCollider and MeshFilter, and child 1 a
    /// TextMeshPro label. Any children the drawer already has are taken into the point pool.
    /// </summary>
    public GameObject ElectronicFencePrefeb;
    /// <summary>
    /// A fence's position in this list is the fence index sent to WebConnection, so removing a
    /// fence shifts the index of every fence after it.
    /// </summary>
    public List<_ElectronicFenceSystem> ElectronicFenceSystem = new List<_ElectronicFenceSystem>();
    /// <summary>
    /// Input for GenerateEFByNet: each entry supplies a name, an ID and point coordinates in
    /// drawing order.
    /// </summary>
    public List<WebConnection.EFInfo> ReceivedEFInfo = new List<WebConnection.EFInfo>();
    /// <summary>
    /// Null when no fence exists. Update and most buttons act only on this fence.
    /// </summary>
    [HideInInspector] public _ElectronicFenceSystem CurrentEditingEFS = null;
    /// <summary>
    /// Set only by UpdateCurrentEditingEFSIndex: the list position of CurrentEditingEFS, or -1 when
    /// the list is empty.
    /// </summary>
    [HideInInspector] public int CurrentEditingEFSIndex = 0;
    /// <summary>
    /// Assigned by the first Awake; any later instance leaves it unchanged.
    /// </summary>
    public static ElectronicFenceGenerator Instance { get; private set; }
    /// <summary>
    /// While true, Update moves the current fence's label to the points' centre every frame, so
    /// dragged points keep their label with them.
    /// </summary>
    public bool NowMovingPointsOrShape;
    /// <summary>
    /// False places points by raycast on the plane layer; true picks them from the point cloud.
    /// </summary>
    public bool EFPointGenerateMode = false;
    public Sprite PCloudMode;
    public Sprite HorizonMode;
    /// <summary>
    /// OnDeleted is called on it before a fence is removed.
    /// </summary>
    public EditorObjectSelection EOS;
    /// <summary>
    /// Enabled or disabled by Btn_EnableREA.
    /// </summary>
    public RuntimeEditorApplication REA;

    #region Gizmo可视化拖动的委托事件

    public delegate void GizmoDragStartHandler(Gizmo gizmo);

    public delegate void GizmoDragUpdateHandler(Gizmo gizmo);

    public delegate void GizmoDragEndHandler(Gizmo gizmo);

    public event GizmoDragStartHandler GizmoDragStart;

    public event GizmoDragUpdateHandler GizmoDragUpdate;

    public event GizmoDragEndHandler GizmoDragEnd;

    #endregion

    /// <summary>
    /// State of one fence. EFPointSavePool keeps every point object the fence has had, in creation
    /// order, and deleted points are hidden rather than destroyed so they can be reused.
    /// EFPointActiceNow holds the visible points in placement order, parallel to the drawer's
    /// vertices list.
    /// </summary>
    [Serializable]
    public class _ElectronicFenceSystem
    {
        public string ElectronicFenceName;
        public int ElectronicFenceID;
        public GameObject ElectronicFence;
        [HideInInspector]
        public ElectronicFenceDrawer ElectronicFenceDrawer;
        [HideInInspector]
        public TextMeshPro ElectronicFenceInfo;
        public List<GameObject> EFPointSavePool = new List<GameObject>();
        public List<GameObject> EFPointActiceNow = new List<GameObject>();
        [HideInInspector]
        public bool StartDrawElectronicFence;
        private float PointPrefebFactor = 0.05f;
        [HideInInspector] public bool ShowElectronicFenceWall = true;
        [HideInInspector] public bool ShowElectronicFencePoint = true;

        /// <summary>
        /// Shows or hides the wall (child 1) of each active point, where a point's wall spans to
        /// the next point. It needs at least one active point, because it reads element 0 before
        /// anything else, and it acts only when that child is named "EFWall".
        /// </summary>
        public void UpdateWallState()
        {
            if (EFPointActiceNow[0].transform.GetChild(1).name == "EFWall")
            {
                for (int i = 0; i < EFPointActiceNow.Count; i++)
                {
                    if (ShowElectronicFenceWall)
                    {
                        // A single point has no segment, so its wall stays off.
                        if (EFPointActiceNow.Count == 1)
                        {
                            EFPointActiceNow[0].transform.GetChild(1).gameObject.SetActive(false);
                        }
                        else if (EFPointActiceNow.Count == 2)
                        {
                            EFPointActiceNow[0].transform.GetChild(1).gameObject.SetActive(true);
                            EFPointActiceNow[1].transform.GetChild(1).gameObject.SetActive(false);
                        }
                        else if (EFPointActiceNow.Count >= 3)
                        {
                            EFPointActiceNow[i].transform.GetChild(1).gameObject.SetActive(true);
                            // Laser lines are switched on only here. In the two-point case
                            // UpdateLaserFrame switches the first one on itself.
                            if (ElectronicFenceGenerator.Instance.UseLaserFrame)
                            {
                                EFPointActiceNow[i].transform.GetChild(2).gameObject.SetActive(true);
                            }
                        }
                    }
                    else
                    {
                        // Hiding walls leaves the lasers alone here; UpdateLaserFrame hides them.
                        EFPointActiceNow[i].transform.GetChild(1).gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Aims each laser by setting EndPos to the next point's local position minus this point's;
        /// both points are children of the drawer. Example: point 0 at (0,0,0) and point 1 at
        /// (3,0,4) give EndPos (3,0,4). It relies on UpdateWallState having already activated the
        /// lines when there are three or more points.
        /// </summary>
        public void UpdateLaserFrame()
        {
            if (ElectronicFenceGenerator.Instance.UseLaserFrame)
            {
                for (int i = 0; i < EFPointActiceNow.Count; i++)
                {
                    
                    if (ShowElectronicFenceWall)
                    {
                        if (EFPointActiceNow.Count == 1)
                        {
                            EFPointActiceNow[0].transform.GetChild(2).gameObject.SetActive(false);
                        }
                        else if (EFPointActiceNow.Count == 2)
                        {
                            EFPointActiceNow[0].transform.GetChild(2).gameObject.SetActive(true);
                            EFPointActiceNow[1].transform.GetChild(2).gameObject.SetActive(false);
                            EFPointActiceNow[0].transform.GetChild(2).GetComponent<VolumetricLineBehavior>().EndPos =
                                EFPointActiceNow[1].transform.localPosition - EFPointActiceNow[0].transform.localPosition;
                        }
                        else if (EFPointActiceNow.Count >= 3)
                        {
                            // Every point except the last aims at its successor.
                            if (i < EFPointActiceNow.Count - 1)
                            {
                                EFPointActiceNow[i].transform.GetChild(2).GetComponent<VolumetricLineBehavior>().EndPos =
                                    EFPointActiceNow[i + 1].transform.localPosition -
                                    EFPointActiceNow[i].transform.localPosition;
                            }
                            else if (i == EFPointActiceNow.Count - 1)
                            {
                                EFPointActiceNow[i].transform.GetChild(2).GetComponent<VolumetricLineBehavior>().EndPos =
                                    EFPointActiceNow[0].transform.localPosition -
                                    EFPointActiceNow[i].transform.localPosition;
                            }
                        }
                    }
                    else
                    {
                        // When walls are hidden, every laser is hidden as well.
                        EFPointActiceNow[i].transform.GetChild(2).gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Turns each wall toward the next point with LookAt and stretches its local z scale to
        /// twice the world distance to that point. Example: points 3 units apart give scale
        /// (2,2,6). Positions must already be final, so this runs last in the refresh.
        /// </summary>
        public void UpdateWallTransform()
        {
            if (EFPointActiceNow[0].transform.GetChild(1).name == "EFWall")
            {
                for (int i = 0; i < EFPointActiceNow.Count; i++)
                {
                    float CurrentLength = 0;
                    if (EFPointActiceNow.Count == 1)
                    {
                        //如果为1则无需开启墙体，否则报错
                    }
                    else if (EFPointActiceNow.Count == 2)
                    {
                        // Only the first wall is placed when there are two points, matching the
                        // one wall UpdateWallState shows.
                        EFPointActiceNow[0].transform.GetChild(1).LookAt(EFPointActiceNow[1].transform.position);
                        CurrentLength = Vector3.Distance(EFPointActiceNow[0].transform.position, EFPointActiceNow[1].transform.position);
                        EFPointActiceNow[0].transform.GetChild(1).localScale = new Vector3(2, 2, 2 * CurrentLength);
                    }
                    else if (EFPointActiceNow.Count >= 3)
                    {
                        if (i < EFPointActiceNow.Count - 1)
                        {
                            EFPointActiceNow[i].transform.GetChild(1).LookAt(EFPointActiceNow[i + 1].transform.position);
                            CurrentLength = Vector3.Distance(EFPointActiceNow[i].transform.position,
                                EFPointActiceNow[i + 1].transform.position);
                        }
                        else if (i == EFPointActiceNow.Count - 1)
                        {
                            EFPointActiceNow[i].transform.GetChild(1).LookAt(EFPointActiceNow[0].transform.position);
                            CurrentLength = Vector3.Distance(EFPointActiceNow[i].transform.position,
                                EFPointActiceNow[0].transform.position);
                        }

                        // The scale is applied after either branch has set CurrentLength for this
                        // point.
                        EFPointActiceNow[i].transform.GetChild(1)
                            .localScale = new Vector3(2, 2, 2 * CurrentLength);
                    }
                }
            }
        }
        
        /// <summary>
        /// Sets the flag and switches child 1 of every active point directly, without the per-count
        /// rules of UpdateWallState; lasers are not touched.
        /// </summary>
        public void WallEffects(bool IsOn)
        {
            ShowElectronicFenceWall = IsOn;
            for (int i = 0; i < EFPointActiceNow.Count; i++)
            {
                EFPointActiceNow[i].transform.GetChild(1).gameObject.SetActive(ShowElectronicFenceWall);
            }
        }

        /// <summary>
        /// Only the point's own MeshRenderer is toggled, so its label, wall and laser stay as they
        /// are.
        /// </summary>
        public void PointsEffect(bool IsOn)
        {
            ShowElectronicFencePoint = IsOn;
            for (int i = 0; i < EFPointActiceNow.Count; i++)
            {
                EFPointActiceNow[i].GetComponent<MeshRenderer>().enabled = ShowElectronicFencePoint;
            }
        }
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }
    void Start()
    {
        
    }
    /// <summary>
    /// Drawing input counts only when a fence is current, the Region panel is open and the pointer
    /// is not over UI. Pressing M arms drawing, holding M lets a click add a point, and releasing M
    /// disarms drawing and re-sends all point data.
    /// </summary>
    void Update()
    {
        if (CurrentEditingEFS != null && PanelState.Instance.IsPanelOpened(PanelState.FunctionPanels.Region))
        {
            if (!EventSystem.current.IsPointerOverGameObject())
            {
                // Because of the else-if, the frame in which M goes down only arms drawing and
                // cannot place a point.
                if (Input.GetKeyDown(KeyCode.M))
                {
                    Btn_StartDrawElectronicFenceObj(true);
                }
                else if(Input.GetKey(KeyCode.M))
                {
                    // Each generator also needs the left button to go down in the same frame, so
                    // holding M and the mouse adds a single point per click.
                    if (CurrentEditingEFS.StartDrawElectronicFence)
                    {
                        if (!EFPointGenerateMode)
                        {
                            //Default Plane
                            GenerateEFPointByDefaultPlane("ElectronicFencePlane");
                        }
                        else
                        {
                            //PointCloud
                            GenerateEFPointByPointCloud();
                        }
                    }
                }
                else if (Input.GetKeyUp(KeyCode.M))
                {
                    Btn_StartDrawElectronicFenceObj(false);
                }
            }
        }

        // Runs whether or not the Region panel is open.
        if (NowMovingPointsOrShape)
        {
            SyncCurrentEditingFenceInfo();
        }
    }
    
    /// <summary>
    /// Places one point where the mouse ray hits the given layer, at any distance up to
    /// int.MaxValue. NameToLayer turns the layer name into the bit used for the mask.
    /// </summary>
    void GenerateEFPointByDefaultPlane(string layername)
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        Debug.DrawRay(ray.origin, ray.direction, Color.red);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, int.MaxValue, 1 << LayerMask.NameToLayer(layername)))
        {
            // Only the frame the left button goes down counts, so a held button adds one point.
            if (Input.GetMouseButtonDown(0))
            {
                // Searches the pool for the first inactive slot. A slot before the last is reused,
                // an inactive last slot is reused, and a fully active pool gets a new object at
                // index Count. Every click that hits therefore places exactly one point. Example:
                // a pool of 4 with slots 0–1 active reuses slot 2, and a pool of 4 all active
                // creates slot 4.
                if (CurrentEditingEFS.EFPointSavePool.Count >= 1)
                {
                    string PointInfo = "";
                    for (int i = 0; i < CurrentEditingEFS.EFPointSavePool.Count; i++)
                    {
                        if (i < CurrentEditingEFS.EFPointSavePool.Count - 1) 
                        {
                            if (!CurrentEditingEFS.EFPointSavePool[i].activeSelf)
                            {
                                // Label format is the index, then world coordinates to one decimal
                                // place. Example: slot 2 hit at (1.234, 0, -5.67) gives "2
                                // (1.2,0.0,-5.7)".
                                PointInfo = i + " (" + hit.point.x.ToString("f1") + "," + hit.point.y.ToString("f1") + "," + hit.point.z.ToString("f1") + ")";
                                CurrentEditingEFS.EFPointSavePool[i].SetActive(true);
                                CurrentEditingEFS.EFPointSavePool[i].transform.position = hit.point;
                                CurrentEditingEFS.EFPointSavePool[i].transform.GetChild(0).GetChild(0)
                                    .GetComponent<TextMeshPro>().text = PointInfo;
                                // Appending the same transform to the drawer's vertices and to
                                // EFPointActiceNow keeps the two lists parallel;
                                // Btn_DeleteLastFencePoint removes from the end of both.
                                CurrentEditingEFS.ElectronicFenceDrawer.vertices.Add(CurrentEditingEFS.EFPointSavePool[i].transform);
                                CurrentEditingEFS.EFPointActiceNow.Add(CurrentEditingEFS.EFPointSavePool[i]);
                                CurrentEditingEFS.ElectronicFenceInfo.transform.position = CarculateCenter(CurrentEditingEFS.EFPointActiceNow);//通过重心去定位信息摆放位置
                                
                                #region 服务器配置
                                // Reports fence index, fence name, point index, world coordinates
                                // and fence ID for the new point.
                                WebConnection.Instance.EFInfoCheckAndRecord(CurrentEditingEFSIndex, CurrentEditingEFS.ElectronicFenceName, i, hit.point.x, hit.point.y, hit.point.z,CurrentEditingEFS.ElectronicFenceID);
                                #endregion

                                // Stop after one placement so a click never fills several slots.
                                break;
                            }
                        }
                        else if(i == CurrentEditingEFS.EFPointSavePool.Count - 1)
                        {
                            if (!CurrentEditingEFS.EFPointSavePool[i].activeSelf)
                            {
                                PointInfo = i + " (" + hit.point.x.ToString("f1") + "," + hit.point.y.ToString("f1") + "," + hit.point.z.ToString("f1") + ")";
                                CurrentEditingEFS.EFPointSavePool[i].SetActive(true);
                                CurrentEditingEFS.EFPointSavePool[i].transform.position = hit.point;
                                CurrentEditingEFS.EFPointSavePool[i].transform.GetChild(0).GetChild(0)
                                    .GetComponent<TextMeshPro>().text = PointInfo;
                                CurrentEditingEFS.ElectronicFenceDrawer.vertices.Add(CurrentEditingEFS.EFPointSavePool[i].transform);
                                CurrentEditingEFS.EFPointActiceNow.Add(CurrentEditingEFS.EFPointSavePool[i]);
                                CurrentEditingEFS.ElectronicFenceInfo.transform.position = CarculateCenter(CurrentEditingEFS.EFPointActiceNow);//通过重心去定位信息摆放位置
                                
                                #region 服务器配置
                                WebConnection.Instance.EFInfoCheckAndRecord(CurrentEditingEFSIndex, CurrentEditingEFS.ElectronicFenceName, i, hit.point.x, hit.point.y, hit.point.z,CurrentEditingEFS.ElectronicFenceID);
                                #endregion

                                break;
                            }
                            else if(CurrentEditingEFS.EFPointSavePool[i].activeSelf)
                            {
                                CurrentEditingEFS.EFPointSavePool.Add(Instantiate(EFPointPrefeb, hit.point,
                                    Quaternion.identity,CurrentEditingEFS.ElectronicFenceDrawer.transform));
                                PointInfo = (i + 1) + " (" + hit.point.x.ToString("f1") + "," + hit.point.y.ToString("f1") + "," + hit.point.z.ToString("f1") + ")";
                                CurrentEditingEFS.EFPointSavePool[i + 1].transform.GetChild(0).GetChild(0)
                                    .GetComponent<TextMeshPro>().text = PointInfo;
                                CurrentEditingEFS.ElectronicFenceDrawer.vertices.Add(CurrentEditingEFS.EFPointSavePool[i + 1].transform);
                                CurrentEditingEFS.EFPointActiceNow.Add(CurrentEditingEFS.EFPointSavePool[i + 1]);
                                CurrentEditingEFS.ElectronicFenceInfo.transform.position = CarculateCenter(CurrentEditingEFS.EFPointActiceNow);//通过重心去定位信息摆放位置
                                
                                #region 服务器配置
                                WebConnection.Instance.EFInfoCheckAndRecord(CurrentEditingEFSIndex, CurrentEditingEFS.ElectronicFenceName, i+1, hit.point.x, hit.point.y, hit.point.z,CurrentEditingEFS.ElectronicFenceID);
                                #endregion

                                break;
                            }
                        }
                    }
                    // Full refresh in a fixed order: the drawer redraws, UpdateWallState switches
                    // walls and lasers on, UpdateLaserFrame aims the lines, and
                    // UpdateWallTransform orients and scales the walls.
                    CurrentEditingEFS.ElectronicFenceInfo.gameObject.SetActive(true);
                    CurrentEditingEFS.ElectronicFenceDrawer.Draw();
                    CurrentEditingEFS.UpdateWallState();
                    CurrentEditingEFS.UpdateLaserFrame();
                    CurrentEditingEFS.UpdateWallTransform();
                }
                else if (CurrentEditingEFS.EFPointSavePool.Count == 0)
                {
                    string PointInfo = "";
                    CurrentEditingEFS.EFPointSavePool.Add(Instantiate(EFPointPrefeb, hit.point,
                            Quaternion.identity,CurrentEditingEFS.ElectronicFenceDrawer.transform));
                       PointInfo = 0 + " (" + hit.point.x.ToString("f1") + "," + hit.point.y.ToString("f1") + "," + hit.point.z.ToString("f1") + ")";
                       CurrentEditingEFS.EFPointSavePool[0].transform.GetChild(0).GetChild(0)
                            .GetComponent<TextMeshPro>().text = PointInfo;
                    CurrentEditingEFS.ElectronicFenceDrawer.vertices.Add(CurrentEditingEFS.EFPointSavePool[0].transform);
                    CurrentEditingEFS.EFPointActiceNow.Add(CurrentEditingEFS.EFPointSavePool[0]);
                    CurrentEditingEFS.ElectronicFenceInfo.transform.position = CarculateCenter(CurrentEditingEFS.EFPointActiceNow);//通过重心去定位信息摆放位置
                    
                    #region 服务器配置
                    WebConnection.Instance.EFInfoCheckAndRecord(CurrentEditingEFSIndex, CurrentEditingEFS.ElectronicFenceName, 0, hit.point.x, hit.point.y, hit.point.z,CurrentEditingEFS.ElectronicFenceID);
                    #endregion

                    CurrentEditingEFS.UpdateWallState();
                    CurrentEditingEFS.UpdateLaserFrame();
                    CurrentEditingEFS.UpdateWallTransform();
                }
            }
        }
    }
    
    //射线多目标检测
    void RayCheck_MultiObject(string layername)
    {
        // Logs the name of each collider the mouse ray passes through on the given layer.
        // RaycastAll returns hits in no guaranteed order.
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        Debug.DrawRay(ray.origin, ray.direction, Color.red);
        RaycastHit[] hits;
        hits = Physics.RaycastAll(ray, Mathf.Infinity, 1 << LayerMask.NameToLayer(layername));
        if (hits.Length != 0)
        {
            for (int i = 0; i < hits.Length; i++)
            {
                Debug.Log("检测到物体"+hits[i].collider.name);
            }
        }
    }
    
    /// <summary>
    /// Same placement as the plane version, but the point comes from MeshesManager in a 4×4 pixel
    /// screen rectangle centred on the mouse. The click is checked first, so the point cloud is
    /// queried only on the click frame.
    /// </summary>
    void GenerateEFPointByPointCloud()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // 对点云中的点绘制矩形检测
            Vector3 cloudPoint = MeshesManager.Instance.GetFirstPointsInRect(Camera.main,Input.mousePosition + new Vector3(-2,2,0),Input.mousePosition + new Vector3(2,-2,0));

            // Vector3.zero is taken as "nothing found", so a cloud point exactly at the origin
            // cannot be picked.
            if (cloudPoint != Vector3.zero)
            {
                // Same slot search, labels, server records and refresh order as
                // GenerateEFPointByDefaultPlane, with cloudPoint in place of the raycast hit.
                if (CurrentEditingEFS.EFPointSavePool.Count >= 1)
                {
                    string PointInfo = "";
                    for (int i = 0; i < CurrentEditingEFS.EFPointSavePool.Count; i++)
                    {
                        if (i < CurrentEditingEFS.EFPointSavePool.Count - 1) 
                        {
                            if (!CurrentEditingEFS.EFPointSavePool[i].activeSelf)
                            {
                                PointInfo = i + " (" + cloudPoint.x.ToString("f1") + "," + cloudPoint.y.ToString("f1") + "," + cloudPoint.z.ToString("f1") + ")";
                                CurrentEditingEFS.EFPointSavePool[i].SetActive(true);
                                CurrentEditingEFS.EFPointSavePool[i].transform.position = cloudPoint;
                                CurrentEditingEFS.EFPointSavePool[i].transform.GetChild(0).GetChild(0)
                                    .GetComponent<TextMeshPro>().text = PointInfo;
                                CurrentEditingEFS.ElectronicFenceDrawer.vertices.Add(CurrentEditingEFS.EFPointSavePool[i].transform);
                                CurrentEditingEFS.EFPointActiceNow.Add(CurrentEditingEFS.EFPointSavePool[i]);
                                CurrentEditingEFS.ElectronicFenceInfo.transform.position = CarculateCenter(CurrentEditingEFS.EFPointActiceNow);//通过重心去定位信息摆放位置
                                
                                #region 服务器配置
                                WebConnection.Instance.EFInfoCheckAndRecord(CurrentEditingEFSIndex, CurrentEditingEFS.ElectronicFenceName, i, cloudPoint.x, cloudPoint.y, cloudPoint.z,CurrentEditingEFS.ElectronicFenceID);
                                #endregion

                                break;
                            }
                        }
                        else if(i == CurrentEditingEFS.EFPointSavePool.Count - 1)
                        {
                            if (!CurrentEditingEFS.EFPointSavePool[i].activeSelf)
                            {
                                PointInfo = i + " (" + cloudPoint.x.ToString("f1") + "," + cloudPoint.y.ToString("f1") + "," + cloudPoint.z.ToString("f1") + ")";
                                CurrentEditingEFS.EFPointSavePool[i].SetActive(true);
                                CurrentEditingEFS.EFPointSavePool[i].transform.position = cloudPoint;
                                CurrentEditingEFS.EFPointSavePool[i].transform.GetChild(0).GetChild(0)
                                    .GetComponent<TextMeshPro>().text = PointInfo;
                                CurrentEditingEFS.ElectronicFenceDrawer.vertices.Add(CurrentEditingEFS.EFPointSavePool[i].transform);
                                CurrentEditingEFS.EFPointActiceNow.Add(CurrentEditingEFS.EFPointSavePool[i]);
                                CurrentEditingEFS.ElectronicFenceInfo.transform.position = CarculateCenter(CurrentEditingEFS.EFPointActiceNow);//通过重心去定位信息摆放位置
                                
                                #region 服务器配置
                                WebConnection.Instance.EFInfoCheckAndRecord(CurrentEditingEFSIndex, CurrentEditingEFS.ElectronicFenceName, i, cloudPoint.x, cloudPoint.y, cloudPoint.z,CurrentEditingEFS.ElectronicFenceID);
                                #endregion

                                break;
                            }
                            else if(CurrentEditingEFS.EFPointSavePool[i].activeSelf)
                            {
                                CurrentEditingEFS.EFPointSavePool.Add(Instantiate(EFPointPrefeb, cloudPoint,
                                    Quaternion.identity,CurrentEditingEFS.ElectronicFenceDrawer.transform));
                                PointInfo = (i + 1) + " (" + cloudPoint.x.ToString("f1") + "," + cloudPoint.y.ToString("f1") + "," + cloudPoint.z.ToString("f1") + ")";
                                CurrentEditingEFS.EFPointSavePool[i + 1].transform.GetChild(0).GetChild(0)
                                    .GetComponent<TextMeshPro>().text = PointInfo;
                                CurrentEditingEFS.ElectronicFenceDrawer.vertices.Add(CurrentEditingEFS.EFPointSavePool[i + 1].transform);
                                CurrentEditingEFS.EFPointActiceNow.Add(CurrentEditingEFS.EFPointSavePool[i + 1]);
                                CurrentEditingEFS.ElectronicFenceInfo.transform.position = CarculateCenter(CurrentEditingEFS.EFPointActiceNow);//通过重心去定位信息摆放位置
                                
                                #region 服务器配置
                                WebConnection.Instance.EFInfoCheckAndRecord(CurrentEditingEFSIndex, CurrentEditingEFS.ElectronicFenceName, i+1, cloudPoint.x, cloudPoint.y, cloudPoint.z,CurrentEditingEFS.ElectronicFenceID);
                                #endregion

                                break;
                            }
                        }
                    }
                    CurrentEditingEFS.ElectronicFenceInfo.gameObject.SetActive(true);
                    CurrentEditingEFS.ElectronicFenceDrawer.Draw();
                    CurrentEditingEFS.UpdateWallState();
                    CurrentEditingEFS.UpdateLaserFrame();
                    CurrentEditingEFS.UpdateWallTransform();
                }
                else if (CurrentEditingEFS.EFPointSavePool.Count == 0)
                {
                    // Empty pool: the first point becomes slot 0, again without a Draw call or
                    // showing the label.
                    string PointInfo = "";
                    CurrentEditingEFS.EFPointSavePool.Add(Instantiate(EFPointPrefeb, cloudPoint,
                        Quaternion.identity,CurrentEditingEFS.ElectronicFenceDrawer.transform));
                    PointInfo = 0 + " (" + cloudPoint.x.ToString("f1") + "," + cloudPoint.y.ToString("f1") + "," + cloudPoint.z.ToString("f1") + ")";
                    CurrentEditingEFS.EFPointSavePool[0].transform.GetChild(0).GetChild(0)
                        .GetComponent<TextMeshPro>().text = PointInfo;
                    CurrentEditingEFS.ElectronicFenceDrawer.vertices.Add(CurrentEditingEFS.EFPointSavePool[0].transform);
                    CurrentEditingEFS.EFPointActiceNow.Add(CurrentEditingEFS.EFPointSavePool[0]);
                    CurrentEditingEFS.ElectronicFenceInfo.transform.position = CarculateCenter(CurrentEditingEFS.EFPointActiceNow);//通过重心去定位信息摆放位置
                    
                    #region 服务器配置
                    WebConnection.Instance.EFInfoCheckAndRecord(CurrentEditingEFSIndex, CurrentEditingEFS.ElectronicFenceName, 0, cloudPoint.x, cloudPoint.y, cloudPoint.z,CurrentEditingEFS.ElectronicFenceID);
                    #endregion

                    CurrentEditingEFS.UpdateWallState();
                    CurrentEditingEFS.UpdateLaserFrame();
                    CurrentEditingEFS.UpdateWallTransform();
                }
            }
        }
    }

    /// <summary>用于网路数据输入生成电子围栏</summary>
    public void GenerateEFByNet()
    {
        // Replaces every fence with the ones in ReceivedEFInfo. Existing fence objects are
        // destroyed and the list is cleared. Each received fence is created through
        // AddNewElectronicFence_ForNet, which makes it current, and its points are then added in
        // the received order. Nothing is sent back to WebConnection here.
        Vector3 pointPosition = new Vector3();
        string NetPointInfo = "";
        for (int i = 0; i < ElectronicFenceSystem.Count; i++)
        {
            // Unity destroys the objects at the end of the frame, but the list is cleared at once,
            // so no entry still points at them.
            Destroy(ElectronicFenceSystem[i].ElectronicFence);
        }
        ElectronicFenceSystem.Clear();
        for (int i = 0; i < ReceivedEFInfo.Count; i++)
        {
            AddNewElectronicFence_ForNet();
            // One chained assignment gives the GameObject and the fence the received name, so
            // later server records carry it.
            CurrentEditingEFS.ElectronicFence.name = CurrentEditingEFS.ElectronicFenceName = ReceivedEFInfo[i].EFName;//同步UI与GameObject中的名称
            CurrentEditingEFS.ElectronicFenceInfo.text = CurrentEditingEFS.ElectronicFence.name;
            CurrentEditingEFS.ElectronicFenceID = ReceivedEFInfo[i].EFID;
            // Each received point is instantiated and appended to the pool, then read back as
            // pool[j]. This expects the pool to start empty, so that pool index, point index and
            // label number all equal j.
            for (int j = 0; j < ReceivedEFInfo[i]._EFPInfo.Count; j++)
            {
                pointPosition = new Vector3(ReceivedEFInfo[i]._EFPInfo[j].EFPPX, ReceivedEFInfo[i]._EFPInfo[j].EFPPY,
                    ReceivedEFInfo[i]._EFPInfo[j].EFPPZ);
                NetPointInfo = j + " (" + pointPosition.x.ToString("f1") + "," + pointPosition.y.ToString("f1") + "," +
                               pointPosition.z.ToString("f1") + ")";
                CurrentEditingEFS.EFPointSavePool.Add(Instantiate(EFPointPrefeb, pointPosition,
                    Quaternion.identity,CurrentEditingEFS.ElectronicFenceDrawer.transform));
                CurrentEditingEFS.EFPointSavePool[j].transform.GetChild(0).GetChild(0)
                    .GetComponent<TextMeshPro>().text = NetPointInfo;
                CurrentEditingEFS.ElectronicFenceDrawer.vertices.Add(CurrentEditingEFS.EFPointSavePool[j].transform);
                CurrentEditingEFS.EFPointActiceNow.Add(CurrentEditingEFS.EFPointSavePool[j]);
                CurrentEditingEFS.ElectronicFenceInfo.transform.position = CarculateCenter(CurrentEditingEFS.EFPointActiceNow);//通过重心去定位信息摆放位置
                CurrentEditingEFS.ElectronicFenceInfo.gameObject.SetActive(true);
                // The drawer and walls are refreshed after every point, so the fence is complete
                // once the last point is added.
                CurrentEditingEFS.ElectronicFenceDrawer.Draw();
                CurrentEditingEFS.UpdateWallState();
                CurrentEditingEFS.UpdateLaserFrame();
                CurrentEditingEFS.UpdateWallTransform();
            }
        }
        // The last fence received becomes the one being edited; an empty list leaves none, as
        // deleting the last fence does.
        if (ElectronicFenceSystem.Count == 0)
        {
            CurrentEditingEFS = null;
            // With the list empty this sets CurrentEditingEFSIndex to -1.
            UpdateCurrentEditingEFSIndex();
            // Puts the "create new" prompt into the rename field.
            ReNameTextCheck();
            return;
        }
        CurrentEditingEFS = ElectronicFenceSystem[ElectronicFenceSystem.Count - 1];//默认最后一个为编辑状态的电子围栏
        UpdateCurrentEditingEFSIndex();
        // The label text holds the received name, so the rename field matches the fence now being
        // edited.
        UI_ReNameElectronicFence.text = CurrentEditingEFS.ElectronicFenceInfo.text;
        // Korean and Japanese get no tip here.
        switch (MultiLanguage.Instance.CurrentLanguage)
        {
            case MultiLanguage.PresetLanguage.Chinese:
                TipsUpdate("已变更当前编辑的电子围栏为:" + CurrentEditingEFS.ElectronicFenceName);
                break;
            case MultiLanguage.PresetLanguage.English:
                TipsUpdate("Change editing E-Fence to:" + CurrentEditingEFS.ElectronicFenceName);
                break;
            case MultiLanguage.PresetLanguage.Korean:
                break;
            case MultiLanguage.PresetLanguage.Japanese:
                break;
        }
    }

    /// <summary>
    /// Re-sends every active child of every drawer (deleted points stay as inactive children) with
    /// its world position; child index j is used as the point index and fence list index i as the
    /// fence index.
    /// </summary>
    public void UpdateDataInWebConnection()
    {
        for (int i = 0; i < ElectronicFenceSystem.Count; i++)
        {
            for (int j = 0; j < ElectronicFenceSystem[i].ElectronicFenceDrawer.transform.childCount; j++)
            {
                if (!ElectronicFenceSystem[i].ElectronicFenceDrawer.transform.GetChild(j).gameObject.activeSelf)
                {
                    continue;
                }
                // World positions are sent, the same space as the coordinates sent when a point is
                // placed.
                float x = ElectronicFenceSystem[i].ElectronicFenceDrawer.transform.GetChild(j).position.x;
                float y = ElectronicFenceSystem[i].ElectronicFenceDrawer.transform.GetChild(j).position.y;
                float z = ElectronicFenceSystem[i].ElectronicFenceDrawer.transform.GetChild(j).position.z;
                WebConnection.Instance.EFInfoCheckAndRecord(i, ElectronicFenceSystem[i].ElectronicFenceName, j,x,y,z,ElectronicFenceSystem[i].ElectronicFenceID);
            }
        }
    }
    
    //绘制快捷键M
    public void Btn_StartDrawElectronicFenceObj(bool ClickMKey)
    {
        // Called from Update when M goes down (true) and up (false). This relies on
        // CurrentEditingEFS being non-null whenever the list has a fence; the add, delete and
        // network paths all keep this.
        if (ElectronicFenceSystem.Count > 0)
        {
            CurrentEditingEFS.StartDrawElectronicFence = ClickMKey;
            if (CurrentEditingEFS.StartDrawElectronicFence)
            {
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        TipsUpdate("请按顺/逆时针顺序绘制电子围栏");
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        TipsUpdate("Draw in clockwise/counterclockwise order!");
                        break;
                    case MultiLanguage.PresetLanguage.Korean:
                        break;
                    case MultiLanguage.PresetLanguage.Japanese:
                        break;
                }
            }
            else
            {
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        TipsUpdate("请在按下M键后开始进行绘制操作");
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        TipsUpdate("Please start drawing after holding the M button");
                        break;
                    case MultiLanguage.PresetLanguage.Korean:
                        break;
                    case MultiLanguage.PresetLanguage.Japanese:
                        break;
                }

                #region 服务器端数据

                // Releasing M re-sends the points of every fence, not just the current one, and
                // then sets EFChanged.
                UpdateDataInWebConnection();
                WebConnection.Instance.EFChanged = true;
                Debug.Log("EFChanged here!");
                #endregion

            }
        }
        else
        {
            switch (MultiLanguage.Instance.CurrentLanguage)
            {
                case MultiLanguage.PresetLanguage.Chinese:
                    // With no fence, any leftover current fence is disarmed. In Korean and
                    // Japanese neither this nor a tip happens.
                    CurrentEditingEFS?.StartDrawElectronicFence = false;
                    TipsUpdate("当前无电子围栏可用,请先创建新的电子围栏!");
                    break;
                case MultiLanguage.PresetLanguage.English:
                    CurrentEditingEFS?.StartDrawElectronicFence = false;
                    TipsUpdate("Creat a new E-Fence first before drawing");
                    break;
                case MultiLanguage.PresetLanguage.Korean:
                    break;
                case MultiLanguage.PresetLanguage.Japanese:
                    break;
            }
            
        }
    }

    //删除当前添加到电子围栏的节点 - 按键响应
    public void Btn_DeleteLastFencePoint()
    {
        // Removes the most recently placed point: pops the last drawer vertex and the last active
        // point, hides the drawer child at the new vertex count, re-centres the label and asks the
        // server to delete that point index. Example: with points 0–2, vertices drop to 2, child 2
        // is hidden and DeleteEFPInfo(fence, 2) is sent.
        if (CurrentEditingEFS != null && CurrentEditingEFS.EFPointActiceNow.Count > 0)
        {
            // Removing the only point leaves nothing to label.
            if (CurrentEditingEFS.EFPointActiceNow.Count == 1)
            {
                CurrentEditingEFS.ElectronicFenceInfo.gameObject.SetActive(false);
            }
            CurrentEditingEFS.ElectronicFenceDrawer.vertices.RemoveAt(CurrentEditingEFS.ElectronicFenceDrawer.vertices.Count - 1);//DrawObj孩子节点减1
            CurrentEditingEFS.EFPointActiceNow.RemoveAt(CurrentEditingEFS.EFPointActiceNow.Count - 1);//现有节点减1
            // Must come after the RemoveAt above: the reduced vertex count is the child index of
            // the point just removed, provided drawer children line up with the vertices.
            CurrentEditingEFS.ElectronicFenceDrawer.transform.GetChild(CurrentEditingEFS.ElectronicFenceDrawer.vertices.Count).gameObject.SetActive(false);//交点节点减1
            // When no point is left, CarculateCenter logs and returns Vector3.zero.
            CurrentEditingEFS.ElectronicFenceInfo.transform.position = CarculateCenter(CurrentEditingEFS.EFPointActiceNow);//通过重心去定位信息摆放位置
            #region 网络连接
            WebConnection.Instance.DeleteEFPInfo(CurrentEditingEFSIndex, CurrentEditingEFS.EFPointActiceNow.Count);
            #endregion

            // The refresh methods read element 0, so they run only while a point remains.
            if (CurrentEditingEFS.EFPointActiceNow.Count > 0)
            {
                CurrentEditingEFS.ElectronicFenceDrawer.Draw();
                CurrentEditingEFS.UpdateWallState();
                CurrentEditingEFS.UpdateLaserFrame();
                CurrentEditingEFS.UpdateWallTransform();
            }
        }
        else if (CurrentEditingEFS != null)
        {
            // A fence with no points keeps its label hidden.
            CurrentEditingEFS.ElectronicFenceInfo.gameObject.SetActive(false);
        }
    }

    //增加新的电子围栏 - 按键响应
    public void Btn_AddNewElectronicFence()
    {
        // Creates a fence and makes it current. The prefab is instantiated under this object and
        // named "EF-F-" plus its list index, and its ID is set to -1. Example: with two fences
        // already listed, the new one is "EF-F-2" at index 2.
        if (ElectronicFenceSystem.Count == 0)//如果为0，直接添加
        {
            ElectronicFenceSystem.Add(new _ElectronicFenceSystem());
            int ElectronicFenceIndex = ElectronicFenceSystem.Count - 1;
            CurrentEditingEFS = ElectronicFenceSystem[ElectronicFenceIndex];
            UpdateCurrentEditingEFSIndex();
            var fence = Instantiate(ElectronicFencePrefeb, transform);
            fence.name = "EF-F-" + ElectronicFenceIndex;
            CurrentEditingEFS.ElectronicFence = fence;
            CurrentEditingEFS.ElectronicFenceID = -1;
            CurrentEditingEFS.ElectronicFenceName = CurrentEditingEFS.ElectronicFence.name;
            CurrentEditingEFS.ElectronicFenceDrawer =
                CurrentEditingEFS.ElectronicFence.transform.GetChild(0)
                    .GetComponent<ElectronicFenceDrawer>();
            // The drawer's prefab children become the first pool slots in child order, so pool
            // index and drawer child index match.
            for (int i = 0; i < CurrentEditingEFS.ElectronicFenceDrawer.transform.childCount; i++)
            {
                CurrentEditingEFS.EFPointSavePool.Add(CurrentEditingEFS.ElectronicFenceDrawer.transform.GetChild(i)
                    .gameObject);
            }

            CurrentEditingEFS.ShowElectronicFenceWall = true;

            CurrentEditingEFS.ElectronicFenceInfo = CurrentEditingEFS.ElectronicFence.transform
                .GetChild(1)
                .GetComponent<TextMeshPro>();
            CurrentEditingEFS.ElectronicFenceInfo.gameObject.SetActive(false);
            
            // Reading MeshFilter.mesh gives this fence its own mesh instance instead of the shared
            // asset, and the collider is pointed at that instance.
            CurrentEditingEFS.ElectronicFenceDrawer.GetComponent<MeshCollider>().sharedMesh =
                CurrentEditingEFS.ElectronicFenceDrawer.GetComponent<MeshFilter>().mesh;
            
            // Label and rename field both start with the default name.
            CurrentEditingEFS.ElectronicFenceInfo.text = UI_ReNameElectronicFence.text = "EF-F-" + ElectronicFenceIndex;
            CurrentEditingEFS.ElectronicFenceDrawer.StartFunction();
            
            switch (MultiLanguage.Instance.CurrentLanguage)
            {
                case MultiLanguage.PresetLanguage.Chinese:
                    TipsUpdate("已完成创建新的电子围栏,请点击开始电子围栏绘制!");
                    break;
                case MultiLanguage.PresetLanguage.English:
                    TipsUpdate("Finish creating E-Fence, please start drawing");
                    break;
            }
        }
        else if (ElectronicFenceSystem.Count > 0)
        { 
            // Only the last fence in the list is checked, not the current one, and it must hold at
            // least one point before another fence can be made.
            if (ElectronicFenceSystem[ElectronicFenceSystem.Count - 1].EFPointActiceNow.Count > 0)//如果当前电子围栏列表中已经添加点的数量大于1，才可继续添加
            {
                ElectronicFenceSystem.Add(new _ElectronicFenceSystem());
                int ElectronicFenceIndex = ElectronicFenceSystem.Count - 1;
                CurrentEditingEFS = ElectronicFenceSystem[ElectronicFenceIndex];
                UpdateCurrentEditingEFSIndex();
                var fence = Instantiate(ElectronicFencePrefeb, transform);
                fence.name = "EF-F-" + ElectronicFenceIndex;
                CurrentEditingEFS.ElectronicFence = fence;
                CurrentEditingEFS.ElectronicFenceID = -1;
                CurrentEditingEFS.ElectronicFenceName = CurrentEditingEFS.ElectronicFence.name;
                CurrentEditingEFS.ElectronicFenceDrawer =
                    CurrentEditingEFS.ElectronicFence.transform.GetChild(0)
                        .GetComponent<ElectronicFenceDrawer>();
                for (int i = 0; i < CurrentEditingEFS.ElectronicFenceDrawer.transform.childCount; i++)
                {
                    CurrentEditingEFS.EFPointSavePool.Add(CurrentEditingEFS.ElectronicFenceDrawer.transform.GetChild(i)
                        .gameObject);
                }
                CurrentEditingEFS.ShowElectronicFenceWall = true;
                CurrentEditingEFS.ElectronicFenceInfo = CurrentEditingEFS.ElectronicFence.transform
                    .GetChild(1)
                    .GetComponent<TextMeshPro>();
                CurrentEditingEFS.ElectronicFenceInfo.gameObject.SetActive(false);
                
                CurrentEditingEFS.ElectronicFenceDrawer.GetComponent<MeshCollider>().sharedMesh =
                    CurrentEditingEFS.ElectronicFenceDrawer.GetComponent<MeshFilter>().mesh;
                
                CurrentEditingEFS.ElectronicFenceInfo.text = UI_ReNameElectronicFence.text = "EF-F-" + ElectronicFenceIndex;
                CurrentEditingEFS.ElectronicFenceDrawer.StartFunction();
                
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        TipsUpdate("已完成创建新的电子围栏,请点击开始电子围栏绘制!");
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        TipsUpdate("Finish creating E-Fence, please start drawing");
                        break;
                }
            }
            else//如果当前列表中存在没有点的电子围栏对象，则不再继续添加
            {
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        TipsUpdate("请完成绘制当前电子围栏后再创建新的电子围栏!");
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        TipsUpdate("Creat a new E-Fence first before drawing");
                        break;
                }
            }
        }
        // Every path ends by disarming all fences, which also posts the "hold M" tip after any tip
        // shown above.
        ResetAllEFState();
    }

    /// <summary>
    /// Same setup as Btn_AddNewElectronicFence without the empty-fence check, GameObject naming,
    /// ID, rename field update or ResetAllEFState. The GameObject keeps Unity's clone name until
    /// GenerateEFByNet sets the received name and ID.
    /// </summary>
    public void AddNewElectronicFence_ForNet()
    {
        ElectronicFenceSystem.Add(new _ElectronicFenceSystem());
        int ElectronicFenceIndex = ElectronicFenceSystem.Count - 1;
        CurrentEditingEFS = ElectronicFenceSystem[ElectronicFenceIndex];
        UpdateCurrentEditingEFSIndex();
        var fence = Instantiate(ElectronicFencePrefeb, transform);
        CurrentEditingEFS.ElectronicFence = fence;
        CurrentEditingEFS.ElectronicFenceDrawer =
            CurrentEditingEFS.ElectronicFence.transform.GetChild(0)
                .GetComponent<ElectronicFenceDrawer>();
        for (int i = 0; i < CurrentEditingEFS.ElectronicFenceDrawer.transform.childCount; i++)
        {
            CurrentEditingEFS.EFPointSavePool.Add(CurrentEditingEFS.ElectronicFenceDrawer.transform.GetChild(i)
                .gameObject);
        }

        CurrentEditingEFS.ShowElectronicFenceWall = true;

        CurrentEditingEFS.ElectronicFenceInfo = CurrentEditingEFS.ElectronicFence.transform
            .GetChild(1)
            .GetComponent<TextMeshPro>();
        CurrentEditingEFS.ElectronicFenceInfo.gameObject.SetActive(false);
        
        CurrentEditingEFS.ElectronicFenceDrawer.GetComponent<MeshCollider>().sharedMesh =
            CurrentEditingEFS.ElectronicFenceDrawer.GetComponent<MeshFilter>().mesh;
        
        CurrentEditingEFS.ElectronicFenceInfo.text = "EF-F-" + ElectronicFenceIndex;
        CurrentEditingEFS.ElectronicFenceDrawer.StartFunction();
        switch (MultiLanguage.Instance.CurrentLanguage)
        {
            case MultiLanguage.PresetLanguage.Chinese:
                TipsUpdate("已完成创建新的电子围栏,请点击开始电子围栏绘制!");
                break;
            case MultiLanguage.PresetLanguage.English:
                TipsUpdate("Finish creating E-Fence, please start drawing");
                break;
        }
    }

    //重命名
    public void Btn_UpdateEFNameByUI()
    {
        // Rename changes the info label, the fence's name (sent with every later point), its
        // GameObject name and the server record.
        if (CurrentEditingEFS != null && CurrentEditingEFS.ElectronicFence != null)
        {
            // An empty field is ignored with no tip.
            if (!string.IsNullOrEmpty(UI_ReNameElectronicFence.text))
            {
                CurrentEditingEFS.ElectronicFence.name = CurrentEditingEFS.ElectronicFenceName = CurrentEditingEFS.ElectronicFenceInfo.text = UI_ReNameElectronicFence.text;
                // The two-argument overload reports only the fence index and the new name.
                WebConnection.Instance.EFInfoCheckAndRecord(CurrentEditingEFSIndex, UI_ReNameElectronicFence.text);
            }
        }
        else
        {
            // With no current fence, the prompt is written into the field itself.
            switch (MultiLanguage.Instance.CurrentLanguage)
            {
                case MultiLanguage.PresetLanguage.Chinese:
                    UI_ReNameElectronicFence.text = "创建新的电子围栏!";
                    break;
                case MultiLanguage.PresetLanguage.English:
                    UI_ReNameElectronicFence.text = "Create New Region!";
                    break;
            }
        }
    }
    
    //点击绘制按钮检测
    public void Btn_EFNameDontNull()
    {
        // Only posts a tip; no fence state changes.
        if (string.IsNullOrEmpty(UI_ReNameElectronicFence.text))
        {
            switch (MultiLanguage.Instance.CurrentLanguage)
            {
                case MultiLanguage.PresetLanguage.Chinese:
                    TipsUpdate("请输入电子围栏名称!");
                    break;
                case MultiLanguage.PresetLanguage.English:
                    TipsUpdate("Please enter E-Fence name!");
                    break;
            }
        }
        else
        {
            switch (MultiLanguage.Instance.CurrentLanguage)
            {
                case MultiLanguage.PresetLanguage.Chinese:
                    TipsUpdate("请在点击绘制按钮开始进行绘制操作");
                    break;
                case MultiLanguage.PresetLanguage.English:
                    TipsUpdate("Please start drawing after clicking the draw button");
                    break;
            }
        }
    }

    /// <summary>
    /// Deletes the current fence. It clears all drawing flags, destroys the fence object, removes
    /// the entry and tells the server to delete it, then makes the last remaining fence current.
    /// Example: with [A,B,C] and B current at index 1, DeleteEFInfo(1) is sent, the list becomes
    /// [A,C], and C becomes current with index 1.
    /// </summary>
    public void Btn_DeleteCurrentElectronicFence()
    {
        ResetAllEFState();
        if (ElectronicFenceSystem.Count > 0)
        {
            // Called before the fence is destroyed, and only when a fence exists.
            EOS.OnDeleted();
            for (int i = 0; i < ElectronicFenceSystem.Count; i++)
            {
                if (ElectronicFenceSystem[i] == CurrentEditingEFS)
                {
                    switch (MultiLanguage.Instance.CurrentLanguage)
                    {
                        case MultiLanguage.PresetLanguage.Chinese:
                            TipsUpdate("已删除电子围栏:" + ElectronicFenceSystem[i].ElectronicFenceInfo.text + "!");
                            break;
                        case MultiLanguage.PresetLanguage.English:
                            TipsUpdate("Deleted E-Fence:" + ElectronicFenceSystem[i].ElectronicFenceInfo.text + "!");
                            break;
                    }

                    Destroy(ElectronicFenceSystem[i].ElectronicFence);
                    ElectronicFenceSystem.Remove(ElectronicFenceSystem[i]);
                    // CurrentEditingEFSIndex still holds the removed fence's position, because it
                    // is refreshed only after the loop.
                    WebConnection.Instance.DeleteEFInfo(CurrentEditingEFSIndex);
                }
            }

            if (ElectronicFenceSystem.Count > 0)
            {
                // The last fence in the list becomes current, not the neighbour of the deleted
                // one.
                CurrentEditingEFS = ElectronicFenceSystem[ElectronicFenceSystem.Count - 1];
                UpdateCurrentEditingEFSIndex();
                UI_ReNameElectronicFence.text =
                    ElectronicFenceSystem[ElectronicFenceSystem.Count - 1].ElectronicFenceInfo.text;
            }
            else
            {
                // No fence left: the index becomes -1 and the rename field shows the "create new"
                // prompt.
                CurrentEditingEFS = null;
                UpdateCurrentEditingEFSIndex();
                switch (MultiLanguage.Instance.CurrentLanguage)
                {
                    case MultiLanguage.PresetLanguage.Chinese:
                        UI_ReNameElectronicFence.text = "创建新的电子围栏!";
                        TipsUpdate("无剩余电子围栏!请点击增加电子围栏生成!");
                        break;
                    case MultiLanguage.PresetLanguage.English:
                        UI_ReNameElectronicFence.text = "Create New Region!";
                        TipsUpdate("No electronic fence, create a new one!");
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Acts only when no fence exists; otherwise the rename field is left as it is.
    /// </summary>
    public void ReNameTextCheck()
    {
        if (ElectronicFenceSystem.Count == 0)
        {
            switch (MultiLanguage.Instance.CurrentLanguage)
            {
                case MultiLanguage.PresetLanguage.Chinese:
                    UI_ReNameElectronicFence.text = "创建新的电子围栏!";
                    break;
                case MultiLanguage.PresetLanguage.English:
                    UI_ReNameElectronicFence.text = "Create New Region!";
                    break;
            }
        }
    }

    /// <summary>
    /// WallEffects sets each fence's ShowElectronicFenceWall to IsOn and applies it to every wall,
    /// so the final state follows IsOn for every fence.
    /// </summary>
    public void Switch_WallsEffect(bool IsOn)
    {
        for (int i = 0; i < ElectronicFenceSystem.Count; i++)
        {
            if (ElectronicFenceSystem[i].ElectronicFence != null)
            {
                ElectronicFenceSystem[i].ShowElectronicFenceWall = !ElectronicFenceSystem[i].ShowElectronicFenceWall;
            }
            ElectronicFenceSystem[i].WallEffects(IsOn);
        }
        switch (MultiLanguage.Instance.CurrentLanguage)
        {
            case MultiLanguage.PresetLanguage.Chinese:
                // The tip names what the next click will do: hide when walls are now on, show when
                // they are off.
                TipsUpdate("再次点击"+(IsOn ? "隐藏" : "显示")+"电子围栏墙体");
                break;
            case MultiLanguage.PresetLanguage.English:
                TipsUpdate("Click again to "+(IsOn ? "hide" : "show")+"E-Fence wall");
                break;
        }
    }
    
    /// <summary>
    /// Works like Switch_WallsEffect; PointsEffect sets each fence's ShowElectronicFencePoint to
    /// IsOn and applies it to the point meshes.
    /// </summary>
    public void Switch_PointsEffect(bool IsOn)
    {
        for (int i = 0; i < ElectronicFenceSystem.Count; i++)
        {
            if (ElectronicFenceSystem[i].ElectronicFence != null)
            {
                ElectronicFenceSystem[i].ShowElectronicFencePoint = !ElectronicFenceSystem[i].ShowElectronicFencePoint;
            }
            ElectronicFenceSystem[i].PointsEffect(IsOn);
        }
        switch (MultiLanguage.Instance.CurrentLanguage)
        {
            case MultiLanguage.PresetLanguage.Chinese:
                TipsUpdate("再次点击"+(IsOn ? "隐藏" : "显示")+"电子围栏边界点");
                break;
            case MultiLanguage.PresetLanguage.English:
                TipsUpdate("Click again to "+(IsOn ? "hide" : "show")+"E-Fence point");
                break;
        }
    }
    
    public void Switch_PointGenerateMode(bool IsOn)
    {
        // Takes effect on the next click while M is held, since Update reads the flag each frame.
        EFPointGenerateMode = IsOn;
        Other_UpdateGenerateModeUI();
    }

    public void Other_UpdateGenerateModeUI()
    {
        // Every language other than Chinese gets the English text.
        if (EFPointGenerateMode)
        {
            TipsUpdate(MultiLanguage.Instance.CurrentLanguage == MultiLanguage.PresetLanguage.Chinese
                ? "点云选择模式是基于点云位置进行围栏点生成的模式"
                : "Generate point based on point cloud");
        }
        else
        {
            TipsUpdate(MultiLanguage.Instance.CurrentLanguage == MultiLanguage.PresetLanguage.Chinese
                ? "水平选择模式是基于Unity水平面进行围栏点生成的模式"
                : "Generate point based on zero plane");
        }
    }

    public void Btn_EnableREA(Michsky.UI.Shift.FriendsPanelManager Region)
    {
        // REA stays enabled only while the given panel's isOn is true.
        REA.enabled = Region.isOn;
    }
    
    public void TipsUpdate(string tip)
    {
        // The same tip text goes in each of the four language slots, each with a localized
        // "Region" title.
        Global.Instance.Notifications("区域控制", tip,
                                        "Region", tip,
                                        "영역 제어", tip,
                                        "エリア制御", tip, true);
    }

    

    /// <summary>
    /// 用来设定多点的重心，由此定位编辑的按钮、半径大小等
    /// </summary>
    /// <param name="Points">输入的节点列表</param>
    /// <returns></returns>
    private Vector3 CarculateCenter(List<GameObject> Points)
    {
        // Returns the mean world position of the points, lifted one unit up, for placing the
        // label. The one- and two-point branches give the same result as the general mean.
        // Example: (0,0,0), (2,0,0) and (1,0,3) average to (1,0,1), so the label goes to (1,1,1).
        // An empty list logs and returns Vector3.zero with no lift.
        Vector3 CenterPos = Vector3.zero;
        Vector3 labelOffset = Vector3.up;
        int pointCount = Points.Count;
        if (pointCount == 0)
        {
            Debug.Log("Error,No points enter !!!");
        }
        else if (pointCount == 1)
        {
            CenterPos = Points[0].transform.position + labelOffset;
        }
        else if (pointCount == 2)
        {
            CenterPos = new Vector3((Points[0].transform.position.x + Points[1].transform.position.x) / 2,
                (Points[0].transform.position.y + Points[1].transform.position.y) / 2,
                (Points[0].transform.position.z + Points[1].transform.position.z) / 2) + labelOffset;
        }
        else if (pointCount >= 3)
        {
           float XSum = 0;
           float YSum = 0;
           float ZSum = 0;
            for (int i = 0; i < Points.Count; i++)
            {
                XSum += Points[i].transform.position.x;
                YSum += Points[i].transform.position.y;
                ZSum += Points[i].transform.position.z;
            }

            // Each coordinate sum is divided by the point count.
            CenterPos = new Vector3(XSum / pointCount, YSum / pointCount, ZSum / pointCount)  + labelOffset;
        }

        return CenterPos;
    }

    /// <summary>
    /// 用来同步当前围栏编辑信息位置，防止在变换位置后信息跟不上
    /// </summary>
    void SyncCurrentEditingFenceInfo()
    {
        // Runs every frame while NowMovingPointsOrShape is set, and expects a current fence.
        CurrentEditingEFS.ElectronicFenceInfo.transform.position =
            CarculateCenter(CurrentEditingEFS.EFPointActiceNow);
    }

    /// <summary>
    /// 点击点在Gizmo变化结束后更新点的位置
    /// </summary>
    public void UpdatePointTextAndInfoPosition()
    {
        // After a gizmo drag, rewrites each active pooled point's label with its index and new
        // world position, then re-centres the fence label.
        string PointInfo = "";
        Vector3 position;
        for (int i = 0; i < CurrentEditingEFS.EFPointSavePool.Count; i++)
        {
            if (CurrentEditingEFS.EFPointSavePool[i].activeSelf)
            {
                position = CurrentEditingEFS.EFPointSavePool[i].transform.position;
                PointInfo = i + " (" + position.x.ToString("f1") + "," + position.y.ToString("f1") + "," + position.z.ToString("f1") + ")";
                CurrentEditingEFS.EFPointSavePool[i].transform.GetChild(0).GetChild(0)
                    .GetComponent<TextMeshPro>().text = PointInfo;
                // Uses the pool index as the EFPointActiceNow index, which assumes each active
                // slot's index is below the active count; that holds while the active objects form
                // a prefix of the pool.
                CurrentEditingEFS.EFPointActiceNow[i] = CurrentEditingEFS.EFPointSavePool[i];
            }
        }
        CurrentEditingEFS.ElectronicFenceInfo.transform.position = CarculateCenter(CurrentEditingEFS.EFPointActiceNow);//通过重心去定位信息摆放位置
    }

    /// <summary>
    /// Finds CurrentEditingEFS in the list by reference. Example: the third entry gives 2. An empty
    /// list gives -1, while a non-empty list without the current fence, such as a null current,
    /// leaves the old value.
    /// </summary>
    public void UpdateCurrentEditingEFSIndex()
    {
        if (ElectronicFenceSystem.Count >= 1)
        {
            for (int i = 0; i < ElectronicFenceSystem.Count; i++)
            {
                if (ElectronicFenceSystem[i] == CurrentEditingEFS)
                {
                    CurrentEditingEFSIndex = i;
                    return;
                }
            }
        }
        else
        {
            CurrentEditingEFSIndex = -1;
        }
    }

    /// <summary>
    /// Disarms drawing on every fence and posts the "hold M" tip.
    /// </summary>
    public void ResetAllEFState()
    {
        for (int i = 0; i < ElectronicFenceSystem.Count; i++)
        {
            ElectronicFenceSystem[i].StartDrawElectronicFence = false;
        }
        switch (MultiLanguage.Instance.CurrentLanguage)
        {
            case MultiLanguage.PresetLanguage.Chinese:
                TipsUpdate("请在按下M键后开始进行绘制操作");
                break;
            case MultiLanguage.PresetLanguage.English:
                TipsUpdate("Please start drawing after holding the M button");
                break;
        }
    }
}
