// Replacement for the OpenCVForUnity asset: Calib3d (OpenCVForUnity.Calib3dModule). solvePnP and
// projectPoints hand on to OpenCvSharp4 (packages OpenCvSharp4 and OpenCvSharp4.official.runtime.linux-x64:
// its native library is for x64 Linux only, and needs Debian's libgtk-3-0).
using System;
using OpenCVForUnity.CoreModule;
using CvMat = OpenCvSharp.Mat;

namespace OpenCVForUnity.Calib3dModule
{
    /// <summary>
    /// Estimates a pose and projects points by copying this matrix type's values into OpenCvSharp
    /// matrices, calling Cv2, and copying the results back into the caller's matrices; SOLVEPNP_P3P
    /// is the only method constant defined here.
    /// </summary>
    public static class Calib3d
    {
        public const int SOLVEPNP_P3P = 2;

        /// <summary>Projects 3-D points with the pose (rvec, tvec), the camera matrix and distortion.</summary>
        public static void projectPoints(MatOfPoint3f objectPoints, Mat rvec, Mat tvec, Mat cameraMatrix, MatOfDouble distCoeffs, MatOfPoint2f imagePoints)
        {
            using (CvMat obj = CvMat.FromArray(ToCv(objectPoints.toArray())))
            using (CvMat r = CvMat.FromArray(Values(rvec, 3)))
            using (CvMat t = CvMat.FromArray(Values(tvec, 3)))
            using (CvMat k = Camera(cameraMatrix))
            using (CvMat d = Distortion(distCoeffs))
            using (CvMat dst = new CvMat())
            {
                OpenCvSharp.Cv2.ProjectPoints(obj, r, t, k, d, dst);
                dst.GetArray(out OpenCvSharp.Point2f[] projected);
                var points = new Point[projected.Length];
                for (int i = 0; i < points.Length; i++)
                {
                    points[i] = new Point(projected[i].X, projected[i].Y);
                }
                imagePoints.fromArray(points);
            }
        }

        /// <summary>Finds the pose (rvec, tvec as 3x1 CV_64FC1) that maps objectPoints onto imagePoints.</summary>
        public static bool solvePnP(MatOfPoint3f objectPoints, MatOfPoint2f imagePoints, Mat cameraMatrix, MatOfDouble distCoeffs, Mat rvec, Mat tvec, bool useExtrinsicGuess, int flags)
        {
            Point[] img = imagePoints.toArray();
            var img2 = new OpenCvSharp.Point2f[img.Length];
            for (int i = 0; i < img.Length; i++)
            {
                img2[i] = new OpenCvSharp.Point2f((float)img[i].x, (float)img[i].y);
            }
            using (CvMat obj = CvMat.FromArray(ToCv(objectPoints.toArray())))
            using (CvMat imgMat = CvMat.FromArray(img2))
            using (CvMat k = Camera(cameraMatrix))
            using (CvMat d = Distortion(distCoeffs))
            using (CvMat r = useExtrinsicGuess ? CvMat.FromArray(Values(rvec, 3)) : new CvMat())
            using (CvMat t = useExtrinsicGuess ? CvMat.FromArray(Values(tvec, 3)) : new CvMat())
            {
                try
                {
                    OpenCvSharp.Cv2.SolvePnP(obj, imgMat, k, d, r, t, useExtrinsicGuess, (OpenCvSharp.SolvePnPMethod)flags);
                }
                catch (OpenCvSharp.OpenCVException)
                {
                    return false;
                }
                if (r.Total() < 3 || t.Total() < 3)
                {
                    return false;
                }
                rvec.create(3, 1, CvType.CV_64FC1);
                tvec.create(3, 1, CvType.CV_64FC1);
                for (int i = 0; i < 3; i++)
                {
                    rvec.put(i, 0, r.At<double>(i));
                    tvec.put(i, 0, t.At<double>(i));
                }
                return true;
            }
        }

        private static OpenCvSharp.Point3f[] ToCv(Point3[] points)
        {
            var result = new OpenCvSharp.Point3f[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                result[i] = new OpenCvSharp.Point3f((float)points[i].x, (float)points[i].y, (float)points[i].z);
            }
            return result;
        }

        private static CvMat Camera(Mat cameraMatrix)
        {
            // Any matrix holding at least nine values becomes the camera matrix, read row-major
            // whatever its shape, whereas OpenCV itself requires a 3x3 camera matrix.
            double[] v = Values(cameraMatrix, 9);
            return CvMat.FromArray(new double[,] { { v[0], v[1], v[2] }, { v[3], v[4], v[5] }, { v[6], v[7], v[8] } });
        }

        // No coefficients: an empty matrix, which OpenCV reads as no distortion.
        private static CvMat Distortion(MatOfDouble distCoeffs)
        {
            return distCoeffs == null || distCoeffs.empty() ? new CvMat() : CvMat.FromArray(distCoeffs.toArray());
        }

        // The first n values of a matrix, whatever its shape (3x1, 1x3, 1x1 with 3 channels, 3x3 ...).
        private static double[] Values(Mat m, int n)
        {
            var v = new double[n];
            long available = m == null ? 0 : m.total() * m.channels();
            if (available < n)
            {
                throw new ArgumentException("Calib3d: matrix has " + available + " values, " + n + " needed");
            }
            for (int i = 0; i < n; i++) v[i] = m.At(i);
            return v;
        }
    }
}
