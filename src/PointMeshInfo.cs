using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// The points of one drawn frame of one topic and set (PMI = point mesh info), kept next to the
/// mesh they were put into. PointCloud.CurrentFramePMI is the last one drawn; the terminal command
/// Get_CurrentPoints saves it as CSV and Global resets its highlight (UV2) through it.
/// The arrays are reused from frame to frame; only the first Count entries belong to the frame.
/// </summary>
public class PointMeshInfo
{
    /// <summary>LiDAR topic the frame came from (0 for local files, LidarMessage.LidarTopic live).</summary>
    public int Topic;
    /// <summary>0 for regular points, 1 for ROI points (falcon_roi_mode).</summary>
    public int Set;
    public int FrameId;
    /// <summary>Frame start time as the source gives it (PointAttributes.timestamp).</summary>
    public double Timestamp;
    /// <summary>The flag the source passes with the frame (live data and multi-PCD pass true).</summary>
    public bool IsDynamicData;
    /// <summary>Upper limit the reflectance and intensity values were normalised with.</summary>
    public int UpperLimit = 1;

    public int Count;
    public Vector3[] Positions = new Vector3[0];
    public float[] Radius = new float[0];
    public int[] Reflectance = new int[0];
    public int[] Intensity = new int[0];
    public int[] Channel = new int[0];
    public int[] ScanId = new int[0];
    public int[] ScanIdx = new int[0];
    public int[] Roi = new int[0];
    public int[] Facet = new int[0];
    public int[] Is2ndReturn = new int[0];

    public PointMeshInfo()
    {
    }

    public PointMeshInfo(int topic, int set)
    {
        Topic = topic;
        Set = set;
    }

    /// <summary>
    /// Grows the arrays so that they hold at least count points; existing values are kept.
    /// </summary>
    public void EnsureCapacity(int count)
    {
        if (Positions.Length >= count)
        {
            return;
        }
        Array.Resize(ref Positions, count);
        Array.Resize(ref Radius, count);
        Array.Resize(ref Reflectance, count);
        Array.Resize(ref Intensity, count);
        Array.Resize(ref Channel, count);
        Array.Resize(ref ScanId, count);
        Array.Resize(ref ScanIdx, count);
        Array.Resize(ref Roi, count);
        Array.Resize(ref Facet, count);
        Array.Resize(ref Is2ndReturn, count);
    }

    /// <summary>
    /// A copy holding only the frame's points, so later frames cannot overwrite it.
    /// </summary>
    public PointMeshInfo Clone()
    {
        PointMeshInfo copy = new PointMeshInfo(Topic, Set);
        copy.FrameId = FrameId;
        copy.Timestamp = Timestamp;
        copy.IsDynamicData = IsDynamicData;
        copy.UpperLimit = UpperLimit;
        copy.Count = Count;
        copy.Positions = Slice(Positions, Count);
        copy.Radius = Slice(Radius, Count);
        copy.Reflectance = Slice(Reflectance, Count);
        copy.Intensity = Slice(Intensity, Count);
        copy.Channel = Slice(Channel, Count);
        copy.ScanId = Slice(ScanId, Count);
        copy.ScanIdx = Slice(ScanIdx, Count);
        copy.Roi = Slice(Roi, Count);
        copy.Facet = Slice(Facet, Count);
        copy.Is2ndReturn = Slice(Is2ndReturn, Count);
        return copy;
    }

    private static T[] Slice<T>(T[] source, int count)
    {
        T[] result = new T[count];
        Array.Copy(source, result, count);
        return result;
    }

    /// <summary>
    /// Writes the frame's points as CSV (one header row, one row per point, invariant culture) to
    /// persistentDataPath/CurrentPoints and returns the file's path. A frame without points writes
    /// nothing and returns null.
    /// </summary>
    public string SavePMIAsCSV()
    {
        if (Count <= 0)
        {
            CommandTerminal.Terminal.Log("No points in the current frame.");
            return null;
        }

        string folderPath = Path.Combine(Application.persistentDataPath, "CurrentPoints");
        if (!Directory.Exists(folderPath))
        {
            Directory.CreateDirectory(folderPath);
        }
        string filePath = Path.Combine(folderPath, "Points_" + FrameId + "_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss-fff") + ".csv");

        CultureInfo ci = CultureInfo.InvariantCulture;
        StringBuilder sb = new StringBuilder(Count * 64);
        sb.Append("frame_id,timestamp,x,y,z,radius,refl,intensity,channel,scanline,scan_idx,roi,facet,is_2nd_return\n");
        for (int i = 0; i < Count; i++)
        {
            sb.Append(FrameId.ToString(ci)).Append(',')
              .Append(Timestamp.ToString("R", ci)).Append(',')
              .Append(Positions[i].x.ToString("R", ci)).Append(',')
              .Append(Positions[i].y.ToString("R", ci)).Append(',')
              .Append(Positions[i].z.ToString("R", ci)).Append(',')
              .Append(Radius[i].ToString("R", ci)).Append(',')
              .Append(Reflectance[i].ToString(ci)).Append(',')
              .Append(Intensity[i].ToString(ci)).Append(',')
              .Append(Channel[i].ToString(ci)).Append(',')
              .Append(ScanId[i].ToString(ci)).Append(',')
              .Append(ScanIdx[i].ToString(ci)).Append(',')
              .Append(Roi[i].ToString(ci)).Append(',')
              .Append(Facet[i].ToString(ci)).Append(',')
              .Append(Is2ndReturn[i].ToString(ci)).Append('\n');
        }
        File.WriteAllText(filePath, sb.ToString());
        CommandTerminal.Terminal.Log("{0} points saved to {1}", Count, filePath);
        return filePath;
    }
}
