using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The main camera's view controller: the camera looks at focalPoint and moves with it when it
/// changes (Global tweens it to focus a point, MouseRViz pans and moves it), so the focused point
/// comes to the centre of the view; it goes back to its start pose with Reset, and keeps the
/// moving objects (bounding boxes) of the frame shown. Disabled while the director plays or the
/// editor camera has control.
/// </summary>
public class CameraRViz : MonoBehaviour
{
    /// <summary>
    /// The point the camera looks at and turns around.
    /// </summary>
    public Vector3 focalPoint;
    /// <summary>
    /// The moving objects of the frame shown.
    /// </summary>
    public List<MovingObject> movingObjs = new List<MovingObject>();

    private Vector3 startFocalPoint;
    private Vector3 startPosition;
    private Quaternion startRotation;
    private Vector3 lastFocalPoint;

    private void Awake()
    {
        lastFocalPoint = startFocalPoint = focalPoint;
        startPosition = transform.position;
        startRotation = transform.rotation;
    }

    private void LateUpdate()
    {
        transform.position += focalPoint - lastFocalPoint;
        lastFocalPoint = focalPoint;
    }

    /// <summary>
    /// Back to the pose and focal point the camera had when the scene started.
    /// </summary>
    public void Reset()
    {
        lastFocalPoint = focalPoint = startFocalPoint;
        transform.position = startPosition;
        transform.rotation = startRotation;
    }

    public void setMovingObjs(List<MovingObject> objs)
    {
        movingObjs = objs ?? new List<MovingObject>();
    }
}
