using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Owns the point-cloud meshes: one mesh object per LiDAR topic and point set (regular / ROI),
/// parented under PointsRotater.PointCloudPool. PointCloud hands it each frame's points; it puts
/// them into the mesh (vertices, per-point values in the UV channels and colours, one point index
/// per vertex), keeps the point materials and their per-slot settings, and answers point picking.
/// </summary>
public class MeshesManager : MonoBehaviour
{
    public static MeshesManager Instance;

    /// <summary>
    /// Per-point values a mesh carries, beside its vertices (the sensor x, y, z):
    /// uv = (reflectance, intensity) divided by the upper limit and clamped to 0..1;
    /// uv2 = (highlight flag, 0), cleared by ResetUV2;
    /// uv3 = (channel, scan_id); uv4 = (scan_idx, roi);
    /// colors = (facet, is_2nd_return, radius, point index in the frame).
    /// </summary>
    [Header("Materials")]
    public List<Material> pointsMaterial = new List<Material>();
    /// <summary>
    /// Gradient texture index per material slot (Global.textures).
    /// </summary>
    public int[] pcTextureIdx = new int[4];
    /// <summary>
    /// Point size per material slot, as last set by SetPCSize.
    /// </summary>
    public float[] pcSize = new float[4];

    [Header("Frame decay")]
    public float DynamicFrameDecay;
    public float StaticFrameDecay;

    /// <summary>
    /// The point found by the last successful GetFirstPointsInRect.
    /// </summary>
    public SinglePointInfo SinglePointInformations = new SinglePointInfo();

    [System.Serializable]
    public class SinglePointInfo
    {
        public Vector3 SPI_Position;
        public int SPI_Reflectance;
        /// <summary>The point's index in its frame.</summary>
        public int SPI_FrameIndex;
    }

    private class MeshSlot
    {
        public GameObject gameObject;
        public Mesh mesh;
        public PointMeshInfo info;
        public int materialSlot;
    }

    private readonly Dictionary<long, MeshSlot> slots = new Dictionary<long, MeshSlot>();
    /// <summary>Topics in the order they first sent points; the order gives the material slot.</summary>
    private readonly List<int> topicOrder = new List<int>();

    private readonly List<Vector3> vertexBuffer = new List<Vector3>();
    private Vector2[] uvBuffer = new Vector2[0];
    private Vector2[] uv2Buffer = new Vector2[0];
    private Vector2[] uv3Buffer = new Vector2[0];
    private Vector2[] uv4Buffer = new Vector2[0];
    private Color[] colorBuffer = new Color[0];
    private int[] indexBuffer = new int[0];

    private void Awake()
    {
        Instance = this;
    }

    private static long Key(int topic, int set)
    {
        return ((long)topic << 32) | (uint)set;
    }

    /// <summary>
    /// The point info of a topic and set, created on first use. PointCloud fills it and then calls
    /// ApplyPointInfo.
    /// </summary>
    public PointMeshInfo GetPointInfo(int topic, int set)
    {
        return GetSlot(topic, set).info;
    }

    /// <summary>
    /// The mesh that holds a topic's set, or null when it has never received points.
    /// </summary>
    public Mesh GetMesh(int topic, int set)
    {
        return slots.TryGetValue(Key(topic, set), out MeshSlot slot) ? slot.mesh : null;
    }

    private MeshSlot GetSlot(int topic, int set)
    {
        long key = Key(topic, set);
        if (slots.TryGetValue(key, out MeshSlot slot))
        {
            return slot;
        }

        if (!topicOrder.Contains(topic))
        {
            topicOrder.Add(topic);
        }

        slot = new MeshSlot();
        slot.materialSlot = topicOrder.IndexOf(topic);
        slot.info = new PointMeshInfo(topic, set);

        slot.gameObject = new GameObject("PointCloud_" + topic + "_" + set);
        Transform parent = PointsRotater.Instance != null && PointsRotater.Instance.PointCloudPool != null
            ? PointsRotater.Instance.PointCloudPool
            : transform;
        slot.gameObject.transform.SetParent(parent, false);

        slot.mesh = new Mesh();
        slot.mesh.name = slot.gameObject.name;
        slot.mesh.indexFormat = IndexFormat.UInt32;
        slot.mesh.MarkDynamic();
        slot.gameObject.AddComponent<MeshFilter>().sharedMesh = slot.mesh;
        MeshRenderer meshRenderer = slot.gameObject.AddComponent<MeshRenderer>();
        Material material = GetSlotMaterial(slot.materialSlot);
        if (material != null)
        {
            meshRenderer.sharedMaterial = material;
        }

        slots.Add(key, slot);
        return slot;
    }

    private Material GetSlotMaterial(int materialSlot)
    {
        if (pointsMaterial == null || pointsMaterial.Count == 0)
        {
            return null;
        }
        return pointsMaterial[Mathf.Clamp(materialSlot, 0, pointsMaterial.Count - 1)];
    }

