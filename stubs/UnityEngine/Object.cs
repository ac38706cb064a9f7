// Part of the plain stand-in for the Unity engine: Object (identity, null semantics, Instantiate, Destroy) and attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type[] m_Types;
        public RequireComponent(Type type) { m_Types = new[] { type }; }
        public RequireComponent(Type type, Type type2) { m_Types = new[] { type, type2 }; }
    }

    public class Object
    {
        static int s_NextInstanceID = 1;
        internal int m_InstanceID = s_NextInstanceID++;
        internal bool m_Destroyed;
        internal string m_Name = "";

        public virtual string name { get => m_Name; set => m_Name = value; }
        public int GetInstanceID() => m_InstanceID;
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

        // ---- Instantiate ----
        public static Object Instantiate(Object original) => CloneObject(original, null, true);
        public static Object Instantiate(Object original, Transform parent) => CloneObject(original, parent, false);
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) => CloneObject(original, parent, worldPositionStays);
        public static T Instantiate<T>(T original) where T : Object => (T)CloneObject(original, null, true);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)CloneObject(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)CloneObject(original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
        {
            var clone = (T)CloneObject(original, parent, false);
            var t = clone is GameObject g ? g.transform : ((Component)(Object)clone).transform;
            t.position = position; t.rotation = rotation;
            return clone;
        }

        static Object CloneObject(Object original, Transform parent, bool worldPositionStays)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
            {
                var copy = (Object)original.MemberwiseClone();
                copy.m_InstanceID = s_NextInstanceID++;
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject root = CloneTree(source, map, pairs);
            root.m_Name = source.m_Name + "(Clone)";
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            var rt = root.m_Transform;
            if (parent is null || worldPositionStays)
            {
                rt.m_LocalPosition = source.m_Transform.position;
                rt.m_LocalRotation = source.m_Transform.rotation;
                rt.m_LocalScale = source.m_Transform.lossyScale;
            }
            if (parent is not null)
            {
                rt.AttachRaw(parent);
                if (worldPositionStays)
                {
                    rt.position = source.m_Transform.position;
                    rt.rotation = source.m_Transform.rotation;
                    rt.localScale = Transform.InverseScale(source.m_Transform.lossyScale, parent.lossyScale);
                }
            }
            root.m_PrefabRoot = false;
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
            if (st is RectTransform sr) { dt.m_SizeDelta = sr.m_SizeDelta; dt.m_Pivot = sr.m_Pivot; }
            foreach (var c in src.m_Components)
            {
                if (c is Transform) continue;
                var copy = Component.Create(c.GetType(), go);
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in st.m_Children)
                CloneTree(child.m_GameObject, map, pairs).m_Transform.AttachRaw(dt);
            go.m_PrefabRoot = false;
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> s_FieldCache = new();
        static FieldInfo[] SerializedFields(Type type)
        {
            if (s_FieldCache.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && !f.IsLiteral)
                        list.Add(f);
            return s_FieldCache[type] = list.ToArray();
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(from.GetType()))
                f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var clone) ? clone : o;
                case Array a:
                    var arr = (Array)a.Clone();
                    if (!a.GetType().GetElementType().IsValueType)
                        for (int i = 0; i < arr.Length; i++) arr.SetValue(Remap(arr.GetValue(i), map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(Remap(item, map));
                    return copy;
                default:
                    return value;
            }
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) { if (!IsNull(obj)) Scene.QueueDestroy(obj, -1f); }
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Scene.QueueDestroy(obj, t <= 0 ? -1f : Time.time + t); }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Scene.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in Scene.s_Objects)
                if (!go.m_Destroyed && go.inScene)
                    foreach (var c in go.m_Components) if (c is T t) return t;
            return null;
        }
    }
}
