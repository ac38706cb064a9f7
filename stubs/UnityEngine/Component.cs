// Part of the plain stand-in for the Unity engine: Component, Behaviour, MonoBehaviour and message dispatch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public class Component : Object
{
    internal GameObject m_GameObject;

    public GameObject gameObject => m_GameObject;
    public Transform transform => m_GameObject?.m_Transform;
    public override string name { get => m_GameObject?.name; set => m_GameObject.name = value; }

    public T GetComponent<T>() => m_GameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
    public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();

    internal static Component Create(Type type, GameObject go)
    {
        var c = (Component)Activator.CreateInstance(type, true);
        c.m_GameObject = go;
        go.m_Components.Add(c);
        if (c is MonoBehaviour mb) Scene.s_Behaviours.Add(mb);
        return c;
    }
}

public class Behaviour : Component
{
    /// <summary>
    /// enabled is a plain field in this stub, so changing it sends no OnEnable or OnDisable, unlike
    /// Unity, where it is a property that does.
    /// </summary>
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool m_Awoken, m_Started;

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (routine == null) throw new ArgumentNullException(nameof(routine));
        if (!m_GameObject.activeInHierarchy)
        {
            Console.WriteLine("[Error] Coroutine couldn't be started because the game object '" + name + "' is inactive!");
            return null;
        }
        var c = new Coroutine(this, routine);
        Scene.s_Coroutines.Add(c);
        c.Advance();
        return c;
    }
    public void StopAllCoroutines()
    {
        foreach (var c in Scene.s_Coroutines) if (ReferenceEquals(c.m_Owner, this)) c.m_Done = true;
    }

    internal void Activate()
    {
        // Only Awake is sent here; Unity would follow it with OnEnable for an enabled behaviour.
        if (!m_Destroyed && !m_Awoken) { m_Awoken = true; Send("Awake"); }
    }

    // Messages are found by name on the concrete type (any access); only OnApplicationPause takes an argument.
    static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new();

    internal void Send(string message, object arg = null)
    {
        var key = (GetType(), message);
        if (!s_Messages.TryGetValue(key, out var m))
        {
            var args = message == "OnApplicationPause" ? new[] { typeof(bool) } : Type.EmptyTypes;
            for (var t = key.Item1; t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
            s_Messages[key] = m;
        }
        m?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
    }
}
