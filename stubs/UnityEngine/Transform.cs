// Part of the plain stand-in for the Unity engine: Transform and RectTransform.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component
{
    internal Vector3 m_LocalPosition;
    internal Quaternion m_LocalRotation = Quaternion.identity;
    internal Vector3 m_LocalScale = Vector3.one;
    internal Transform m_Parent;
    internal readonly List<Transform> m_Children = new();

    internal Transform() { }

    public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
    public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
    public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

    public Vector3 position
    {
        get => m_Parent is null ? m_LocalPosition : m_Parent.position + m_Parent.rotation * Vector3.Scale(m_Parent.lossyScale, m_LocalPosition);
        set => m_LocalPosition = m_Parent is null ? value
            : InverseScale(Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position), m_Parent.lossyScale);
    }
    /// <summary>
    /// rotation is internal in this stub, while Unity's Transform.rotation is public, so outside
    /// code can only set localRotation or position.
    /// </summary>
    internal Quaternion rotation
    {
        get => m_Parent is null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
        set => m_LocalRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
    }
    public Vector3 lossyScale => m_Parent is null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

    internal static Vector3 InverseScale(Vector3 v, Vector3 s) =>
        new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);

    public Transform parent => m_Parent;
    public Transform GetChild(int index) => m_Children[index];

    public void SetParent(Transform parent, bool worldPositionStays)
    {
        if (ReferenceEquals(parent, m_Parent)) return;
        for (var t = parent; t is not null; t = t.m_Parent)
            if (ReferenceEquals(t, this)) throw new InvalidOperationException("SetParent would create a cycle");
        bool wasLive = m_GameObject.isLive;
        Vector3 pos = position, scale = lossyScale;
        Quaternion rot = rotation;
        AttachRaw(parent);
        if (worldPositionStays)
        {
            position = pos;
            rotation = rot;
            m_LocalScale = parent is null ? scale : InverseScale(scale, parent.lossyScale);
        }
        bool nowLive = m_GameObject.isLive;
        if (wasLive != nowLive) Scene.SetLive(m_GameObject, nowLive);
    }

    internal void AttachRaw(Transform parent)
    {
        m_Parent?.m_Children.Remove(this);
        m_Parent = parent;
        parent?.m_Children.Add(this);
    }

    public Transform Find(string path)
    {
        Transform current = this;
        foreach (var part in path.Split('/'))
        {
            current = current.m_Children.Find(c => c.m_GameObject.m_Name == part);
            if (current is null) return null;
        }
        return current;
    }
}

public sealed class RectTransform : Transform
{
    internal Vector2 m_SizeDelta = new Vector2(100, 100);

    internal RectTransform() { }

    public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
    public Rect rect => new Rect { size = m_SizeDelta };
}
