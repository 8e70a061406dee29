// Stand-in for Unity's coroutine types (engine not available here): Coroutine, YieldInstruction,
// WaitForSeconds (scaled game time), WaitForEndOfFrame
// and AsyncOperation. Engine.Frame resumes them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;

        // What the coroutine waits for before its next step.
        internal enum Wait { NextFrame, Seconds, EndOfFrame, Coroutine, Async }
        internal Wait m_Wait;
        internal float m_ResumeTime;
        internal Coroutine m_WaitFor;
        internal AsyncOperation m_WaitAsync;
        internal int m_LastStepFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_MethodName = methodName;
            m_Stack.Push(routine);
        }

        // Runs the coroutine until its next yield; returns false when it has finished.
        internal void Step()
        {
            m_LastStepFrame = Time.frameCount;
            while (!m_Done && m_Stack.Count > 0)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, m_Owner);
                    m_Done = true;
                    break;
                }
                if (!more)
                {
                    m_Stack.Pop();
                    continue;
                }
                object current = top.Current;
                switch (current)
                {
                    case null:
                        m_Wait = Wait.NextFrame;
                        return;
                    case WaitForSeconds w:
                        m_Wait = Wait.Seconds;
                        m_ResumeTime = Time.time + w.m_Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        m_Wait = Wait.EndOfFrame;
                        return;
                    case Coroutine c:
                        if (c.m_Done) continue;
                        m_Wait = Wait.Coroutine;
                        m_WaitFor = c;
                        return;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        m_Wait = Wait.Async;
                        m_WaitAsync = op;
                        return;
                    case IEnumerator nested:
                        // Nested routine: run it now, resume this one when it ends.
                        m_Stack.Push(nested);
                        continue;
                    default:
                        m_Wait = Wait.NextFrame;
                        return;
                }
            }
            m_Done = true;
        }

        // Whether the coroutine may take its next step in the normal (after Update) phase of this frame.
        internal bool ReadyInUpdatePhase()
        {
            if (m_LastStepFrame >= Time.frameCount) return false;
            switch (m_Wait)
            {
                case Wait.NextFrame: return true;
                case Wait.Seconds: return Time.time >= m_ResumeTime;
                case Wait.Coroutine: return m_WaitFor.m_Done;
                case Wait.Async: return m_WaitAsync.isDone;
                default: return false;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // Base of asynchronous operations (UnityWebRequestAsyncOperation ...). Whoever runs the work calls
    // SetDone (thread-safe); the completed event is raised on the main thread (at the next frame).
    public class AsyncOperation : YieldInstruction
    {
        private volatile bool m_IsDone;
        private float m_Progress;
        private Action<AsyncOperation> m_Completed;

        public bool isDone => m_IsDone;

        public float progress
        {
            get { return m_IsDone ? 1f : m_Progress; }
            internal set { m_Progress = value; }
        }

        internal void SetDone()
        {
            if (m_IsDone) return;
            m_IsDone = true;
            Action<AsyncOperation> handlers = m_Completed;
            m_Completed = null;
            if (handlers != null) Engine.RunOnMainThread(() => handlers(this));
        }
    }
}
