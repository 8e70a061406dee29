using UnityEngine;

/// <summary>
/// The mouse and keyboard control of the main camera, in the manner of RViz's orbit view: a left
/// drag turns the camera round CameraRViz's focal point, a middle drag pans it, the wheel zooms,
/// W/A/S/D/Q/E move it (the speed boosts up to MaxSensitiveBoost while a move key is held). It
/// rests while CameraRViz is disabled; mouse input also rests while ControlPause is set. It gives
/// the six preset views of the direction marker, resets the pose, and keeps the marker turned to
/// the view every frame.
/// </summary>
public class MouseRViz : MonoBehaviour
{
    public static MouseRViz Instance;

    /// <summary>
    /// Mouse factor (the settings slider's percent / 100).
    /// </summary>
    public float MouseSensitive = 1f;
    /// <summary>
    /// Keyboard factor (the settings slider's percent / 100).
    /// </summary>
    public float KeyboardSensitive = 1f;
    /// <summary>
    /// Highest boost of the speed while a move key is held.
    /// </summary>
    public float MaxSensitiveBoost = 1f;
    /// <summary>
    /// Set by Global.ResetCamera: the controller resets its own state and clears the flag.
    /// </summary>
    public bool NeedReset;
    /// <summary>
    /// True while the pointer works on the UI or a gizmo: mouse input does not move the camera.
    /// </summary>
    public bool ControlPause;
    /// <summary>
    /// Colour of the selection rectangle drawn while dragging.
    /// </summary>
    public Color rectColor = Color.white;

    /// <summary>
    /// Degrees turned per pixel of a left drag at MouseSensitive 1.
    /// </summary>
    public float RotateSpeed = 0.2f;
    /// <summary>
    /// Metres per second of a keyboard move at KeyboardSensitive 1, before the boost.
    /// </summary>
    public float MoveSpeed = 10f;
    /// <summary>
    /// Seconds a move key is held until the boost reaches MaxSensitiveBoost.
    /// </summary>
    public float BoostTime = 2f;

    private CameraRViz cameraRViz;
    private Vector3 lastMousePosition;
    private float moveHeldTime;

    private void Awake()
    {
        Instance = this;
        cameraRViz = GetComponent<CameraRViz>();
    }

    private Vector3 Focal
    {
        get { return cameraRViz != null ? cameraRViz.focalPoint : Vector3.zero; }
        set { if (cameraRViz != null) cameraRViz.focalPoint = value; }
    }

    // After Global.Update has set ControlPause for this frame's press; before CameraRViz follows the focal point.
    private void LateUpdate()
    {
        if (NeedReset)
        {
            NeedReset = false;
            moveHeldTime = 0;
        }

        Vector3 mouseDelta = Input.mousePosition - lastMousePosition;
        lastMousePosition = Input.mousePosition;

        if (cameraRViz == null || cameraRViz.enabled)
        {
            if (!ControlPause)
            {
                MouseControl(mouseDelta);
            }
            KeyboardControl();
        }

        if (DirectionMarker.Instance != null)
        {
            DirectionMarker.Instance.SyncLiDARMarker();
        }
    }

    private void MouseControl(Vector3 delta)
    {
        Vector3 focal = Focal;
        if (Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0))
        {
            float k = RotateSpeed * MouseSensitive;
            transform.RotateAround(focal, Vector3.up, delta.x * k);
            transform.RotateAround(focal, transform.right, -delta.y * k);
        }
        float distance = Vector3.Distance(transform.position, focal);
        if (Input.GetMouseButton(2) && !Input.GetMouseButtonDown(2))
        {
            // The focal point moves with the drag; CameraRViz moves the camera after it.
            float k = distance * 0.002f * MouseSensitive;
            Focal = focal - (transform.right * delta.x + transform.up * delta.y) * k;
        }
        float scroll = Input.mouseScrollDelta.y;
        if (scroll != 0)
        {
            float factor = Mathf.Clamp(1 - 0.1f * scroll * MouseSensitive, 0.1f, 10f);
            transform.position = focal + (transform.position - focal) * factor;
        }
    }

    private void KeyboardControl()
    {
        Vector3 move = Vector3.zero;
        if (Input.GetKey(KeyCode.W)) move += transform.forward;
        if (Input.GetKey(KeyCode.S)) move -= transform.forward;
        if (Input.GetKey(KeyCode.D)) move += transform.right;
        if (Input.GetKey(KeyCode.A)) move -= transform.right;
        if (Input.GetKey(KeyCode.E)) move += Vector3.up;
        if (Input.GetKey(KeyCode.Q)) move -= Vector3.up;
        if (move == Vector3.zero)
        {
            moveHeldTime = 0;
            return;
        }
        moveHeldTime += Time.deltaTime;
        float boost = Mathf.Lerp(1f, Mathf.Max(1f, MaxSensitiveBoost), moveHeldTime / BoostTime);
        Focal += move.normalized * MoveSpeed * KeyboardSensitive * boost * Time.deltaTime;
    }

    /// <summary>
    /// Turns the camera to a preset view: 0 up, 1 right, 2 front, 3-5 the opposite sides of
    /// 0-2. The camera looks at the focal point from that side, at the distance it had.
    /// </summary>
    public void ThreeView(int view)
    {
        if (view < 0 || view > 5)
        {
            return;
        }
        Vector3[] axes = { Vector3.up, Vector3.right, Vector3.forward };
        Vector3 side = view < 3 ? axes[view] : -axes[view - 3];
        Vector3 focal = Focal;
        float distance = Vector3.Distance(transform.position, focal);
        transform.position = focal + side * distance;
        // Seen from above or below, forward (+z) is up on the screen.
        transform.rotation = Quaternion.LookRotation(-side, view % 3 == 0 ? Vector3.forward : Vector3.up);
    }

    /// <summary>
    /// Puts the camera back to its start pose.
    /// </summary>
    public void ResetPose()
    {
        if (cameraRViz != null)
        {
            cameraRViz.Reset();
        }
        moveHeldTime = 0;
    }
}
