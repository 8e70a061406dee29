// Stand-in for Unity's UnityEngine.Mesh, MeshTopology and UnityEngine.Rendering.IndexFormat (engine
// not available here): vertex channels, sub-meshes with their topology, bounds and normals computed
// here. Channel sizes and index ranges are checked as Unity checks them (error logged, value ignored).
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum IndexFormat
    {
        UInt16 = 0,
        UInt32 = 1
    }
}

namespace UnityEngine
{
    public enum MeshTopology
    {
        Triangles = 0,
        Quads = 2,
        Lines = 3,
        Points = 5
    }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector4[] m_Tangents = new Vector4[0];
        private Color[] m_Colors = new Color[0];
        private readonly Vector2[][] m_UVs = { new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0] };
        private readonly List<int[]> m_Indices = new List<int[]> { new int[0] };
        private readonly List<MeshTopology> m_Topologies = new List<MeshTopology> { MeshTopology.Triangles };
        private IndexFormat m_IndexFormat = IndexFormat.UInt16;
        private Bounds m_Bounds;

        // The filter whose own instance this is (see MeshFilter.mesh).
        internal MeshFilter m_Owner;

        public Mesh() { }

        /// <summary>Stand-in only: true after MarkDynamic.</summary>
        public bool isDynamic { get; private set; }

        public int vertexCount => m_Vertices.Length;

        public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }

        public IndexFormat indexFormat
        {
            get => m_IndexFormat;
            set
            {
                if (value == IndexFormat.UInt16 && m_Vertices.Length > 65535)
                {
                    Debug.LogError("Mesh.indexFormat: the mesh has more than 65535 vertices, it needs IndexFormat.UInt32.");
                    return;
                }
                m_IndexFormat = value;
            }
        }

        public int subMeshCount
        {
            get => m_Indices.Count;
            set
            {
                if (value < 0) return;
                while (m_Indices.Count > value) { m_Indices.RemoveAt(m_Indices.Count - 1); m_Topologies.RemoveAt(m_Topologies.Count - 1); }
                while (m_Indices.Count < value) { m_Indices.Add(new int[0]); m_Topologies.Add(MeshTopology.Triangles); }
            }
        }

        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set => SetVerticesInternal(value ?? new Vector3[0]);
        }

        public Color[] colors
        {
            get => (Color[])m_Colors.Clone();
            set { if (CheckChannel(value, "colors")) m_Colors = Copy(value); }
        }

        public Vector2[] uv { get => GetUV(0); set => SetUV(0, value); }
        public Vector2[] uv2 { get => GetUV(1); set => SetUV(1, value); }
        public Vector2[] uv3 { get => GetUV(2); set => SetUV(2, value); }
        public Vector2[] uv4 { get => GetUV(3); set => SetUV(3, value); }

        private Vector2[] GetUV(int channel) => (Vector2[])m_UVs[channel].Clone();

        private void SetUV(int channel, Vector2[] value)
        {
            if (CheckChannel(value, channel == 0 ? "uv" : "uv" + (channel + 1))) m_UVs[channel] = Copy(value);
        }

        /// <summary>Every triangle index of every triangle sub-mesh. Setting makes one triangle sub-mesh.</summary>
        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                for (int i = 0; i < m_Indices.Count; i++)
                    if (m_Topologies[i] == MeshTopology.Triangles) all.AddRange(m_Indices[i]);
                return all.ToArray();
            }
            set
            {
                if (!CheckIndices(value ?? new int[0], MeshTopology.Triangles, 0)) return;
                subMeshCount = 1;
                m_Indices[0] = Copy(value ?? new int[0]);
                m_Topologies[0] = MeshTopology.Triangles;
                RecalculateBounds();
            }
        }

        private static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        private bool CheckChannel(Array value, string channel)
        {
            int n = value == null ? 0 : value.Length;
            if (n != 0 && n != m_Vertices.Length)
            {
                Debug.LogError("Mesh." + channel + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return false;
            }
            return true;
        }

        private bool CheckIndices(int[] indices, MeshTopology topology, int baseVertex)
        {
            int per = topology == MeshTopology.Triangles ? 3 : topology == MeshTopology.Quads ? 4 : topology == MeshTopology.Lines ? 2 : 1;
            if (indices.Length % per != 0)
            {
                Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of " + per + ".");
                return false;
            }
            foreach (int i in indices)
            {
                int v = i + baseVertex;
                if (v < 0 || v >= m_Vertices.Length)
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + indices.Length + ", VertexCount: " + m_Vertices.Length);
                    return false;
                }
            }
            return true;
        }

        private void SetVerticesInternal(Vector3[] value)
        {
            if (m_IndexFormat == IndexFormat.UInt16 && value.Length > 65535)
            {
                Debug.LogError("Mesh.vertices is too large. A mesh may not have more than 65535 vertices with IndexFormat.UInt16; set indexFormat to IndexFormat.UInt32.");
                return;
            }
            int n = value.Length;
            if (n != m_Vertices.Length)
            {
                // Other channels follow the new vertex count, as in Unity.
                if (m_Normals.Length != 0) Array.Resize(ref m_Normals, n);
                if (m_Tangents.Length != 0) Array.Resize(ref m_Tangents, n);
                if (m_Colors.Length != 0) Array.Resize(ref m_Colors, n);
                for (int c = 0; c < 4; c++) if (m_UVs[c].Length != 0) Array.Resize(ref m_UVs[c], n);
            }
            m_Vertices = Copy(value);
        }

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices?.ToArray();

        public void SetIndices(int[] indices, MeshTopology topology, int submesh) => SetIndices(indices, topology, submesh, true, 0);

        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds, int baseVertex = 0)
        {
            indices ??= new int[0];
            if (submesh < 0 || submesh >= m_Indices.Count)
            {
                Debug.LogError("Failed setting triangles. Submesh index is out of bounds.");
                return;
            }
            if (!CheckIndices(indices, topology, baseVertex)) return;
            int[] copy = new int[indices.Length];
            for (int i = 0; i < copy.Length; i++) copy[i] = indices[i] + baseVertex;
            m_Indices[submesh] = copy;
            m_Topologies[submesh] = topology;
            if (calculateBounds) RecalculateBounds();
        }

        public int[] GetIndices(int submesh) => Copy(m_Indices[submesh]);

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 lo = m_Vertices[0], hi = m_Vertices[0];
            for (int i = 1; i < m_Vertices.Length; i++)
            {
                lo = Vector3.Min(lo, m_Vertices[i]);
                hi = Vector3.Max(hi, m_Vertices[i]);
            }
            var b = new Bounds();
            b.SetMinMax(lo, hi);
            m_Bounds = b;
        }

        /// <summary>Area-weighted vertex normals from the triangle sub-meshes (front face clockwise, left-handed).</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            for (int s = 0; s < m_Indices.Count; s++)
            {
                if (m_Topologies[s] != MeshTopology.Triangles) continue;
                int[] t = m_Indices[s];
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    Vector3 a = m_Vertices[t[i]], b = m_Vertices[t[i + 1]], c = m_Vertices[t[i + 2]];
                    Vector3 f = Vector3.Cross(b - a, c - a);
                    n[t[i]] += f;
                    n[t[i + 1]] += f;
                    n[t[i + 2]] += f;
                }
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        /// <summary>
        /// Here this only sets isDynamic. In Unity it is a hint that the mesh will be updated
        /// often, so the engine can keep it in a dynamic buffer.
        /// </summary>
        public void MarkDynamic() { isDynamic = true; }

        public void Clear() => Clear(true);

        /// <summary>
        /// keepVertexLayout is ignored here: every channel, the sub-meshes and the bounds are reset
        /// either way. In Unity it decides whether the existing vertex attribute layout is kept.
        /// </summary>
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_Tangents = new Vector4[0];
            m_Colors = new Color[0];
            for (int c = 0; c < 4; c++) m_UVs[c] = new Vector2[0];
            m_Indices.Clear();
            m_Topologies.Clear();
            m_Indices.Add(new int[0]);
            m_Topologies.Add(MeshTopology.Triangles);
            m_Bounds = new Bounds();
        }

        /// <summary>A deep copy (what MeshFilter.mesh makes of a shared mesh).</summary>
        internal Mesh Duplicate()
        {
            var m = new Mesh { name = name };
            m.m_IndexFormat = m_IndexFormat;
            m.m_Vertices = Copy(m_Vertices);
            m.m_Normals = Copy(m_Normals);
            m.m_Tangents = Copy(m_Tangents);
            m.m_Colors = Copy(m_Colors);
            for (int c = 0; c < 4; c++) m.m_UVs[c] = Copy(m_UVs[c]);
            m.m_Indices.Clear();
            m.m_Topologies.Clear();
            for (int s = 0; s < m_Indices.Count; s++) { m.m_Indices.Add(Copy(m_Indices[s])); m.m_Topologies.Add(m_Topologies[s]); }
            m.m_Bounds = m_Bounds;
            m.isDynamic = isDynamic;
            return m;
        }
    }
}
