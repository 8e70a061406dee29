using UnityEngine;

/// <summary>
/// Settings of the camera image mode (colour mode 4, camera and point-cloud fusion): whether the
/// camera image is delayed or the point cloud is, and by how much.
/// </summary>
public class CamViewConfig : MonoBehaviour
{
    public static CamViewConfig Instance;

    /// <summary>
    /// True: the camera image waits for the points. False: each live point-cloud frame is held
    /// back by PointCloudDelay seconds (UDPClient).
    /// </summary>
    public bool UseCamDelay;
    /// <summary>
    /// Seconds a live point-cloud frame is held back in camera image mode.
    /// </summary>
    public float PointCloudDelay;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Prepares the camera and point-cloud fusion (terminal command Set_CameraFusionTask).
    /// </summary>
    public void InitializeCVC()
    {
    }

    /// <summary>
    /// Entering camera image mode: shows the no-signal state until a camera image arrives.
    /// </summary>
    public void NoSignalFirst()
    {
    }
}
