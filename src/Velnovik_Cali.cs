/*
 * Projects 3D points into a camera image with OpenCV and samples a pixel colour for each one.
 * Start converts the intrinsic matrix and distortion coefficients into Mats and presets the
 * rotation and translation vectors, so ChangeV3ToV2 can project without any solve.
 * GetRvcesAndTvecs can replace that pose with a solvePnP result. GiveClrToPoint then takes the
 * returned pixel positions and reads one colour per point from a frame Mat.
 */
using UnityEngine;

using OpenCVForUnity.Calib3dModule;
using OpenCVForUnity.CoreModule;

public class Velnovik_Cali : MonoBehaviour
{
    public static Velnovik_Cali Instance;

    //xyz表示forward，left，down，单位m
    public double[,] cameraMatrix = new double[,]
    {
        { 35036.25797908714, 0, 1627.712216432522},
        { 0, 24134.355850757773, 1183.2988589821907},
        { 0, 0, 1}
    };

    /// <summary>
    /// Five coefficients in OpenCV order k1, k2, p1, p2, k3.
    /// </summary>
    public double[] distCoeffs = new double[] { -61.7566913665625, 904.1080542502788, -0.9446841902677168, 0.08497749725709962, 0.43919072651928853 };

    //xyz表示forward，left，down，单位mm
    public Point3[] objPoints = new Point3[]{
    new Point3(-7.363999843597412,-0.3700000047683716,21.482999801635742),
    new Point3(1.184999942779541,-0.421999990940094,21.724000930786133),
    new Point3(1.1460000276565552,-3.243000030517578,21.309999465942383),
    new Point3(-7.396999835968018,-2.7119998931884766,21.33799934387207)
    };

    ///uv表示width，height，单位pixel
    public Point[] imgPoints = new Point[]
    {
        new Point(1180,712),
        new Point(2044,692),
        new Point(2040,1000),
        new Point(1184,952)
    };



    /// <summary>
    /// Mat copy of cameraMatrix built in Start; every projection reads it, so Start must run before
    /// ChangeV3ToV2.
    /// </summary>
    Mat cameraMatrixMat;

    MatOfDouble distCoeffsMat;

    MatOfPoint3f objPointsMat;
    MatOfPoint2f imgPointsMat;

    /// <summary>
    /// Rotation as a Rodrigues vector plus translation, preset in Start and overwritten by
    /// GetRvcesAndTvecs.
    /// </summary>
    Mat rvec_;
    Mat tvec_;

    Point3[] pointBuffer;

    private void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        // Preallocates Point3 objects for 327675 points so that ChangeV3ToV2 reuses them instead
        // of allocating on each call.
        pointBuffer = new Point3[327675];

        for (int i = 0; i < pointBuffer.Length; i++)
        {
            pointBuffer[i] = new Point3();
        }

        cameraMatrixMat = new Mat(3, 3, CvType.CV_64FC1);
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                cameraMatrixMat.put(i, j, new double[] { cameraMatrix[i, j] });
            }
        }
        distCoeffsMat = new MatOfDouble(distCoeffs);

        objPointsMat = new MatOfPoint3f(objPoints);
        imgPointsMat = new MatOfPoint2f(imgPoints);

        rvec_ = new Mat(3, 1, CvType.CV_64FC1);
        rvec_.put(0, 0, new double[] { -0.6587414741516113 });
        rvec_.put(1, 0, new double[] { 0.5862368941307068 });
        rvec_.put(2, 0, new double[] { -1.4818689823150635 });

        tvec_ = new Mat(3, 1, CvType.CV_64FC1);
        tvec_.put(0, 0, new double[] { -13321.82481384043 });
        tvec_.put(1, 0, new double[] { -6085.768947026794 });
        tvec_.put(2, 0, new double[] { 232725.73688717114 });
    }

    public void GetRvcesAndTvecs(MatOfPoint3f objectPoints_xyz, MatOfPoint2f imagePoints_uv, Mat cameraMatrix_, MatOfDouble distCoeffs_)
    {
        // Fresh Mats receive the solved pose; SOLVEPNP_P3P takes exactly four point pairs,
        // matching the four objPoints and imgPoints.
        rvec_ = new Mat();
        tvec_ = new Mat();

        Calib3d.solvePnP(objectPoints_xyz, imagePoints_uv, cameraMatrix_, distCoeffs_, rvec_, tvec_, false, Calib3d.SOLVEPNP_P3P);
    }

    public Vector2[] ChangeV3ToV2(Vector3[] posArr)
    {
        // Growing the buffer leaves the new slots null, and the ??= below fills them.
        if (posArr.Length > pointBuffer.Length)
        {
            System.Array.Resize(ref pointBuffer, posArr.Length);
        }
        for (int i = 0; i < posArr.Length; i++)
        {
            pointBuffer[i] ??= new Point3();
            // Swaps x and y and scales by 1000, so (1.5, 2, 0.1) becomes (2000, 1500, 100).
            pointBuffer[i].x = posArr[i].y * 1000;
            pointBuffer[i].y = posArr[i].x * 1000;
            pointBuffer[i].z = posArr[i].z * 1000;
        }

        // The range copies only the first posArr.Length entries, so stale points beyond them are
        // never projected.
        MatOfPoint3f point3f = new MatOfPoint3f(pointBuffer[..posArr.Length]);

        MatOfPoint2f point2f = new MatOfPoint2f();

        Calib3d.projectPoints(point3f, rvec_, tvec_, cameraMatrixMat, distCoeffsMat, point2f);

        Debug.Log(point2f.total());



        Point[] projectedPoints = point2f.toArray();
        // Both Mats hold native memory and are released here once their data has been copied out.
        point3f.Dispose();
        point2f.Dispose();
        Vector2[] v2Pos = new Vector2[projectedPoints.Length];

        for (int i = 0; i < v2Pos.Length; i++)
        {
            v2Pos[i].x = (float)projectedPoints[i].x;
            v2Pos[i].y = (float)projectedPoints[i].y;

            if (i % 10000 == 0)
            {
                Debug.Log(string.Format("================={0}===={1}", v2Pos[i].x, v2Pos[i].y));
            }
        }

        return v2Pos;
    }

    public Color[] GiveClrToPoint(Vector2[] uv, Mat frameImg)
    {
        Color[] colorArr = new Color[uv.Length];

        for (int i = 0; i < uv.Length; i++)
        {
            // Casts truncate toward zero, so a u of -0.7 becomes 0 and counts as inside the frame.
            int x = (int)uv[i].x;
            int y = (int)uv[i].y;

            // White marks points outside the frame, red a null pixel read, and green a pixel whose
            // first three channels are zero; other pixels have their channels scaled from 0-255 to
            // 0-1. The frame needs at least three channels.
            colorArr[i] = Color.white;

            if (x >= 0 && x < frameImg.cols() && y >= 0 && y < frameImg.rows())
            {
                colorArr[i] = Color.red;
                // get takes the row before the column, hence y before x.
                double[] clrArr = frameImg.get(y, x);
                if (clrArr == null)
                {
                    colorArr[i] = Color.red;
                }
                else if ((float)clrArr[0] == 0 && (float)clrArr[1] == 0 && (float)clrArr[2] == 0)
                {
                    colorArr[i] = Color.green;
                }
                else
                {
                    colorArr[i].r = (float)clrArr[0] / 255;
                    colorArr[i].g = (float)clrArr[1] / 255;
                    colorArr[i].b = (float)clrArr[2] / 255;
                }

            }
        }

        return colorArr;
    }
}
