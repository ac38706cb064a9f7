// Part of the plain stand-in for the Unity engine: GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new();
        internal readonly RectTransform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_PrefabRoot;   // true on the root of an asset hierarchy (not in the scene)

        public GameObject() : this("New Game Object", false) { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool prefab)
        {
            m_Name = name ?? "";
            m_PrefabRoot = prefab;
            m_Transform = new RectTransform { m_GameObject = this };
            m_Components.Add(m_Transform);
            Scene.s_Objects.Add(this);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t is not null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }
        internal bool inScene
        {
            get
            {
                Transform t = m_Transform;
                while (t.m_Parent is not null) t = t.m_Parent;
                return !t.m_GameObject.m_PrefabRoot;
            }
        }
        internal bool isLive => !m_Destroyed && inScene && activeInHierarchy;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = isLive;
            m_ActiveSelf = value;
            bool now = isLive;
            if (was != now) Scene.SetLive(this, now);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return m_Transform;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
                throw new ArgumentException("AddComponent: " + type + " is not a concrete Component type");
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in req.m_Types)
                    if (t != null && GetComponent(t) is null) AddComponent(t);
            var c = Component.Create(type, this);
            if (c is MonoBehaviour mb && isLive) mb.Activate();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in m_Components) if (c is T t) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            foreach (var c in m_Components) if (c is T t) return t;
            foreach (var child in m_Transform.m_Children)
            {
                var found = child.m_GameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(this, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            foreach (var c in go.m_Components) if (c is T t) list.Add(t);
            foreach (var child in go.m_Transform.m_Children)
                if (includeInactive || child.m_GameObject.m_ActiveSelf) Collect(child.m_GameObject, list, includeInactive);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t is not null; t = t.m_Parent)
            {
                var found = t.m_GameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public static GameObject Find(string name)
        {
            foreach (var go in Scene.s_Objects)
                if (!go.m_Destroyed && go.m_Name == name && go.inScene && go.activeInHierarchy) return go;
            return null;
        }
    }
}
