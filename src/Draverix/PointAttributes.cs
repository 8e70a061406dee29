using System.Collections.Generic;

namespace Draverix
{
    /// <summary>
    /// Per-point values of one frame that travel beside the xyz buffer to PointCloud: byte values
    /// by name ("facet"), int values by name ("intensity", "is_2nd_return"), the frame timestamp
    /// and the source's intensity upper limit. Each array holds one entry per point slot.
    /// </summary>
    public class PointAttributes
    {
        public Dictionary<string, byte[]> byteAttributeDic = new Dictionary<string, byte[]>();
        public Dictionary<string, int[]> intAttributeDic = new Dictionary<string, int[]>();
        /// <summary>Frame timestamp in seconds.</summary>
        public double timestamp;
        /// <summary>Intensity upper limit set for this source (LiDAR?Limit field; 0 = none).</summary>
        public int upperLimit;

        public PointAttributes(int capacity)
        {
            if (capacity < 0)
            {
                capacity = 0;
            }
            byteAttributeDic["facet"] = new byte[capacity];
            intAttributeDic["intensity"] = new int[capacity];
            intAttributeDic["is_2nd_return"] = new int[capacity];
        }
    }
}
