// Stand-in for Unity's UnityEngine.MonoBehaviour (engine not available here): coroutines, Invoke /
// InvokeRepeating / CancelInvoke / IsInvoking and print. The message methods (Awake, OnEnable, Start,
// Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit) are found by name and called by Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Lifecycle state kept by Engine.
        internal bool m_Awoken;
        internal bool m_Live;       // OnEnable sent, OnDisable not yet
        internal bool m_Started;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public bool useGUILayout { get; set; } = true;

        public static void print(object message) => Debug.Log(message);

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            return Begin(routine, null);
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = m.Invoke(this, value == null ? null : new[] { value }) as IEnumerator;
            if (routine == null) return null;
            return Begin(routine, methodName);
        }

        private Coroutine Begin(IEnumerator routine, string methodName)
        {
            if (m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine, methodName);
            m_Coroutines.Add(co);
            Engine.AddCoroutine(co);
            co.Step();
            if (co.m_Done) m_Coroutines.Remove(co);
            return co;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) return;
            foreach (Coroutine co in m_Coroutines.ToArray())
            {
                if (co.m_Routine == routine) Stop(co);
            }
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            if (m_Coroutines.Contains(routine)) Stop(routine);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in m_Coroutines.ToArray())
            {
                if (co.m_MethodName == methodName) Stop(co);
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in m_Coroutines.ToArray()) Stop(co);
        }

        private void Stop(Coroutine co)
        {
            co.m_Done = true;
            m_Coroutines.Remove(co);
        }

        // ---- Invoke ----

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.AddInvoke(this, methodName, time, repeatRate);

        public void CancelInvoke() => Engine.CancelInvoke(this, null);

        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);

        public bool IsInvoking() => Engine.IsInvoking(this, null);

        public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);
    }
}
