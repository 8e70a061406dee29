using OpenCVForUnity.CoreModule;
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
    /// Prepares the camera and point-cloud fusion (terminal command Set_CameraFusionTask): solves
    /// the camera pose from Velnovik_Cali's preset calibration points (in the axes and millimetres
    /// ChangeV3ToV2 projects), which ChangeV3ToV2 then uses.
    /// </summary>
    public void InitializeCVC()
    {
        Velnovik_Cali cali = Velnovik_Cali.Instance;
        Point3[] points = new Point3[cali.objPoints.Length];
        for (int i = 0; i < points.Length; i++)
        {
            points[i] = new Point3(cali.objPoints[i].y * 1000, cali.objPoints[i].x * 1000, cali.objPoints[i].z * 1000);
        }
        Mat camera = new Mat(3, 3, CvType.CV_64FC1);
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                camera.put(i, j, new double[] { cali.cameraMatrix[i, j] });
            }
        }
        cali.GetRvcesAndTvecs(new MatOfPoint3f(points), new MatOfPoint2f(cali.imgPoints), camera, new MatOfDouble(cali.distCoeffs));
    }

    /// <summary>
    /// Entering camera image mode: no picture is shown until a camera image arrives.
    /// </summary>
    public void NoSignalFirst()
    {
        LocalDataController.Instance.VideoImage.texture = null;
    }
}
