/*
 * Keeps a small 3D orientation gizmo in front of MarkerCamera and turns mouse hovers and clicks on
 * its parts into view commands. SyncLiDARMarker tilts the gizmo by the angle between its offset to
 * the camera and the camera's backward direction. Update runs HoverAxis, which acts only between
 * PointEnter and PointExit. HoverAxis raycasts into the DirectionMarker layer, recolours the part
 * under the cursor when the hovered part changes, and maps clicks to ThreeView indices, the
 * CamConfig window or a projection toggle. AdjustMarkerByFOV, ChangeCameraProjection and SetLiDAR
 * place and scale the gizmo, and UpdatePosText and UpdateCamPosition share RecordPos to move the
 * main camera from typed coordinates.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DirectionMarker : MonoBehaviour
{

    /// <summary>
    /// Hidden from the Inspector because Awake always overwrites it with this object's own
    /// transform.
    /// </summary>
    [UnityEngine.HideInInspector]
    public Transform LiDARMarker;

    public static DirectionMarker Instance;

    public Camera MarkerCamera;
    public Color AxisUp;
    public Color AxisRight;
    public Color AxisFront;
    public Color AxisHover;
    public Color LiDAR_Main_Origin;
    public Color LiDAR_Main_Hover;

    public MeshRenderer AxisUpMesh;
    public MeshRenderer AxisRightMesh;
    public MeshRenderer AxisFrontMesh;
    public MeshRenderer LiDAR_Main;
    public MeshRenderer LiDAR_Falcon;
    public MeshRenderer LiDAR_Robin_E;
    public MeshRenderer LiDAR_Robin_W;

    bool InMarkerArea = false;
    /// <summary>
    /// Toggled by a right-click on LiDAR_Main. SyncLiDARMarker reads this field, not any parameter,
    /// to choose between tilting the gizmo and clearing its rotation.
    /// </summary>
    bool OrthographicMode = false;

    public enum HoverObject
    {
        Nothing,
        AxisUp,
        AxisRight,
        AxisFront,
        LiDAR_Main
    }

    /// <summary>
    /// The last hovered part whose colours were applied. Comparing it with CurrentHoverObject
    /// limits recolouring to frames where the hovered part actually changes.
    /// </summary>
    HoverObject RecordHoverObject = HoverObject.Nothing;
    HoverObject CurrentHoverObject = HoverObject.Nothing;

    public Transform C2LDirection;
    Vector3 MarkerToCamera;

    Vector3 projectedVector;
    Vector3 axis;
    float angle;

    bool isUpDirectionAboveXOZPlane;

    bool isNormalArea = true;

    public TMP_InputField PosX;
    public TMP_InputField PosY;
    public TMP_InputField PosZ;

    private void Awake()
    {
        if(DirectionMarker.Instance == null)
        {
            Instance = this;
        }
        LiDARMarker = transform;
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        HoverAxis();
    }

    public void SyncLiDARMarker()
    {
        if (!OrthographicMode)
        {
            MarkerToCamera = MarkerCamera.transform.position - transform.position;
            // Angle between the gizmo-to-camera offset and the camera's backward vector, used as
            // the rotation amount below.
            angle = Vector3.Angle(MarkerToCamera, -1 * MarkerCamera.transform.forward);
            // A horizontal vector perpendicular to the offset's x,z part, since their dot product
            // is zero, so rotating about it tilts the gizmo toward or away from the camera.
            // Example: an offset of (0, 1, 5) gives the axis (-5, 0, 0).
            Vector3 axis = new Vector3(-MarkerToCamera.z, 0, MarkerToCamera.x);
            // Resetting first makes the Space.Self axis used by Rotate below match the world axes.
            // It also makes the tilt absolute instead of adding to the previous call's rotation.
            transform.rotation = Quaternion.identity;

            isUpDirectionAboveXOZPlane = MarkerCamera.transform.up.y > 0;

            // For an upright camera looking level, forward is horizontal, so UpAngle is 90 and any
            // tilt angle up to 90 keeps the positive sign. With the camera pointing straight down,
            // UpAngle is 0, so any nonzero angle flips the sign.
            if (isUpDirectionAboveXOZPlane)
            {
                //From +Y to -Y Angle from Up to Down
                float UpAngle = Vector3.Angle(MarkerCamera.transform.forward, Vector3.down);

                //Normal After Parallel
                if (UpAngle >= angle)
                {
                    isNormalArea = true;
                }
                //Reverse After Parallel
                else
                {
                    isNormalArea = false;
                }
            }
            else
            {
                //From -Y to +Y Angle from Down to Up
                float DownAngle = Vector3.Angle(MarkerCamera.transform.forward, Vector3.up);

                //Normal After Parallel
                if (DownAngle <= angle)
                {
                    // For an upside-down camera the test is reversed: looking level gives a
                    // DownAngle of 90, so the positive sign needs an angle of at least 90.
                    isNormalArea = true;
                }
                //Reverse After Parallel
                else
                {
                    isNormalArea = false;
                }
            }

            transform.Rotate(axis, (isNormalArea ? 1 : -1) * angle);
        }
        else
        {
            transform.rotation = Quaternion.identity;
        }

    }

    void HoverAxis()
    {
        if (InMarkerArea)
        {
            Ray MousePosRay = MarkerCamera.ScreenPointToRay(Input.mousePosition);

            // Only colliders in the DirectionMarker layer are hit, and parts are told apart by
            // GameObject name. Renaming a part or moving it to another layer therefore stops its
            // hover and clicks.
            if (Physics.Raycast(MousePosRay, out RaycastHit HitInfo, int.MaxValue, 1 << LayerMask.NameToLayer("DirectionMarker")))
            {
                if (HitInfo.transform.name == "AxisUp")
                {
                    CurrentHoverObject = HoverObject.AxisUp;

                    if (RecordHoverObject != CurrentHoverObject)
                    {
                        RecordHoverObject = CurrentHoverObject;
                        ChangeHoverObjectColor();
                    }

                    // Left and right clicks on an axis select paired views: up gives 0 and 3,
                    // right gives 1 and 4, front gives 2 and 5.
                    if (Input.GetMouseButtonDown(0))
                    {
                        MouseRViz.Instance.ThreeView(0);
                    }
                    else if (Input.GetMouseButtonDown(1))
                    {
                        MouseRViz.Instance.ThreeView(3);
                    }
                }
                else if (HitInfo.transform.name == "AxisRight")
                {
                    CurrentHoverObject = HoverObject.AxisRight;

                    if (RecordHoverObject != CurrentHoverObject)
                    {
                        RecordHoverObject = CurrentHoverObject;
                        ChangeHoverObjectColor();
                    }

                    if (Input.GetMouseButtonDown(0))
                    {
                        MouseRViz.Instance.ThreeView(1);
                    }
                    else if (Input.GetMouseButtonDown(1))
                    {
                        MouseRViz.Instance.ThreeView(4);
                    }
                }
                else if (HitInfo.transform.name == "AxisFront")
                {
                    CurrentHoverObject = HoverObject.AxisFront;

                    if (RecordHoverObject != CurrentHoverObject)
                    {
                        RecordHoverObject = CurrentHoverObject;
                        ChangeHoverObjectColor();
                    }

                    if (Input.GetMouseButtonDown(0))
                    {
                        MouseRViz.Instance.ThreeView(2);
                    }
                    else if (Input.GetMouseButtonDown(1))
                    {
                        MouseRViz.Instance.ThreeView(5);
                    }
                }
                else if (HitInfo.transform.name == "LiDAR_Main")
                {
                    CurrentHoverObject = HoverObject.LiDAR_Main;

                    if (RecordHoverObject != CurrentHoverObject)
                    {
                        RecordHoverObject = CurrentHoverObject;
                        ChangeHoverObjectColor();
                    }

                    // A left click animates the CamConfig window and refills the position fields
                    // from the main camera. A right click flips the projection.
                    if (Input.GetMouseButtonDown(0))
                    {
                        GlobalRef.Instance.CamConfig.AnimateWindow();
                        UpdatePosText();
                    }
                    else if (Input.GetMouseButtonDown(1))
                    {
                        OrthographicMode = !OrthographicMode;
                        ChangeCameraProjection(OrthographicMode);
                    }
                }
                else
                {
                    CurrentHoverObject = HoverObject.Nothing;

                    if (RecordHoverObject != CurrentHoverObject)
                    {
                        RecordHoverObject = CurrentHoverObject;
                        ChangeHoverObjectColor();
                    }
                }
            }
            else
            {

                CurrentHoverObject = HoverObject.Nothing;

                if (RecordHoverObject != CurrentHoverObject)
                {
                    RecordHoverObject = CurrentHoverObject;
                    ChangeHoverObjectColor();
                }
            }
        }
    }

    /// <summary>
    /// Switches the main camera's projection and places the gizmo for it. The parameter hides the
    /// field of the same name, and SyncLiDARMarker reads only the field, so a call that leaves the
    /// field unchanged keeps the tilt logic in the old mode.
    /// </summary>
    public void ChangeCameraProjection(bool OrthographicMode)
    {
        Camera.main.orthographic = OrthographicMode;

        if (!OrthographicMode)
        {
            // Passing 0 keeps the stored HFOVRecord. The uniform 0.1 scale set next replaces the y
            // stretch that AdjustMarkerByFOV applied.
            AdjustMarkerByFOV(Camera.main.fieldOfView, 0);
            transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        }
        else
        {
            // Same placement as SetLiDAR(MarkerCamera.orthographicSize). Example: a size of 5
            // gives the position (0, -4.35, 10) and a scale of 2.5.
            transform.localPosition = new Vector3(0, 0.65f * MarkerCamera.orthographicSize / 5 - MarkerCamera.orthographicSize, 10);
            transform.localScale = MarkerCamera.orthographicSize * Vector3.one * 0.5f;
        }

        SyncLiDARMarker();
    }

    void ChangeHoverObjectColor()
    {
        // Every case writes all four colours, so moving from one part to another needs no separate
        // reset. The default case changes nothing.
        switch (CurrentHoverObject)
        {
            case HoverObject.Nothing:
                {
                    // Glass0Matel1 picks material slot 1 for the model chosen by
                    // SwitchLiDARMesh(0) and slot 0 for the other two models.
                    LiDAR_Main.materials[Glass0Matel1 ? 1 : 0].SetColor("_Color", LiDAR_Main_Origin);
                    AxisUpMesh.material.SetColor("_Color", AxisUp);
                    AxisRightMesh.material.SetColor("_Color", AxisRight);
                    AxisFrontMesh.material.SetColor("_Color", AxisFront);
                }
                break;
            case HoverObject.AxisUp:
                {
                    LiDAR_Main.materials[Glass0Matel1 ? 1 : 0].SetColor("_Color", LiDAR_Main_Origin);
                    AxisUpMesh.material.SetColor("_Color", AxisHover);
                    AxisRightMesh.material.SetColor("_Color", AxisRight);
                    AxisFrontMesh.material.SetColor("_Color", AxisFront);
                }
                break;
            case HoverObject.AxisRight:
                {
                    LiDAR_Main.materials[Glass0Matel1 ? 1 : 0].SetColor("_Color", LiDAR_Main_Origin);
                    AxisUpMesh.material.SetColor("_Color", AxisUp);
                    AxisRightMesh.material.SetColor("_Color", AxisHover);
                    AxisFrontMesh.material.SetColor("_Color", AxisFront);
                }
                break;
            case HoverObject.AxisFront:
                {
                    LiDAR_Main.materials[Glass0Matel1 ? 1 : 0].SetColor("_Color", LiDAR_Main_Origin);
                    AxisUpMesh.material.SetColor("_Color", AxisUp);
                    AxisRightMesh.material.SetColor("_Color", AxisRight);
                    AxisFrontMesh.material.SetColor("_Color", AxisHover);
                }
                break;
            case HoverObject.LiDAR_Main:
                {
                    LiDAR_Main.materials[Glass0Matel1 ? 1 : 0].SetColor("_Color", LiDAR_Main_Hover);
                    AxisUpMesh.material.SetColor("_Color", AxisUp);
                    AxisRightMesh.material.SetColor("_Color", AxisRight);
                    AxisFrontMesh.material.SetColor("_Color", AxisFront);
                }
                break;
            default:
                {
                }
                break;
        }
    }

    public void PointEnter()
    {
        InMarkerArea = true;
    }

    /// <summary>
    /// Restores the base colours immediately, because HoverAxis stops running once InMarkerArea is
    /// false and could not clear the hover itself.
    /// </summary>
    public void PointExit()
    {
        CurrentHoverObject = HoverObject.Nothing;
        RecordHoverObject = CurrentHoverObject;
        ChangeHoverObjectColor();
        InMarkerArea = false;
    }

    /// <summary>
    /// Aims C2LDirection from the point (0, 0, -10) toward its own position, then applies its
    /// previous yaw about world Y on top of that.
    /// </summary>
    void ResetDummyMarker()
    {
        Quaternion OriginRotation = Quaternion.LookRotation(-(new Vector3(0, 0, -10) - C2LDirection.position), Vector3.up);
        C2LDirection.rotation = Quaternion.Euler(0, C2LDirection.rotation.eulerAngles.y, 0) * OriginRotation;
    }

    /// <summary>
    /// y = 0.65 * size / 5 - size, which is -0.87 * size, at depth 10, with a scale of half the
    /// size. Example: a size of 2 gives (0, -1.74, 10) and a scale of 1.
    /// </summary>
    public void SetLiDAR(float size)
    {
        transform.localPosition = new Vector3(0, 0.65f * size / 5 - size, 10);
        transform.localScale = size * Vector3.one * 0.5f;
    }

    /// <summary>
    /// With ratio = FOV / 60, places the gizmo 0.4 / ratio from the parent's origin, pitched down
    /// by FOV / 2 - 3.5 * ratio degrees. Example: FOV 60 gives a distance of 0.4 and 26.5 degrees,
    /// so the position is about (0, -0.18, 0.36).
    /// </summary>
    public void AdjustMarkerByFOV(float FOV, float HFOV = 0)
    {
        float ratio = FOV / 60;
        Vector2 sides = CalculateSidesAB(0.4f / ratio, FOV / 2 - 3.5f * ratio);
        
        // A zero HFOV reuses the last recorded value. HFOVRecord starts at 0, so until a nonzero
        // HFOV arrives, that 0 drives the y scale.
        if(HFOV != 0)
        {
            HFOVRecord = HFOV;
        }

        float HFOVRatio = 0;

        // The offset is (90 - HFOV) / 1500 at or above 90 and (90 - HFOV) / 4500 below it.
        // Examples: 120 gives -0.02 (y scale 0.08), a recorded 0 gives +0.02 (y scale 0.12), and
        // exactly 90 gives 0.
        if(HFOVRecord >= 90)
        {
            HFOVRatio = (90 - HFOVRecord) / 1500;
        }
        else
        {
            HFOVRatio = (90 - HFOVRecord) / 4500;
        }

        transform.localPosition = new Vector3(0, -sides.x, sides.y);
        transform.localScale = new Vector3(0.1f, 0.1f + HFOVRatio, 0.1f);

        // The tilt is recomputed after moving, because it depends on the gizmo's offset from the
        // camera.
        SyncLiDARMarker();
    }

    float HFOVRecord = 0;

    /// <summary>
    /// Given leg a and the angle opposite it, finds the hypotenuse as a / sin and then the other
    /// leg by Pythagoras. At 0 degrees the result is infinite, or NaN when a is also 0.
    /// </summary>
    private float CalculateB(float a, float angleInDegrees)
    {
        float angleInRadians = angleInDegrees * Mathf.PI / 180.0f;
        float c = a / Mathf.Sin(angleInRadians);
        return Mathf.Sqrt(c * c - a * a);
    }

    /// <summary>
    /// Treats c as the hypotenuse and returns the legs opposite and adjacent to the angle.
    /// AdjustMarkerByFOV uses them as the drop below the origin and the depth in front of it.
    /// </summary>
    private Vector2 CalculateSidesAB(float c, float angleInDegrees)
    {
        float angleInRadians = angleInDegrees * Mathf.PI / 180.0f;
        float a = c * Mathf.Sin(angleInRadians);
        float b = c * Mathf.Cos(angleInRadians);
        return new Vector2(a, b);
    }

    /// <summary>
    /// Indexes 0, 1 and 2 select LiDAR_Falcon, LiDAR_Robin_W and LiDAR_Robin_E, in that order. A
    /// model's parent object stays active only while that model is selected. Any other index leaves
    /// LiDAR_Main unchanged but hides all three models.
    /// </summary>
    public void SwitchLiDARMesh(int index)
    {
        switch (index)
        {
            case 0:
                LiDAR_Main = LiDAR_Falcon;
                break;
            case 1:
                LiDAR_Main = LiDAR_Robin_W;
                break;
            case 2:
                LiDAR_Main = LiDAR_Robin_E;
                break;
        }

        LiDAR_Falcon.transform.parent.gameObject.SetActive(index == 0);
        LiDAR_Robin_W.transform.parent.gameObject.SetActive(index == 1);
        LiDAR_Robin_E.transform.parent.gameObject.SetActive(index == 2);

        Glass0Matel1 = index == 0;

    }

    public bool NeedChangeMesh = true;

    bool Glass0Matel1 = true;

    /// <summary>
    /// Filled from the main camera by UpdatePosText and edited one axis at a time by
    /// UpdateCamPosition. It starts at zero, so an edit made before any refresh sends zeros for the
    /// other two axes.
    /// </summary>
    Vector3 RecordPos = new Vector3();

    /// <summary>
    /// The field name decides which axis is updated. Empty or non-numeric text changes nothing.
    /// </summary>
    public void UpdateCamPosition(TMP_InputField IF)
    {
        // float.TryParse here uses the current culture's number format.
        if (!float.TryParse(IF.text, out float Value))
        {
            return;
        }

        // A field with any other name changes no axis, but the unchanged position is still sent
        // below.
        switch (IF.name)
        {
            case "RelativeXPInputField":
                {
                    RecordPos.x = Value;
                }
                break;
            case "RelativeYPInputField":
                {
                    RecordPos.y = Value;
                }
                break;
            case "RelativeZPInputField":
                {
                    RecordPos.z = Value;
                }
                break;
        }

        Global.Instance.Focus_FocusThisPoint(RecordPos);
    }

    /// <summary>
    /// The fields show two decimals while RecordPos keeps full precision. Example: x = 1.234 shows
    /// 1.23, but later edits of other axes still send 1.234.
    /// </summary>
    void UpdatePosText()
    {
        RecordPos = Camera.main.transform.position;

        PosX.text = RecordPos.x.ToString("F2");
        PosY.text = RecordPos.y.ToString("F2");
        PosZ.text = RecordPos.z.ToString("F2");
    }

    public float TestValue = 0;
}
