// Replacement for the OpenCVForUnity asset: Calib3d (OpenCVForUnity.Calib3dModule). projectPoints is plain
// managed code (pinhole camera, Rodrigues rotation, OpenCV's radial/tangential distortion). solvePnP hands
// on to OpenCvSharp4 when the build defines OPENCVSHARP (packages OpenCvSharp4 and
// OpenCvSharp4.official.runtime.linux-x64: x64 Linux only, and its native library needs libgtk-3-0).
using System;
using OpenCVForUnity.CoreModule;

namespace OpenCVForUnity.Calib3dModule
{
    public static class Calib3d
    {
        public const int SOLVEPNP_ITERATIVE = 0;
        public const int SOLVEPNP_EPNP = 1;
        public const int SOLVEPNP_P3P = 2;

        /// <summary>Projects 3-D points with the pose (rvec, tvec), the camera matrix and distortion (4, 5 or 8 coefficients).</summary>
        public static void projectPoints(MatOfPoint3f objectPoints, Mat rvec, Mat tvec, Mat cameraMatrix, MatOfDouble distCoeffs, MatOfPoint2f imagePoints)
        {
            double[] r = Values(rvec, 3);
            double[] t = Values(tvec, 3);
            double[] k = Values(cameraMatrix, 9);
            double[] d = new double[8];
            if (distCoeffs != null)
            {
                int count = (int)Math.Min(8, distCoeffs.total() * distCoeffs.channels());
                for (int i = 0; i < count; i++) d[i] = distCoeffs.At(i);
            }
            double[] R = Rodrigues(r);
            double fx = k[0], skew = k[1], cx = k[2], fy = k[4], cy = k[5];

            Point3[] src = objectPoints.toArray();
            var dst = new Point[src.Length];
            for (int i = 0; i < src.Length; i++)
            {
                var p = src[i];
                double X = R[0] * p.x + R[1] * p.y + R[2] * p.z + t[0];
                double Y = R[3] * p.x + R[4] * p.y + R[5] * p.z + t[1];
                double Z = R[6] * p.x + R[7] * p.y + R[8] * p.z + t[2];
                double iz = Z != 0 ? 1.0 / Z : 1.0;
                double x = X * iz, y = Y * iz;
                double r2 = x * x + y * y, r4 = r2 * r2, r6 = r4 * r2;
                double radial = (1 + d[0] * r2 + d[1] * r4 + d[4] * r6) / (1 + d[5] * r2 + d[6] * r4 + d[7] * r6);
                double xd = x * radial + 2 * d[2] * x * y + d[3] * (r2 + 2 * x * x);
                double yd = y * radial + d[2] * (r2 + 2 * y * y) + 2 * d[3] * x * y;
                dst[i] = new Point(fx * xd + skew * yd + cx, fy * yd + cy);
            }
            imagePoints.fromArray(dst);
        }

        /// <summary>Finds the pose (rvec, tvec as 3x1 CV_64FC1) that maps objectPoints onto imagePoints.</summary>
        public static bool solvePnP(MatOfPoint3f objectPoints, MatOfPoint2f imagePoints, Mat cameraMatrix, MatOfDouble distCoeffs, Mat rvec, Mat tvec, bool useExtrinsicGuess, int flags)
        {
#if OPENCVSHARP
            Point3[] obj = objectPoints.toArray();
            Point[] img = imagePoints.toArray();
            var obj3 = new OpenCvSharp.Point3f[obj.Length];
            for (int i = 0; i < obj.Length; i++) obj3[i] = new OpenCvSharp.Point3f((float)obj[i].x, (float)obj[i].y, (float)obj[i].z);
            var img2 = new OpenCvSharp.Point2f[img.Length];
            for (int i = 0; i < img.Length; i++) img2[i] = new OpenCvSharp.Point2f((float)img[i].x, (float)img[i].y);
            double[] k = Values(cameraMatrix, 9);
            int dn = distCoeffs == null ? 0 : (int)distCoeffs.total();

            using (var objMat = OpenCvSharp.InputArray.Create(obj3))
            using (var imgMat = OpenCvSharp.InputArray.Create(img2))
            using (var kMat = new OpenCvSharp.Mat(3, 3, OpenCvSharp.MatType.CV_64FC1))
            using (var dMat = new OpenCvSharp.Mat(Math.Max(dn, 1), 1, OpenCvSharp.MatType.CV_64FC1, OpenCvSharp.Scalar.All(0)))
            using (var r = new OpenCvSharp.Mat(3, 1, OpenCvSharp.MatType.CV_64FC1, OpenCvSharp.Scalar.All(0)))
            using (var t = new OpenCvSharp.Mat(3, 1, OpenCvSharp.MatType.CV_64FC1, OpenCvSharp.Scalar.All(0)))
            {
                for (int i = 0; i < 9; i++) kMat.Set(i / 3, i % 3, k[i]);
                for (int i = 0; i < dn; i++) dMat.Set(i, 0, distCoeffs.At(i));
                if (useExtrinsicGuess)
                {
                    double[] r0 = Values(rvec, 3), t0 = Values(tvec, 3);
                    for (int i = 0; i < 3; i++) { r.Set(i, 0, r0[i]); t.Set(i, 0, t0[i]); }
                }
                try
                {
                    OpenCvSharp.Cv2.SolvePnP(objMat, imgMat, kMat, dMat, r, t, useExtrinsicGuess, (OpenCvSharp.SolvePnPMethod)flags);
                }
                catch (OpenCvSharp.OpenCVException)
                {
                    return false;
                }
                if (r.Empty() || t.Empty()) return false;
                rvec.create(3, 1, CvType.CV_64FC1);
                tvec.create(3, 1, CvType.CV_64FC1);
                for (int i = 0; i < 3; i++)
                {
                    rvec.put(i, 0, r.At<double>(i));
                    tvec.put(i, 0, t.At<double>(i));
                }
                return true;
            }
#else
            throw new NotSupportedException("Calib3d.solvePnP needs OpenCvSharp4 (build with OPENCVSHARP and its packages).");
#endif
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

        // Rotation vector -> row-major 3x3 rotation matrix.
        private static double[] Rodrigues(double[] r)
        {
            double theta = Math.Sqrt(r[0] * r[0] + r[1] * r[1] + r[2] * r[2]);
            if (theta < 1e-12)
            {
                return new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
            }
            double kx = r[0] / theta, ky = r[1] / theta, kz = r[2] / theta;
            double c = Math.Cos(theta), s = Math.Sin(theta), C = 1 - c;
            return new double[]
            {
                c + kx * kx * C, kx * ky * C - kz * s, kx * kz * C + ky * s,
                ky * kx * C + kz * s, c + ky * ky * C, ky * kz * C - kx * s,
                kz * kx * C - ky * s, kz * ky * C + kx * s, c + kz * kz * C
            };
        }
    }
}
