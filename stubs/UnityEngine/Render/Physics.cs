// Stand-in for Unity's UnityEngine.Physics, RaycastHit, Collider, BoxCollider, SphereCollider and
// MeshCollider (engine not available here): ray casts computed here against the enabled colliders of
// active GameObjects (boxes and spheres exactly, meshes triangle by triangle). No simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Answers ray queries without a physics scene: Raycast and RaycastAll go through Candidates,
    /// which keeps the enabled colliders of active GameObjects on the mask (triggers only while
    /// queriesHitTriggers is set). Each Collider.Raycast hands the ray to its subclass's
    /// RaycastLocal and builds the RaycastHit from the distance, normal, triangle and barycentric
    /// values it returns. Boxes are tested in local space through the inverse world matrix, spheres
    /// in world space with the radius scaled by the largest absolute lossy scale, and meshes
    /// triangle by triangle after their vertices are moved to world space.
    /// </summary>
    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        /// <summary>Index of the hit triangle for mesh colliders, otherwise -1.</summary>
        public int triangleIndex { get; set; }
        public Vector3 barycentricCoordinate { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static bool queriesHitTriggers { get; set; } = true;
        /// <summary>Off by default, as in Unity: mesh triangles seen from behind are not hit.</summary>
        public static bool queriesHitBackfaces { get; set; }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);

        /// <summary>Nearest hit along the ray within maxDistance on the layers in layerMask.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool found = false;
            foreach (Collider c in Candidates(layerMask))
            {
                if (c.Raycast(ray, out RaycastHit h, maxDistance) && (!found || h.distance < hitInfo.distance))
                {
                    hitInfo = h;
                    found = true;
                }
            }
            return found;
        }

        /// <summary>One hit per collider crossed (its nearest), nearest collider first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Candidates(layerMask))
                if (c.Raycast(ray, out RaycastHit h, maxDistance)) hits.Add(h);
            // Sorting puts the nearest collider first; Unity's RaycastAll returns its hits in no
            // guaranteed order, so code that takes element 0 as the nearest works here but may not
            // in Unity.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        private static IEnumerable<Collider> Candidates(int layerMask)
        {
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c == null || !c.enabled || c.gameObject == null || !c.gameObject.activeInHierarchy) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && !queriesHitTriggers) continue;
                yield return c;
            }
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The collider's local-to-world matrix, read from its transform.</summary>
        internal Matrix4x4 WorldMatrix()
        {
            Transform t = transform;
            if (t == null) return Matrix4x4.identity;
            Vector3 o = t.TransformPoint(Vector3.zero);
            Vector3 x = t.TransformPoint(Vector3.right) - o, y = t.TransformPoint(Vector3.up) - o, z = t.TransformPoint(Vector3.forward) - o;
            return new Matrix4x4(new Vector4(x.x, x.y, x.z, 0f), new Vector4(y.x, y.y, y.z, 0f), new Vector4(z.x, z.y, z.z, 0f), new Vector4(o.x, o.y, o.z, 1f));
        }

        /// <summary>World-space axis-aligned bounds.</summary>
        public abstract Bounds bounds { get; }

        /// <summary>Casts the ray against this collider only (layers ignored). A ray starting inside a box or sphere does not hit it.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!RaycastLocal(ray, maxDistance, out float distance, out Vector3 normal, out int triangle, out Vector3 bary)) return false;
            hitInfo = new RaycastHit
            {
                collider = this,
                distance = distance,
                point = ray.GetPoint(distance),
                normal = normal,
                triangleIndex = triangle,
                barycentricCoordinate = bary
            };
            return true;
        }

        internal abstract bool RaycastLocal(Ray ray, float maxDistance, out float distance, out Vector3 normal, out int triangle, out Vector3 bary);

        internal static Vector3 NormalToWorld(Matrix4x4 inverse, Vector3 n)
        {
            // (M^-1)^T n
            return new Vector3(
                inverse.m00 * n.x + inverse.m10 * n.y + inverse.m20 * n.z,
                inverse.m01 * n.x + inverse.m11 * n.y + inverse.m21 * n.z,
                inverse.m02 * n.x + inverse.m12 * n.y + inverse.m22 * n.z).normalized;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds => Renderer.TransformBounds(transform, new Bounds(center, size));

        internal override bool RaycastLocal(Ray ray, float maxDistance, out float distance, out Vector3 normal, out int triangle, out Vector3 bary)
        {
            distance = 0f; normal = Vector3.zero; triangle = -1; bary = Vector3.zero;
            Matrix4x4 inv = WorldMatrix().inverse;
            Vector3 o = inv.MultiplyPoint3x4(ray.origin), d = inv.MultiplyVector(ray.direction);
            Vector3 lo = center - size * 0.5f, hi = center + size * 0.5f;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                float s = -1f;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; s = 1f; }
                if (t1 > tMin) { tMin = t1; axis = i; sign = s; }
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            if (axis < 0 || tMin < 0f || tMin > maxDistance) return false;
            distance = tMin;
            Vector3 n = Vector3.zero;
            n[axis] = sign;
            normal = NormalToWorld(inv, n);
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        private float WorldRadius()
        {
            Vector3 s = transform != null ? transform.lossyScale : Vector3.one;
            return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
        }

        private Vector3 WorldCenter() => transform != null ? transform.TransformPoint(center) : center;

        public override Bounds bounds
        {
            get
            {
                float r = WorldRadius();
                return new Bounds(WorldCenter(), new Vector3(r, r, r) * 2f);
            }
        }

        internal override bool RaycastLocal(Ray ray, float maxDistance, out float distance, out Vector3 normal, out int triangle, out Vector3 bary)
        {
            distance = 0f; normal = Vector3.zero; triangle = -1; bary = Vector3.zero;
            Vector3 c = WorldCenter();
            float r = WorldRadius();
            Vector3 oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction);
            float cc = oc.sqrMagnitude - r * r;
            if (cc <= 0f) return false;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0f || t > maxDistance) return false;
            distance = t;
            normal = (ray.GetPoint(t) - c).normalized;
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        public override Bounds bounds =>
            sharedMesh != null ? Renderer.TransformBounds(transform, sharedMesh.bounds) : new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero);

        internal override bool RaycastLocal(Ray ray, float maxDistance, out float distance, out Vector3 normal, out int triangle, out Vector3 bary)
        {
            distance = 0f; normal = Vector3.zero; triangle = -1; bary = Vector3.zero;
            Mesh mesh = sharedMesh;
            if (mesh == null) return false;
            Vector3[] v = mesh.vertices;
            int[] tris = mesh.triangles;
            Matrix4x4 m = WorldMatrix();
            for (int i = 0; i < v.Length; i++) v[i] = m.MultiplyPoint3x4(v[i]);
            bool found = false;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = v[tris[i]], b = v[tris[i + 1]], c = v[tris[i + 2]];
                Vector3 e1 = b - a, e2 = c - a;
                Vector3 p = Vector3.Cross(ray.direction, e2);
                float det = Vector3.Dot(e1, p);
                // Front faces wind clockwise seen from the front: the face normal Cross(e1, e2) points at the viewer.
                bool back = det < 0f; // det = -Dot(direction, Cross(e1, e2))
                if (Math.Abs(det) < 1e-12f || (back && !Physics.queriesHitBackfaces)) continue;
                float inv = 1f / det;
                Vector3 s = ray.origin - a;
                float u = Vector3.Dot(s, p) * inv;
                if (u < 0f || u > 1f) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float w = Vector3.Dot(ray.direction, q) * inv;
                if (w < 0f || u + w > 1f) continue;
                float t = Vector3.Dot(e2, q) * inv;
                if (t < 0f || t > maxDistance || (found && t >= distance)) continue;
                found = true;
                distance = t;
                triangle = i / 3;
                bary = new Vector3(1f - u - w, u, w);
                Vector3 n = Vector3.Cross(e1, e2).normalized;
                normal = back ? -n : n;
            }
            return found;
        }
    }
}
