using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the bounding-box meshes of each topic (a source of boxes) under one root that Global
/// shows or hides. GetTypeMesh hands out a box object for a box type (reusing the ones a cleared
/// topic gave back), AddTopicMesh files it under its topic, ClearTopic hides and takes back all of
/// a topic's boxes. A box object has a Renderer with the box material and a child 0 with the
/// wireframe Renderer.
/// </summary>
public class BoundingBoxesManager : MonoBehaviour
{
    public static BoundingBoxesManager Instance;

    public enum topicType
    {
        boundingbox_fromApollo
    }

    /// <summary>
    /// Parent of every box; Global switches it with the bounding-box setting.
    /// </summary>
    public GameObject root;
    /// <summary>
    /// Box prefab per box type (index = type). A type without its own prefab uses entry 0.
    /// </summary>
    public List<GameObject> TypeMeshPrefabs = new List<GameObject>();

    private readonly Dictionary<int, List<GameObject>> topicMeshes = new Dictionary<int, List<GameObject>>();
    /// <summary>Inactive boxes ready for reuse, by box type.</summary>
    private readonly Dictionary<int, Stack<GameObject>> freeMeshes = new Dictionary<int, Stack<GameObject>>();
    private readonly Dictionary<GameObject, int> meshTypes = new Dictionary<GameObject, int>();

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// A box object for box type under root, active (or null when no prefab is set).
    /// </summary>
    public GameObject GetTypeMesh(int topic, int type)
    {
        if (freeMeshes.TryGetValue(type, out Stack<GameObject> free))
        {
            while (free.Count > 0)
            {
                GameObject reused = free.Pop();
                if (reused != null)
                {
                    reused.SetActive(true);
                    return reused;
                }
            }
        }

        GameObject prefab = null;
        if (TypeMeshPrefabs != null && TypeMeshPrefabs.Count > 0)
        {
            prefab = type >= 0 && type < TypeMeshPrefabs.Count && TypeMeshPrefabs[type] != null ? TypeMeshPrefabs[type] : TypeMeshPrefabs[0];
        }
        if (prefab == null)
        {
            Debug.LogError("BoundingBoxesManager: no box prefab for type " + type);
            return null;
        }

        GameObject mesh = Instantiate(prefab, root != null ? root.transform : transform);
        mesh.SetActive(true);
        meshTypes[mesh] = type;
        return mesh;
    }

    /// <summary>
    /// Files a box under its topic; the box shows only while Global shows its type.
    /// </summary>
    public void AddTopicMesh(int topic, GameObject mesh)
    {
        if (mesh == null)
        {
            return;
        }
        if (!topicMeshes.TryGetValue(topic, out List<GameObject> meshes))
        {
            meshes = new List<GameObject>();
            topicMeshes.Add(topic, meshes);
        }
        meshes.Add(mesh);
        if (meshTypes.TryGetValue(mesh, out int type))
        {
            mesh.SetActive(IsTypeShown(type));
        }
    }

    /// <summary>
    /// Hides all boxes of a topic and keeps them for reuse.
    /// </summary>
    public void ClearTopic(int topic)
    {
        if (!topicMeshes.TryGetValue(topic, out List<GameObject> meshes))
        {
            return;
        }
        foreach (GameObject mesh in meshes)
        {
            if (mesh == null)
            {
                continue;
            }
            mesh.SetActive(false);
            int type = meshTypes.TryGetValue(mesh, out int t) ? t : 0;
            if (!freeMeshes.TryGetValue(type, out Stack<GameObject> free))
            {
                free = new Stack<GameObject>();
                freeMeshes.Add(type, free);
            }
            free.Push(mesh);
        }
        meshes.Clear();
    }

    /// <summary>
    /// Global's per-type box switch (BBoxOn_Type0..10); other types always show.
    /// </summary>
    private static bool IsTypeShown(int type)
    {
        Global g = Global.Instance;
        if (g == null)
        {
            return true;
        }
        switch (type)
        {
            case 0: return g.BBoxOn_Type0;
            case 1: return g.BBoxOn_Type1;
            case 2: return g.BBoxOn_Type2;
            case 3: return g.BBoxOn_Type3;
            case 4: return g.BBoxOn_Type4;
            case 5: return g.BBoxOn_Type5;
            case 6: return g.BBoxOn_Type6;
            case 7: return g.BBoxOn_Type7;
            case 8: return g.BBoxOn_Type8;
            case 9: return g.BBoxOn_Type9;
            case 10: return g.BBoxOn_Type10;
            default: return true;
        }
    }
}
