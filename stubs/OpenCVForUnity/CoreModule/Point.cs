// Replacement for the OpenCVForUnity asset: Point and Point3 (OpenCVForUnity.CoreModule), plain double coordinates.
namespace OpenCVForUnity.CoreModule
{
    /// <summary>
    /// Mutable 2-D and 3-D points with double coordinates and brace-wrapped text forms.
    /// </summary>
    public class Point
    {
        public double x;
        public double y;

        public Point(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString() => "{" + x + ", " + y + "}";
    }

    public class Point3
    {
        public double x;
        public double y;
        public double z;

        public Point3() { }

        public Point3(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString() => "{" + x + ", " + y + ", " + z + "}";
    }
}
