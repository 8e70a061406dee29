using System.Collections.Generic;

namespace Draverix
{
    /// <summary>
    /// What a file probe (LocalDataPlayer.GetLocalFileMsg) learns about a recorded file.
    /// </summary>
    public class LocalFileMsg
    {
        public string fullPath;
        /// <summary>File size in bytes.</summary>
        public long size;
        /// <summary>Start time of the recording in whole seconds.</summary>
        public ulong timesStamp;
        /// <summary>Number of frames (0 when unknown).</summary>
        public int frames;
        /// <summary>ROS bag: the PointCloud2 topics.</summary>
        public List<string> bagTopics;
        /// <summary>ROS bag: the CompressedImage topics.</summary>
        public List<string> bagTopics_img;
        /// <summary>True when the file was read as an Apollo cyber record.</summary>
        public bool isApollo;
    }
}
