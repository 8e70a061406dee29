// Replacement for the OpenCVForUnity asset: Mat and the MatOf* vectors (OpenCVForUnity.CoreModule), a plain
// managed matrix of rows x cols elements with 1-4 channels, stored as doubles (32F types are rounded to float).
using System;

namespace OpenCVForUnity.CoreModule
{
    /// <summary>
    /// A managed matrix whose elements sit in one flat row-major double array, each element taking
    /// channels() consecutive slots; create reallocates and zeroes it, and the MatOf* subclasses
    /// fill and read it as single-column vectors of numbers or points.
    /// </summary>
    public class Mat : IDisposable
    {
        protected int _rows;
        protected int _cols;
        protected int _type;
        protected double[] _data = new double[0];

        /// <summary>
        /// An empty matrix here has type CV_64FC1, whereas OpenCV's default constructor gives type
        /// 0.
        /// </summary>
        public Mat() : this(0, 0, CvType.CV_64FC1) { }

        public Mat(int rows, int cols, int type)
        {
            create(rows, cols, type);
        }

        public void create(int rows, int cols, int type)
        {
            _rows = Math.Max(0, rows);
            _cols = Math.Max(0, cols);
            _type = type;
            _data = new double[_rows * _cols * channels()];
        }

        public int rows() => _rows;
        public int cols() => _cols;
        public int channels() => CvType.channels(_type);
        public long total() => (long)_rows * _cols;
        public bool empty() => total() == 0;

        /// <summary>Writes data from element (row, col) on, channel by channel, row-major; returns the count written.</summary>
        public int put(int row, int col, params double[] data)
        {
            if (row < 0 || col < 0 || row >= _rows || col >= _cols || data == null)
            {
                throw new ArgumentOutOfRangeException(nameof(row), "Mat.put outside the matrix");
            }
            int start = (row * _cols + col) * channels();
            int count = Math.Min(data.Length, _data.Length - start);
            for (int i = 0; i < count; i++)
            {
                _data[start + i] = Store(data[i]);
            }
            return count;
        }

        /// <summary>The channel values of element (row, col), or null outside the matrix.</summary>
        public double[] get(int row, int col)
        {
            if (row < 0 || col < 0 || row >= _rows || col >= _cols)
            {
                return null;
            }
            int cn = channels();
            var result = new double[cn];
            Array.Copy(_data, (row * _cols + col) * cn, result, 0, cn);
            return result;
        }

        /// <summary>
        /// Dispose does nothing here; in OpenCVForUnity it releases the native matrix.
        /// </summary>
        public void Dispose() { }

        protected double Store(double value) => CvType.depth(_type) == CvType.CV_32F ? (float)value : value;

        internal double At(int index) => _data[index];
    }

    public class MatOfDouble : Mat
    {
        public MatOfDouble(params double[] values) : base(values?.Length ?? 0, 1, CvType.CV_64FC1)
        {
            if (values != null) Array.Copy(values, _data, values.Length);
        }

        public double[] toArray() => (double[])_data.Clone();
    }

    public class MatOfPoint2f : Mat
    {
        public MatOfPoint2f() : base(0, 1, CvType.CV_32FC2) { }

        public MatOfPoint2f(params Point[] points) : base(0, 1, CvType.CV_32FC2)
        {
            fromArray(points);
        }

        public void fromArray(params Point[] points)
        {
            create(points?.Length ?? 0, 1, CvType.CV_32FC2);
            for (int i = 0; i < _rows; i++)
            {
                _data[2 * i] = Store(points[i].x);
                _data[2 * i + 1] = Store(points[i].y);
            }
        }

        public Point[] toArray()
        {
            var points = new Point[_rows * _cols];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = new Point(_data[2 * i], _data[2 * i + 1]);
            }
            return points;
        }
    }

    public class MatOfPoint3f : Mat
    {
        public MatOfPoint3f(params Point3[] points) : base(0, 1, CvType.CV_32FC3)
        {
            fromArray(points);
        }

        public void fromArray(params Point3[] points)
        {
            create(points?.Length ?? 0, 1, CvType.CV_32FC3);
            for (int i = 0; i < _rows; i++)
            {
                _data[3 * i] = Store(points[i].x);
                _data[3 * i + 1] = Store(points[i].y);
                _data[3 * i + 2] = Store(points[i].z);
            }
        }

        public Point3[] toArray()
        {
            var points = new Point3[_rows * _cols];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = new Point3(_data[3 * i], _data[3 * i + 1], _data[3 * i + 2]);
            }
            return points;
        }
    }
}
