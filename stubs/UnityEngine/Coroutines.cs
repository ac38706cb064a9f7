// Part of the plain stand-in for the Unity engine: coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public sealed class WaitForSeconds
{
    internal readonly float m_Seconds;
    public WaitForSeconds(float seconds) { m_Seconds = seconds; }
}

// Runs as a nested enumerator: waits a frame at a time until the predicate holds.
public sealed class WaitUntil : IEnumerator
{
    readonly Func<bool> m_Predicate;
    public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
    object IEnumerator.Current => null;
    bool IEnumerator.MoveNext() => !m_Predicate();
    void IEnumerator.Reset() { }
}

// A running coroutine: a stack of enumerators (nested IEnumerators run inside their parent).
public sealed class Coroutine
{
    internal readonly MonoBehaviour m_Owner;
    readonly Stack<IEnumerator> m_Stack = new();
    int m_YieldFrame;
    float m_Seconds, m_Elapsed;
    internal bool m_Done;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine)
    {
        m_Owner = owner;
        m_Stack.Push(routine);
    }

    // Called once per frame (coroutine phase): is this coroutine ready to continue?
    internal bool IsDue()
    {
        if (m_Done || Time.frameCount <= m_YieldFrame) return false;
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
            if (m_Owner.m_Destroyed || m_Stack.Count == 0) { m_Done = true; return; }
            var top = m_Stack.Peek();
            bool more;
            try { more = top.MoveNext(); }
            catch { m_Done = true; throw; }
            if (!more) { m_Stack.Pop(); continue; }
            m_YieldFrame = Time.frameCount;
            switch (top.Current)
            {
                case IEnumerator nested:
                    m_Stack.Push(nested);
                    continue;
                case WaitForSeconds wait:
                    m_Seconds = wait.m_Seconds;
                    m_Elapsed = 0;
                    return;
                default:
                    return;   // null and anything else: next frame
            }
        }
    }
}
