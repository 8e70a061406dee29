using UnityEngine;

/// <summary>
/// The mouse and keyboard control of the main camera: its sensitivities, the pause while the
/// pointer works on the UI or a gizmo, the colour of the selection rectangle, the six preset
/// views of the direction marker and the pose reset.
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

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Turns the camera to a preset view: 0 up, 1 right, 2 front, 3-5 the opposite sides of
    /// 0-2.
    /// </summary>
    public void ThreeView(int view)
    {
    }

    /// <summary>
    /// Puts the camera back to its start pose.
    /// </summary>
    public void ResetPose()
    {
    }
}
