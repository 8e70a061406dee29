// Stand-in only (Unity has no such class): the frame runner that does the Unity player's part. The host
// and the tests call it; the program's code never does.
//
//   Engine.Reset()                 unload the scene (OnDisable, OnDestroy), forget it and the static state (Time, Input,
//                                  PlayerPrefs cache, Application/Screen/Cursor/QualitySettings values,
//                                  Application.logMessageReceived handlers, the persistentDataPath override);
//                                  other stand-ins hook their own static state on Engine.Resetting.
//   Engine.Activate()              the built scene becomes live: Awake then OnEnable on every MonoBehaviour of
//                                  every active GameObject, in hierarchy order (roots in order, depth first).
//                                  Before Activate, new GameObject/AddComponent call nothing (fields are wired
//                                  first, as in Unity); after it, AddComponent/Instantiate/SetActive(true) call
//                                  Awake/OnEnable at once. An inactive object's Awake runs when first activated.
//   Engine.Frame(float dt = 1/60)  one frame: advances Time (time += dt * timeScale), then the main-thread
//                                  queue, Start (first time, for every enabled behaviour not yet started),
//                                  Update, coroutines (yield null, WaitForSeconds, nested, Coroutine,
//                                  AsyncOperation), LateUpdate, WaitForEndOfFrame
//                                  coroutines, deferred Destroy (OnDisable, OnDestroy). After Application.Quit
//                                  the frame ends with OnApplicationQuit on the behaviours of active objects,
//                                  and the scene is destroyed (OnDisable, OnDestroy).
//   Engine.RunOnMainThread(Action) thread-safe queue drained at the start of each Frame.
//   Engine.QuitRequested           set by Application.Quit().
//   Engine.Resetting               event raised by Reset (other stand-ins clear their statics there).
//
// Prefabs: Unity keeps prefabs outside the scene. Here a prefab is an ordinary GameObject (active itself)
// kept under an inactive holder GameObject: it gets no messages and is not found by Find/FindObjectOfType,
// and Instantiate(prefab, ...) gives an active clone.
// Exceptions thrown by message methods and coroutines are logged (Debug.LogException) and the
// frame goes on, as in Unity; tests see them through Application.logMessageReceived.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<Transform> Roots = new List<Transform>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly ConcurrentQueue<Action> s_MainThread = new ConcurrentQueue<Action>();
        private static bool s_Active;
        private static bool s_QuitDone;
        private static volatile bool s_QuitRequested;

        public static bool QuitRequested
        {
            get { return s_QuitRequested; }
            internal set { s_QuitRequested = value; }
        }

        public static event Action Resetting;

        public static void Reset()
        {
            // The old scene is unloaded first (OnDisable, OnDestroy), as Unity does on a scene load.
            foreach (Transform root in Roots.ToArray())
            {
                if (Object.IsAlive(root)) DestroyNow(root.gameObject);
            }
            Roots.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_DestroyQueue.Clear();
            while (s_MainThread.TryDequeue(out _)) { }
            s_Active = false;
            s_QuitDone = false;
            s_QuitRequested = false;
            Time.Reset();
            Input.Reset();
            Application.Reset();
            Debug.Reset();
            PlayerPrefs.Reset();
            Screen.Reset();
            Cursor.Reset();
            QualitySettings.Reset();
            Resetting?.Invoke();
        }

        public static void Activate()
        {
            s_Active = true;
            foreach (Transform root in Roots.ToArray()) RefreshHierarchy(root.gameObject);
        }

        public static void RunOnMainThread(Action action)
        {
            if (action != null) s_MainThread.Enqueue(action);
        }

        public static void Frame(float dt = 1f / 60f)
        {
            Time.BeginFrame(dt);
            Input.BeginFrame();

            int queued = s_MainThread.Count;
            for (int i = 0; i < queued && s_MainThread.TryDequeue(out Action a); i++)
            {
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }

            // Start: before the first Update of every enabled behaviour (also those enabled by a Start).
            for (int pass = 0; pass < 16; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                {
                    if (mb.m_Live && !mb.m_Started && !mb.m_Destroyed)
                    {
                        any = true;
                        mb.m_Started = true;
                        object r = Messages.Send(mb, "Start");
                        if (r is IEnumerator routine && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
                    }
                }
                if (!any) break;
            }

            SendToLive("Update");

            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (Runnable(co) && co.ReadyInUpdatePhase()) co.Step();
            }
            PruneCoroutines();

            SendToLive("LateUpdate");

            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (Runnable(co) && co.m_Wait == Coroutine.Wait.EndOfFrame && co.m_LastStepFrame <= Time.frameCount) co.Step();
            }
            PruneCoroutines();

            for (int pass = 0; pass < 16; pass++)
            {
                var due = new List<Object>();
                for (int i = s_DestroyQueue.Count - 1; i >= 0; i--)
                {
                    if (s_DestroyQueue[i].Value <= Time.time)
                    {
                        due.Insert(0, s_DestroyQueue[i].Key);
                        s_DestroyQueue.RemoveAt(i);
                    }
                }
                if (due.Count == 0) break;
                foreach (Object o in due)
                {
                    if (Object.IsAlive(o)) DestroyNow(o);
                }
            }

            if (s_QuitRequested && !s_QuitDone)
            {
                s_QuitDone = true;
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                {
                    if (!mb.m_Destroyed && mb.m_Awoken && mb.gameObject.activeInHierarchy) Messages.Send(mb, "OnApplicationQuit");
                }
                foreach (Transform root in Roots.ToArray())
                {
                    if (Object.IsAlive(root)) DestroyNow(root.gameObject);
                }
            }

            Input.EndFrame();
        }

        private static void SendToLive(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Live && mb.m_Started && !mb.m_Destroyed) Messages.Send(mb, message);
            }
        }

        private static bool Runnable(Coroutine co)
        {
            if (co.m_Done) return false;
            MonoBehaviour owner = co.m_Owner;
            if (owner.m_Destroyed || !owner.gameObject.activeInHierarchy)
            {
                co.m_Done = true;
                return false;
            }
            return true;
        }

        private static void PruneCoroutines()
        {
            for (int i = s_Coroutines.Count - 1; i >= 0; i--)
            {
                Coroutine co = s_Coroutines[i];
                if (co.m_Done)
                {
                    s_Coroutines.RemoveAt(i);
                    co.m_Owner.m_Coroutines.Remove(co);
                }
            }
        }

        // ---- registry ----

        internal static void AddRoot(Transform t) => Roots.Add(t);

        internal static void RemoveRoot(Transform t) => Roots.Remove(t);

        internal static void AddCoroutine(Coroutine co) => s_Coroutines.Add(co);

        // Every GameObject of the scene, in hierarchy order.
        internal static List<GameObject> AllGameObjects()
        {
            var list = new List<GameObject>();
            foreach (Transform root in Roots.ToArray()) Collect(root, list);
            return list;
        }

        private static void Collect(Transform t, List<GameObject> list)
        {
            if (t.m_Destroyed) return;
            list.Add(t.gameObject);
            foreach (Transform c in t.m_Children.ToArray()) Collect(c, list);
        }

        internal static List<Object> FindObjects(Type type, bool includeInactive, bool firstOnly)
        {
            var result = new List<Object>();
            foreach (GameObject go in AllGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go))
                {
                    result.Add(go);
                }
                else
                {
                    foreach (Component c in go.m_Components)
                    {
                        if (!c.m_Destroyed && type.IsInstanceOfType(c)) result.Add(c);
                    }
                }
                if (firstOnly && result.Count > 0) break;
            }
            return result;
        }

        internal static GameObject FindGameObject(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (GameObject go in AllGameObjects())
                {
                    if (go.name == name && go.activeInHierarchy) return go;
                }
                return null;
            }
            bool rooted = name[0] == '/';
            string path = rooted ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? "" : path.Substring(slash + 1);
            foreach (GameObject go in AllGameObjects())
            {
                if (go.name != first || (rooted && go.transform.parent != null)) continue;
                Transform t = go.transform.Find(rest);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        // ---- components and lifecycle ----

        internal static Component CreateComponent(GameObject go, Type type)
        {
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, Type.EmptyTypes, null);
            if (ctor == null) throw new ArgumentException(type + " has no parameterless constructor");
            var c = (Component)RuntimeHelpers.GetUninitializedObject(type);
            c.m_GameObject = go; // set before the constructor runs, so field initializers may use it
            try
            {
                ctor.Invoke(c, null);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
            return c;
        }

        internal static void OnComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb) RefreshBehaviour(mb);
        }

        internal static void OnInstantiated(GameObject clone) => RefreshHierarchy(clone);

        internal static void UpgradeToRectTransform(GameObject go)
        {
            Transform old = go.transform;
            var rt = (RectTransform)CreateComponent(go, typeof(RectTransform));
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            List<Transform> siblings = old.m_Parent != null ? old.m_Parent.m_Children : Roots;
            siblings[siblings.IndexOf(old)] = rt;
            foreach (Transform c in old.m_Children)
            {
                c.m_Parent = rt;
                rt.m_Children.Add(c);
            }
            old.m_Children.Clear();
            go.m_Components[0] = rt;
            old.m_Destroyed = true;
        }

        internal static void RefreshHierarchy(GameObject go)
        {
            if (!s_Active) return;
            var list = new List<GameObject>();
            Collect(go.transform, list);
            foreach (GameObject g in list)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb) RefreshBehaviour(mb);
                }
            }
        }

        // Brings one behaviour's Awake/OnEnable/OnDisable state in line with its object's state.
        internal static void RefreshBehaviour(MonoBehaviour mb)
        {
            if (!s_Active || mb.m_Destroyed || mb.m_GameObject == null) return;
            GameObject go = mb.m_GameObject;
            bool goActive = go.activeInHierarchy;
            if (goActive && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.Send(mb, "Awake");
                if (mb.m_Destroyed) return;
                goActive = go.activeInHierarchy;
            }
            bool live = goActive && mb.m_Enabled && mb.m_Awoken;
            if (live && !mb.m_Live)
            {
                mb.m_Live = true;
                Messages.Send(mb, "OnEnable");
            }
            else if (!live && mb.m_Live)
            {
                mb.m_Live = false;
                Messages.Send(mb, "OnDisable");
            }
            if (!go.activeInHierarchy) mb.StopAllCoroutines();
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float t) =>
            s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, t)));

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t:
                    if (t.gameObject != null && !t.gameObject.m_Destroyed)
                        Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb) Shutdown(mb);
                    c.m_Destroyed = true;
                    c.m_GameObject?.m_Components.Remove(c);
                    c.OnObjectDestroyed();
                    break;
                default:
                    obj.m_Destroyed = true;
                    obj.OnObjectDestroyed();
                    break;
            }
        }

        private static void Shutdown(MonoBehaviour mb)
        {
            if (mb.m_Live)
            {
                mb.m_Live = false;
                Messages.Send(mb, "OnDisable");
            }
            mb.StopAllCoroutines();
            if (mb.m_Awoken && !mb.m_Destroyed) Messages.Send(mb, "OnDestroy");
            s_Behaviours.Remove(mb);
        }

        private static void DestroyGameObject(GameObject go)
        {
            var list = new List<GameObject>();
            Collect(go.transform, list);
            foreach (GameObject g in list)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.m_Live)
                    {
                        mb.m_Live = false;
                        Messages.Send(mb, "OnDisable");
                    }
                }
            }
            foreach (GameObject g in list)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb) Shutdown(mb);
                    c.m_Destroyed = true;
                    c.OnObjectDestroyed();
                }
                g.m_Destroyed = true;
                g.OnObjectDestroyed();
            }
            Transform t = go.transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            else Roots.Remove(t);
        }
    }

    // Finds message methods by name (private and inherited included) and calls them.
    internal static class Messages
    {
        private static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> s_Cache =
            new ConcurrentDictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            return s_Cache.GetOrAdd((type, name, parameterCount), key =>
            {
                for (Type t = key.Item1; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == key.Item2 && m.GetParameters().Length == key.Item3 && !m.ContainsGenericParameters) return m;
                    }
                }
                return null;
            });
        }

        // Sends a lifecycle message if the behaviour has it; returns what it returned.
        internal static object Send(MonoBehaviour target, string message)
        {
            MethodInfo m = FindMethod(target.GetType(), message, 0);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
                return null;
            }
        }
    }
}
