// Part of the plain stand-in for the Unity engine: coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    // A running coroutine: a stack of enumerators (nested IEnumerators run inside their parent).
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        readonly Stack<IEnumerator> m_Stack = new();
        readonly List<Coroutine> m_Waiters = new();
        Coroutine m_WaitingFor;
        int m_YieldFrame;
        float m_Seconds, m_Elapsed;
        internal bool m_Done, m_Finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Root = routine;
            m_Stack.Push(routine);
        }

        internal void Stop() { m_Done = true; m_WaitingFor = null; }

        // Called once per frame (coroutine phase): is this coroutine ready to continue?
        internal bool IsDue()
        {
            if (m_Done || m_WaitingFor != null || Time.frameCount <= m_YieldFrame) return false;
            if (m_Seconds > 0)
            {
                m_Elapsed += Time.deltaTime;
                if (m_Elapsed + 1e-5f < m_Seconds) return false;
                m_Seconds = 0;
            }
            return true;
        }

        internal void Advance()
        {
            while (!m_Done)
            {
                if (m_Owner.m_Destroyed) { Stop(); return; }
                if (m_Stack.Count == 0) { Finish(); return; }
                var top = m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch { Stop(); throw; }
                if (!more) { m_Stack.Pop(); continue; }
                object yielded = top.Current;
                m_YieldFrame = Time.frameCount;
                switch (yielded)
                {
                    case IEnumerator nested:
                        m_Stack.Push(nested);
                        continue;
                    case Coroutine other:
                        if (other.m_Finished) continue;
                        m_WaitingFor = other;
                        other.m_Waiters.Add(this);
                        return;
                    case WaitForSeconds wait:
                        m_Seconds = wait.m_Seconds;
                        m_Elapsed = 0;
                        return;
                    default:
                        return;   // null and anything else: next frame
                }
            }
        }

        void Finish()
        {
            m_Done = m_Finished = true;
            foreach (var waiter in m_Waiters.ToArray())
            {
                if (!ReferenceEquals(waiter.m_WaitingFor, this)) continue;
                waiter.m_WaitingFor = null;
                waiter.Advance();
            }
            m_Waiters.Clear();
        }
    }
}
