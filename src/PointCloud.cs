using System;
using Draverix;
using UnityEngine;

/// <summary>
/// The point-cloud renderer's entry: every source (live SDK frames in UDPClient, local files in
/// LocalDataPlayer) hands each frame to LoadMeshFromWSWithTopic, which reads the points, keeps them
/// as CurrentFramePMI and has MeshesManager put them into the mesh of their topic and set. It also
/// takes the frame that SuperSlowMotion asks to capture and redraws it point by point.
/// </summary>
public class PointCloud : MonoBehaviour
{
    public static PointCloud Instance;

    /// <summary>
    /// Upper limit for reflectance and intensity colouring (256, 4096 or 65536 from the slider,
    /// or typed). A LiDAR's own PointAttributes.upperLimit, when above 0, replaces it.
    /// </summary>
    public int IntensityUpperLimit = 256;
    /// <summary>
    /// Distance in metres over which the distance colouring repeats (material _RepeatDistance).
    /// </summary>
    public float RepeatDistance = 100f;
    /// <summary>
    /// True while the shown data come from a local file (set by LocalDataPlayer.Player_Play).
    /// </summary>
    [HideInInspector] public bool dataFromLocalFile;

    /// <summary>
    /// The last frame drawn.
    /// </summary>
    [HideInInspector] public PointMeshInfo CurrentFramePMI = new PointMeshInfo();

    /// <summary>
    /// The frame taken for super slow motion, drawn by UpdateMesh.
    /// </summary>
    [HideInInspector] public PointMeshInfo CapturedFramePMI;

