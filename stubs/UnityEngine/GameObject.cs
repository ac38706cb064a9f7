// Part of the plain stand-in for the Unity engine: GameObject.
using System.Collections.Generic;

namespace UnityEngine;

public sealed class GameObject : Object
{
    internal readonly List<Component> m_Components = new();
    internal readonly RectTransform m_Transform;
    internal bool m_ActiveSelf = true;
    internal bool m_PrefabRoot;   // true on the root of an asset hierarchy (not in the scene)

    public GameObject(string name) : this(name, false) { }
    internal GameObject(string name, bool prefab)
    {
        m_Name = name ?? "";
        m_PrefabRoot = prefab;
        // Every object gets a RectTransform in this stub, where Unity gives a plain Transform to
        // objects not made for UI.
        m_Transform = new RectTransform { m_GameObject = this };
        m_Components.Add(m_Transform);
        Scene.s_Objects.Add(this);
    }

    public Transform transform => m_Transform;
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

    /// <summary>
    /// Deactivating only stops coroutines through Scene.SetLive; no OnDisable or OnEnable message
    /// is sent, unlike Unity.
    /// </summary>
    public void SetActive(bool value)
    {
        if (m_ActiveSelf == value) return;
        bool was = isLive;
        m_ActiveSelf = value;
        bool now = isLive;
        if (was != now) Scene.SetLive(this, now);
    }

    public T AddComponent<T>() where T : Component
    {
        var c = (T)Component.Create(typeof(T), this);
        if (c is MonoBehaviour mb && isLive) mb.Activate();
        return c;
    }

    public T GetComponent<T>()
    {
        foreach (var c in m_Components) if (c is T t) return t;
        return default;
    }
    public T GetComponentInChildren<T>()
    {
        var all = GetComponentsInChildren<T>();
        return all.Length > 0 ? all[0] : default;
    }
    // Depth first, this object's components before its children's; inactive objects are left out.
    public T[] GetComponentsInChildren<T>()
    {
        var list = new List<T>();
        if (activeInHierarchy) Collect(this, list);
        return list.ToArray();
    }
    static void Collect<T>(GameObject go, List<T> list)
    {
        foreach (var c in go.m_Components) if (c is T t) list.Add(t);
        foreach (var child in go.m_Transform.m_Children)
            if (child.m_GameObject.m_ActiveSelf) Collect(child.m_GameObject, list);
    }
}
