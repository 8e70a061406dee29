// Stand-in for Unity's UnityEngine.MonoBehaviour (engine not available here): coroutines
// and print. The message methods (Awake, OnEnable, Start,
// Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit) are found by name and called by Engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Lifecycle state kept by Engine.
        internal bool m_Awoken;
        internal bool m_Live;       // OnEnable sent, OnDisable not yet
        internal bool m_Started;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public static void print(object message) => Debug.Log(message);

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            return Begin(routine, null);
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

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            if (m_Coroutines.Contains(routine)) Stop(routine);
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
    }
}
