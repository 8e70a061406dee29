// Stand-in for Unity's UnityEngine.MeshFilter, Renderer, MeshRenderer (engine not
// available here): they hold their mesh, materials and settings; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        private Mesh m_Mesh;

        public Mesh sharedMesh
        {
            get => m_Mesh;
            set => m_Mesh = value;
        }

        /// <summary>
        /// This filter's own mesh: a mesh it does not own yet is copied on first access (Unity's
        /// instancing), a missing one is created. Assigning makes the given mesh this filter's own.
        /// </summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) m_Mesh = new Mesh { m_Owner = this };
                else if (!ReferenceEquals(m_Mesh.m_Owner, this))
                {
                    m_Mesh = m_Mesh.Duplicate();
                    m_Mesh.name += " Instance";
                    m_Mesh.m_Owner = this;
                }
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                if (value != null) value.m_Owner = this;
            }
        }
    }

    public class Renderer : Component
    {
        // Never changed in place (a copied component may share the array): always replaced.
        private Material[] m_Materials = new Material[0];

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set => SetFirst(value, false);
        }

        /// <summary>This renderer's own copy of its first material (made on first access), as in Unity.</summary>
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0 || m_Materials[0] == null) return null;
                Own(0);
                return m_Materials[0];
            }
            set => SetFirst(value, true);
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
        }

        /// <summary>This renderer's own copies of all its materials (made on first access).</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) if (m_Materials[i] != null) Own(i);
                return (Material[])m_Materials.Clone();
            }
            set
            {
                m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
                foreach (Material m in m_Materials) if (m != null) m.m_Owner = this;
            }
        }

        private void SetFirst(Material m, bool owned)
        {
            var a = m_Materials.Length == 0 ? new Material[1] : (Material[])m_Materials.Clone();
            a[0] = m;
            m_Materials = a;
            if (owned && m != null) m.m_Owner = this;
        }

        private void Own(int i)
        {
            Material src = m_Materials[i];
            if (ReferenceEquals(src.m_Owner, this)) return;
            var a = (Material[])m_Materials.Clone();
            a[i] = new Material(src) { name = src.name + " (Instance)", m_Owner = this };
            m_Materials = a;
        }

        /// <summary>World-space axis-aligned bounds.</summary>
        public virtual Bounds bounds
        {
            get
            {
                Vector3 p = transform != null ? transform.position : Vector3.zero;
                return new Bounds(p, Vector3.zero);
            }
        }

        internal static Bounds TransformBounds(Transform t, Bounds local)
        {
            Vector3 c = local.center, e = local.extents;
            Vector3 lo = Vector3.positiveInfinity, hi = Vector3.negativeInfinity;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3(c.x + ((i & 1) != 0 ? e.x : -e.x), c.y + ((i & 2) != 0 ? e.y : -e.y), c.z + ((i & 4) != 0 ? e.z : -e.z));
                Vector3 w = t != null ? t.TransformPoint(corner) : corner;
                lo = Vector3.Min(lo, w);
                hi = Vector3.Max(hi, w);
            }
            var b = new Bounds();
            b.SetMinMax(lo, hi);
            return b;
        }
    }

    public class MeshRenderer : Renderer
    {
        public override Bounds bounds
        {
            get
            {
                MeshFilter f = gameObject != null ? gameObject.GetComponent<MeshFilter>() : null;
                Mesh m = f != null ? f.sharedMesh : null;
                return m != null ? TransformBounds(transform, m.bounds) : base.bounds;
            }
        }
    }
}
