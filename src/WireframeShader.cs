using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws the edges of its object's mesh as a separate line mesh (the wireframe object) with the
/// wireframe material. The wireframe object is made a sibling of this object, not a child, so that
/// code walking this object's children (ElectronicFenceGenerator walks the fence drawer's children
/// as fence points) never sees it; it copies this object's local pose when baked.
/// When the object has no triangles yet (ElectronicFenceGenerator.UseMeshBasePlane off), the outline
/// of its ElectronicFenceDrawer's vertices is drawn instead.
/// </summary>
public class WireframeShader : MonoBehaviour
{
    public Material wireframeMaterial;
    /// <summary>
    /// The object that shows the wireframe; made by StartFunction.
    /// </summary>
    public GameObject wireframeObject;

    private Mesh wireframeMesh;

    private void Start()
    {
        StartFunction();
    }

    /// <summary>
    /// Makes the wireframe object once (later calls do nothing).
    /// </summary>
    public void StartFunction()
    {
        if (wireframeObject != null)
        {
            return;
        }
        wireframeObject = new GameObject(gameObject.name + "_Wireframe");
        wireframeObject.layer = gameObject.layer;
        wireframeObject.transform.SetParent(transform.parent, false);
        CopyPose();

        wireframeMesh = new Mesh();
        wireframeMesh.name = wireframeObject.name;
        wireframeObject.AddComponent<MeshFilter>().sharedMesh = wireframeMesh;
        MeshRenderer meshRenderer = wireframeObject.AddComponent<MeshRenderer>();
        if (wireframeMaterial != null)
        {
            meshRenderer.sharedMaterial = wireframeMaterial;
        }
    }

    private void CopyPose()
    {
        wireframeObject.transform.localPosition = transform.localPosition;
        wireframeObject.transform.localRotation = transform.localRotation;
        wireframeObject.transform.localScale = transform.localScale;
    }

    /// <summary>
    /// Rebuilds the wireframe from the object's current mesh: every triangle edge once, as lines.
    /// </summary>
    public void bakeMesh()
    {
        StartFunction();
        CopyPose();

        Vector3[] vertices;
        List<int> lines = new List<int>();
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        Mesh source = meshFilter != null ? meshFilter.sharedMesh : null;
        int[] triangles = source != null ? source.triangles : null;

        if (triangles != null && triangles.Length >= 3)
        {
            vertices = source.vertices;
            HashSet<long> seen = new HashSet<long>();
            for (int t = 0; t + 2 < triangles.Length; t += 3)
            {
                AddEdge(lines, seen, triangles[t], triangles[t + 1]);
                AddEdge(lines, seen, triangles[t + 1], triangles[t + 2]);
                AddEdge(lines, seen, triangles[t + 2], triangles[t]);
            }
        }
        else
        {
            // No filled mesh: the closed outline of the drawer's points.
            ElectronicFenceDrawer drawer = GetComponent<ElectronicFenceDrawer>();
            int n = drawer != null && drawer.vertices != null ? drawer.vertices.Count : 0;
            vertices = new Vector3[n];
            for (int i = 0; i < n; i++)
            {
                vertices[i] = drawer.vertices[i] != null ? drawer.vertices[i].localPosition : Vector3.zero;
            }
            for (int i = 0; n >= 2 && i < n; i++)
            {
                lines.Add(i);
                lines.Add((i + 1) % n);
            }
        }

        wireframeMesh.Clear();
        wireframeMesh.vertices = vertices;
        wireframeMesh.SetIndices(lines.ToArray(), MeshTopology.Lines, 0);
    }

    private static void AddEdge(List<int> lines, HashSet<long> seen, int a, int b)
    {
        long key = a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;
        if (seen.Add(key))
        {
            lines.Add(a);
            lines.Add(b);
        }
    }

    private void OnDestroy()
    {
        if (wireframeObject != null)
        {
            Destroy(wireframeObject);
        }
    }
}
