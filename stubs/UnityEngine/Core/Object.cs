// Stand-in for Unity's UnityEngine.Object (engine not available here): names, Unity-style null for
// destroyed objects, Destroy (deferred to the end of the frame), DestroyImmediate, Instantiate (clones a
// GameObject hierarchy field by field), FindObjectOfType(s).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextInstanceId;

        internal int m_InstanceId = NewInstanceId();
        private string m_Name = "";
        internal bool m_Destroyed;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value ?? ""; }
        }

        public HideFlags hideFlags { get; set; }

        /// <summary>
        /// One counter for all objects hands out 1, 2, 3 and so on, unlike Unity, which gives
        /// objects made at run time negative instance ids.
        /// </summary>
        internal static int NewInstanceId() => Interlocked.Increment(ref s_NextInstanceId);

        public int GetInstanceID() => m_InstanceId;

        public override string ToString() => IsAlive(this) ? name + " (" + GetType().FullName + ")" : "null";

        public override int GetHashCode() => m_InstanceId;

        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            return other == null && !IsAlive(this);
        }

        internal static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o.m_Destroyed;

        // Unity-style null: a destroyed object compares equal to null.
        public static bool operator ==(Object x, Object y)
        {
            bool xAlive = IsAlive(x), yAlive = IsAlive(y);
            if (!xAlive || !yAlive) return !xAlive && !yAlive;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => IsAlive(exists);

        // ---- destruction ----

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);

        /// <summary>
        /// allowDestroyingAssets is ignored and the object goes to Engine.DestroyNow whatever the
        /// flag, unlike Unity, which refuses to destroy an asset unless the flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!IsAlive(obj)) return;
            Engine.DestroyNow(obj);
        }

        // Called when the object is destroyed (after the lifecycle messages). Engine types override it.
        internal virtual void OnObjectDestroyed() { }

        // ---- find ----

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);

        public static Object FindObjectOfType(Type type, bool includeInactive)
        {
            var all = Engine.FindObjects(type, includeInactive, true);
            return all.Count > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var all = Engine.FindObjects(typeof(T), includeInactive, false);
            var result = new T[all.Count];
            for (int i = 0; i < all.Count; i++) result[i] = (T)all[i];
            return result;
        }

        // ---- instantiate ----

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Clone(original, parent, true, position, rotation);

        private static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                // Plain asset-like objects (materials, meshes ...): a field-by-field copy.
                var copy = (Object)s_MemberwiseClone.Invoke(original, null);
                Cloner.ResetObjectCopy(copy, original);
                Cloner.CopyFields(original, copy, new Dictionary<Object, Object>(), original.GetType(), typeof(object));
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            GameObject clone = Cloner.CloneHierarchy(sourceGo, map);
            clone.name = sourceGo.name + "(Clone)";
            Transform t = clone.transform;
            if (position.HasValue)
            {
                t.SetParentInternal(parent, false);
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent != null)
            {
                if (worldSpace)
                {
                    Vector3 p = sourceGo.transform.position;
                    Quaternion r = sourceGo.transform.rotation;
                    t.SetParentInternal(parent, false);
                    t.position = p;
                    t.rotation = r;
                }
                else
                {
                    t.SetParentInternal(parent, false);
                }
            }
            else if (worldSpace)
            {
                t.localPosition = sourceGo.transform.position;
                t.localRotation = sourceGo.transform.rotation;
            }
            Engine.OnInstantiated(clone);
            return original is GameObject ? clone : map[original];
        }

        private static readonly MethodInfo s_MemberwiseClone =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
    }

    [Flags]
    public enum HideFlags
    {
        HideAndDontSave = 61
    }
}
