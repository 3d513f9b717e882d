// Stand-in for UnityEngine.Coroutine and the yield instructions: a routine stepped by the host's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A coroutine resumes only when the host steps it, never in the frame it yielded in. Any
    /// yielded value other than a Coroutine, AsyncOperation or IEnumerator waits one frame.
    /// </summary>
    public class YieldInstruction { }

    /// <summary>
    /// A running routine: a stack of nested IEnumerators. It waits one frame on yield null, until done on a
    /// Coroutine or AsyncOperation, and runs a yielded IEnumerator (a CustomYieldInstruction too) at once.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        Func<bool> m_Wait;
        int m_YieldFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Root = routine;
            m_Stack.Push(routine);
        }

        internal bool Ready => !m_Done && Time.frameCount > m_YieldFrame && (m_Wait == null || m_Wait());

        internal void Step()
        {
            while (!m_Done)
            {
                if (m_Stack.Count == 0)
                {
                    m_Done = true;
                    return;
                }
                IEnumerator top = m_Stack.Peek();
                try
                {
                    if (!top.MoveNext())
                    {
                        m_Stack.Pop();
                        continue;
                    }
                }
                catch (Exception e)
                {
                    m_Done = true;
                    Debug.LogException(e);
                    return;
                }
                m_YieldFrame = Time.frameCount;
                switch (top.Current)
                {
                    case IEnumerator nested:
                        m_Stack.Push(nested);
                        continue;
                    case Coroutine c:
                        m_Wait = () => c.m_Done;
                        return;
                    case AsyncOperation op:
                        m_Wait = () => op.isDone;
                        return;
                    default:
                        m_Wait = null;
                        return;
                }
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> m_IsDone = () => true;

        public bool isDone => m_IsDone();
        /// <summary>
        /// Unity reports intermediate progress while an operation runs; this stub gives 0 until
        /// done, then 1.
        /// </summary>
        public float progress => isDone ? 1 : 0;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public static class Time
    {
        public static int frameCount { get; internal set; }
    }
}
