// Replacement for the OpenCVForUnity asset: CvType (OpenCVForUnity.CoreModule), OpenCV's type codes
// (depth in the low 3 bits, channels - 1 above them).
namespace OpenCVForUnity.CoreModule
{
    public static class CvType
    {
        public const int CV_32F = 5;
        public const int CV_64F = 6;
        public static readonly int CV_32FC2 = makeType(CV_32F, 2);
        public static readonly int CV_32FC3 = makeType(CV_32F, 3);
        public static readonly int CV_64FC1 = makeType(CV_64F, 1);

        public static int makeType(int depth, int channels) => (depth & 7) + ((channels - 1) << 3);
        public static int channels(int type) => (type >> 3) + 1;
        public static int depth(int type) => type & 7;
    }
}
