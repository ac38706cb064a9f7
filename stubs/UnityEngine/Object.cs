// Part of the plain stand-in for the Unity engine: Object (identity, null semantics, Instantiate, Destroy) and SerializeField.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

public class Object
{
    static int s_NextInstanceID = 1;
    internal int m_InstanceID = s_NextInstanceID++;
    internal bool m_Destroyed;
    internal string m_Name = "";

    public virtual string name { get => m_Name; set => m_Name = value; }
    public override string ToString() => name + " (" + GetType().FullName + ")";

    internal static bool IsNull(Object o) => o is null || o.m_Destroyed;

    static bool Compare(Object a, Object b)
    {
        if (a is null) return b is null || b.m_Destroyed;
        if (b is null) return a.m_Destroyed;
        return ReferenceEquals(a, b);
    }
    public static bool operator ==(Object a, Object b) => Compare(a, b);
    public static bool operator !=(Object a, Object b) => !Compare(a, b);
    public static implicit operator bool(Object o) => !IsNull(o);
    public override bool Equals(object other) => other is null ? m_Destroyed : other is Object o && Compare(this, o);
    public override int GetHashCode() => m_InstanceID;

    // ---- Instantiate: clones the whole hierarchy of a GameObject or Component ----
    public static T Instantiate<T>(T original) where T : Object => (T)CloneObject(original, null, true);
    public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)CloneObject(original, parent, worldPositionStays);

    static Object CloneObject(Object original, Transform parent, bool worldPositionStays)
    {
        if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
        GameObject source = original as GameObject ?? (original as Component)?.gameObject;
        var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        var pairs = new List<(Component, Component)>();
        GameObject root = CloneTree(source, map, pairs);
        root.m_Name = source.m_Name + "(Clone)";
        foreach (var (from, to) in pairs)
            foreach (var f in SerializedFields(from.GetType())) f.SetValue(to, Remap(f.GetValue(from), map));
        var rt = root.m_Transform;
        var st = source.m_Transform;
        if (parent is null || worldPositionStays)
        {
            rt.m_LocalPosition = st.position;
            rt.m_LocalRotation = st.rotation;
            rt.m_LocalScale = st.lossyScale;
        }
        if (parent is not null)
        {
            rt.AttachRaw(parent);
            if (worldPositionStays)
            {
                rt.position = st.position;
                rt.rotation = st.rotation;
                rt.localScale = Transform.InverseScale(st.lossyScale, parent.lossyScale);
            }
        }
        if (root.isLive) Scene.SetLive(root, true);
        return map[original];
    }

    static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
    {
        var go = new GameObject(src.m_Name, true) { m_ActiveSelf = src.m_ActiveSelf };
        map[src] = go;
        var st = src.m_Transform; var dt = go.m_Transform;
        map[st] = dt;
        dt.m_LocalPosition = st.m_LocalPosition; dt.m_LocalRotation = st.m_LocalRotation; dt.m_LocalScale = st.m_LocalScale;
        dt.m_SizeDelta = st.m_SizeDelta;
        foreach (var c in src.m_Components)
        {
            if (c is Transform) continue;
            var copy = Component.Create(c.GetType(), go);
            if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
            map[c] = copy;
            pairs.Add((c, copy));
        }
        foreach (var child in st.m_Children)
            CloneTree(child.m_GameObject, map, pairs).m_Transform.AttachRaw(dt);
        go.m_PrefabRoot = false;
        return go;
    }

    // Public and [SerializeField] fields of the component's own types (not the engine's base classes).
    static readonly Dictionary<Type, FieldInfo[]> s_FieldCache = new();
    static FieldInfo[] SerializedFields(Type type)
    {
        if (s_FieldCache.TryGetValue(type, out var cached)) return cached;
        var list = new List<FieldInfo>();
        for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && !f.IsLiteral)
                    list.Add(f);
        return s_FieldCache[type] = list.ToArray();
    }

    // References into the cloned hierarchy (also inside arrays) point at the clones.
    static object Remap(object value, Dictionary<Object, Object> map)
    {
        if (value is Object o) return map.TryGetValue(o, out var clone) ? clone : o;
        if (value is not Array a) return value;
        var arr = (Array)a.Clone();
        if (!a.GetType().GetElementType().IsValueType)
            for (int i = 0; i < arr.Length; i++) arr.SetValue(Remap(arr.GetValue(i), map), i);
        return arr;
    }

    // ---- Destroy: takes effect at the end of the frame ----
    public static void Destroy(Object obj)
    {
        if (!IsNull(obj) && !Scene.s_PendingDestroy.Exists(o => ReferenceEquals(o, obj))) Scene.s_PendingDestroy.Add(obj);
    }

    public static T FindObjectOfType<T>() where T : Object
    {
        // Components on inactive objects are returned too, unlike Unity's FindObjectOfType, which
        // skips inactive GameObjects.
        foreach (var go in Scene.s_Objects)
            if (!go.m_Destroyed && go.inScene)
                foreach (var c in go.m_Components) if (c is T t) return t;
        return null;
    }
}