    private float[] floatBuffer = new float[0];
    private int detailsFrameId = int.MinValue;
    private int detailsPointCount;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Draws one frame of one topic and set.
    /// xyzr: 16 bytes per point, little-endian floats x, y, z, radius; byteLength covers the filled part.
    /// extra: 4 ints per point (channel, scan_id, scan_idx, roi); extraLength covers the filled part.
    /// topic: the LiDAR's topic (0 for local files); set: 0 regular points, 1 ROI points.
    /// reflectance and attributes (intensity, facet, is_2nd_return) are read at the point's index.
    /// isDynamicData: the flag the source passes (live and multi-PCD true, single files false).
    /// lidarCount: number of LiDARs connected live (0 for local files).
    /// </summary>
    public void LoadMeshFromWSWithTopic(byte[] xyzr, int byteLength, int[] extra, int extraLength, int topic, int set,
        int frameId, int[] reflectance, bool isDynamicData, PointAttributes attributes, int lidarCount)
    {
        if (xyzr == null || MeshesManager.Instance == null)
        {
            return;
        }

        // While a captured frame is shown in slow motion, new frames do not replace it.
        SuperSlowMotion slowMotion = SuperSlowMotion.Instance;
        if (slowMotion != null && slowMotion.IsSuperSlowMotionMode && !slowMotion.NeedCapture)
        {
            return;
        }

        int count = Math.Min(byteLength, xyzr.Length) / 16;
        if (extra != null)
        {
            count = Math.Min(count, Math.Min(extraLength, extra.Length) / 4);
        }
        if (count < 0)
        {
            count = 0;
        }

        if (floatBuffer.Length < count * 4)
        {
            floatBuffer = new float[count * 4];
        }
        Buffer.BlockCopy(xyzr, 0, floatBuffer, 0, count * 16);

        // Ground repair of the points when switched on (terminal Set_RELOptimization).
        if (extra != null && count > 0 && DataOptimization.Instance != null && DataOptimization.Instance.EnableOptimization)
        {
            DataOptimization.Instance.Optimization(floatBuffer, extra, count);
        }

        int[] intensity = null;
        int[] is2ndReturn = null;
        byte[] facet = null;
        if (attributes != null)
        {
            if (attributes.intAttributeDic != null)
            {
                attributes.intAttributeDic.TryGetValue("intensity", out intensity);
                attributes.intAttributeDic.TryGetValue("is_2nd_return", out is2ndReturn);
            }
            if (attributes.byteAttributeDic != null)
            {
                attributes.byteAttributeDic.TryGetValue("facet", out facet);
            }
        }

        PointMeshInfo pmi = MeshesManager.Instance.GetPointInfo(topic, set);
        pmi.EnsureCapacity(count);
        pmi.Count = count;
        pmi.FrameId = frameId;
        pmi.Timestamp = attributes != null ? attributes.timestamp : 0;
        pmi.IsDynamicData = isDynamicData;
        int limit = attributes != null && attributes.upperLimit > 0 ? attributes.upperLimit : IntensityUpperLimit;
        pmi.UpperLimit = limit > 0 ? limit : 1;

        for (int i = 0; i < count; i++)
        {
            int f = i * 4;
            pmi.Positions[i] = new Vector3(floatBuffer[f], floatBuffer[f + 1], floatBuffer[f + 2]);
            pmi.Radius[i] = floatBuffer[f + 3];
            pmi.Reflectance[i] = reflectance != null && i < reflectance.Length ? reflectance[i] : 0;
            pmi.Intensity[i] = intensity != null && i < intensity.Length ? intensity[i] : 0;
            pmi.Is2ndReturn[i] = is2ndReturn != null && i < is2ndReturn.Length ? is2ndReturn[i] : 0;
            pmi.Facet[i] = facet != null && i < facet.Length ? facet[i] : 0;
            if (extra != null)
            {
                pmi.Channel[i] = extra[f];
                pmi.ScanId[i] = extra[f + 1];
                pmi.ScanIdx[i] = extra[f + 2];
                pmi.Roi[i] = extra[f + 3];
            }
            else
            {
                pmi.Channel[i] = pmi.ScanId[i] = pmi.ScanIdx[i] = pmi.Roi[i] = 0;
            }
        }

        MeshesManager.Instance.ApplyPointInfo(pmi, count);
        CurrentFramePMI = pmi;

        UpdateDetails(pmi);

        // The frame asked for by SuperSlowMotion's capture button.
        if (slowMotion != null && slowMotion.NeedCapture)
        {
            slowMotion.NeedCapture = false;
            CapturedFramePMI = pmi.Clone();
            slowMotion.IsCputrueFromOnlineData = dataFromLocalFile ? 0 : 1;
            slowMotion.StoreCurrentFrame(count, frameId);
        }
    }

    private void UpdateDetails(PointMeshInfo pmi)
    {
        if (DetailsPanel.Instance == null)
        {
            return;
        }
        // The two sets of one frame add up to the frame's point count; set 0 comes first, so a
        // frame shown again starts its count again.
        if (pmi.FrameId != detailsFrameId || pmi.Set == 0)
        {
            detailsFrameId = pmi.FrameId;
            detailsPointCount = 0;
        }
        detailsPointCount += pmi.Count;
        DetailsPanel.Instance.UpdateTimestamp(pmi.Timestamp);
        DetailsPanel.Instance.UpdateFrameIndex(pmi.FrameId > 0 ? (ulong)pmi.FrameId : 0UL);
        DetailsPanel.Instance.UpdatePointCount(detailsPointCount);
    }

    /// <summary>
    /// Redraws the captured slow-motion frame with only its first pointCount points.
    /// </summary>
    public void UpdateMesh(int pointCount)
    {
        if (CapturedFramePMI == null || MeshesManager.Instance == null)
        {
            return;
        }
        MeshesManager.Instance.ApplyPointInfo(CapturedFramePMI, Mathf.Clamp(pointCount, 0, CapturedFramePMI.Count));
    }

    /// <summary>
    /// Clears the highlight (uv2) of the mesh that shows pmi.
    /// </summary>
    public void ResetUV2(PointMeshInfo pmi)
    {
        if (MeshesManager.Instance != null)
        {
            MeshesManager.Instance.ResetUV2(pmi);
        }
    }
}
