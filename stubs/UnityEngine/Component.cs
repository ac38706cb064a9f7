// Part of the plain stand-in for the Unity engine: Component, Behaviour, MonoBehaviour and message dispatch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;
        public override string name { get => m_GameObject?.name; set => m_GameObject.name = value; }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();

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
        internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && mb.m_Awoken && !m_Destroyed && m_GameObject.isLive)
                    mb.Send(value ? Messages.OnEnable : Messages.OnDisable);
            }
        }
        public bool isActiveAndEnabled => m_Enabled && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (!m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Scene.s_Coroutines.Add(c);
            c.Advance();
            return c;
        }
        public void StopCoroutine(Coroutine routine) { if (routine is not null && ReferenceEquals(routine.m_Owner, this)) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in Scene.s_Coroutines) if (ReferenceEquals(c.m_Owner, this) && ReferenceEquals(c.m_Root, routine)) c.Stop();
        }
        public void StopAllCoroutines()
        {
            foreach (var c in Scene.s_Coroutines) if (ReferenceEquals(c.m_Owner, this)) c.Stop();
        }

        internal void Activate()
        {
            if (m_Destroyed) return;
            if (!m_Awoken) { m_Awoken = true; Send(Messages.Awake); }
            if (m_Enabled && !m_Destroyed && m_GameObject.isLive) Send(Messages.OnEnable);
        }

        internal object Send(string message, object arg = null)
        {
            var m = Messages.Find(GetType(), message);
            if (m == null) return null;
            var result = m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
            if (message == Messages.Start && result is IEnumerator routine) StartCoroutine(routine);
            return result;
        }
    }

    internal static class Messages
    {
        public const string Awake = "Awake", Start = "Start", Update = "Update", OnDestroy = "OnDestroy", OnEnable = "OnEnable",
            OnDisable = "OnDisable", OnApplicationPause = "OnApplicationPause", OnApplicationQuit = "OnApplicationQuit";

        static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new();

        public static MethodInfo Find(Type type, string message)
        {
            if (s_Cache.TryGetValue((type, message), out var cached)) return cached;
            var args = message == OnApplicationPause ? new[] { typeof(bool) } : Type.EmptyTypes;
            MethodInfo found = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
            return s_Cache[(type, message)] = found;
        }
    }
}