    /// <summary>
    /// Puts the first count points of info into its mesh, replacing what the mesh held.
    /// </summary>
    public void ApplyPointInfo(PointMeshInfo info, int count)
    {
        if (info == null)
        {
            return;
        }
        MeshSlot slot = GetSlot(info.Topic, info.Set);
        count = Mathf.Clamp(count, 0, info.Count);

        if (uvBuffer.Length != count)
        {
            uvBuffer = new Vector2[count];
            uv2Buffer = new Vector2[count];
            uv3Buffer = new Vector2[count];
            uv4Buffer = new Vector2[count];
            colorBuffer = new Color[count];
            indexBuffer = new int[count];
        }

        float limit = info.UpperLimit > 0 ? info.UpperLimit : 1;
        vertexBuffer.Clear();
        int shown = 0;
        for (int i = 0; i < count; i++)
        {
            vertexBuffer.Add(info.Positions[i]);
            uvBuffer[i] = new Vector2(Mathf.Clamp01(info.Reflectance[i] / limit), Mathf.Clamp01(info.Intensity[i] / limit));
            uv2Buffer[i] = Vector2.zero;
            uv3Buffer[i] = new Vector2(info.Channel[i], info.ScanId[i]);
            uv4Buffer[i] = new Vector2(info.ScanIdx[i], info.Roi[i]);
            colorBuffer[i] = new Color(info.Facet[i], info.Is2ndReturn[i], info.Radius[i], i);
            // Points outside the debug panel's ranges are not drawn while a debug view is on.
            if (DebugMode.Instance == null || DebugMode.Instance.IsPointShown(info.ScanId[i], info.ScanIdx[i], info.Positions[i].magnitude))
            {
                indexBuffer[shown++] = i;
            }
        }

        Mesh mesh = slot.mesh;
        mesh.Clear();
        mesh.SetVertices(vertexBuffer);
        mesh.uv = uvBuffer;
        mesh.uv2 = uv2Buffer;
        mesh.uv3 = uv3Buffer;
        mesh.uv4 = uv4Buffer;
        mesh.colors = colorBuffer;
        mesh.SetIndices(shown == count ? indexBuffer : indexBuffer[..shown], MeshTopology.Points, 0);

        if (!slot.gameObject.activeSelf)
        {
            slot.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Clears the highlight channel (uv2) of the mesh that shows info.
    /// </summary>
    public void ResetUV2(PointMeshInfo info)
    {
        if (info == null)
        {
            return;
        }
        Mesh mesh = GetMesh(info.Topic, info.Set);
        if (mesh == null)
        {
            return;
        }
        mesh.uv2 = new Vector2[mesh.vertexCount];
    }

    /// <summary>
    /// Point size of material slot i.
    /// </summary>
    public void SetPCSize(int i, float size)
    {
        if (i < 0)
        {
            return;
        }
        if (i >= pcSize.Length)
        {
            System.Array.Resize(ref pcSize, i + 1);
        }
        pcSize[i] = size;
        if (pointsMaterial != null && i < pointsMaterial.Count && pointsMaterial[i] != null)
        {
            pointsMaterial[i].SetFloat("_PointSize", size);
        }
    }

    /// <summary>
    /// Frame decay of static (true) or dynamic (false) points, given to every point material.
    /// </summary>
    public void ChangeFrameDecay(float value, bool isStatic)
    {
        if (isStatic)
        {
            StaticFrameDecay = value;
        }
        else
        {
            DynamicFrameDecay = value;
        }
        if (pointsMaterial == null)
        {
            return;
        }
        for (int i = 0; i < pointsMaterial.Count; i++)
        {
            if (pointsMaterial[i] != null)
            {
                pointsMaterial[i].SetFloat(isStatic ? "_StaticDecay" : "_DynamicDecay", value);
            }
        }
    }

    /// <summary>
    /// Empties every point mesh and the point infos they show.
    /// </summary>
    public void ClearAllMeshData()
    {
        foreach (MeshSlot slot in slots.Values)
        {
            slot.info.Count = 0;
            if (slot.mesh != null)
            {
                slot.mesh.Clear();
            }
        }
    }

    /// <summary>
    /// The first shown point (in mesh order) whose screen position lies inside the rectangle of
    /// the two screen corners, in sensor coordinates (the mesh's local space). Fills
    /// SinglePointInformations. Returns Vector3.zero when no point is inside.
    /// </summary>
    public Vector3 GetFirstPointsInRect(Camera cam, Vector3 cornerA, Vector3 cornerB)
    {
        if (cam == null)
        {
            return Vector3.zero;
        }
        float minX = Mathf.Min(cornerA.x, cornerB.x);
        float maxX = Mathf.Max(cornerA.x, cornerB.x);
        float minY = Mathf.Min(cornerA.y, cornerB.y);
        float maxY = Mathf.Max(cornerA.y, cornerB.y);

        foreach (MeshSlot slot in slots.Values)
        {
            if (slot.gameObject == null || !slot.gameObject.activeInHierarchy)
            {
                continue;
            }
            PointMeshInfo info = slot.info;
            Transform meshTransform = slot.gameObject.transform;
            for (int i = 0; i < info.Count; i++)
            {
                Vector3 screen = cam.WorldToScreenPoint(meshTransform.TransformPoint(info.Positions[i]));
                if (screen.z <= 0)
                {
                    continue;
                }
                if (screen.x >= minX && screen.x <= maxX && screen.y >= minY && screen.y <= maxY)
                {
                    SinglePointInformations.SPI_Position = info.Positions[i];
                    SinglePointInformations.SPI_Reflectance = info.Reflectance[i];
                    SinglePointInformations.SPI_FrameIndex = i;
                    return info.Positions[i];
                }
            }
        }
        return Vector3.zero;
    }
}
