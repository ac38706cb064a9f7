// Part of the plain stand-in for the Unity engine: the scene registry and the host program's controls (frames, pointer, prefabs).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine;

internal static class Scene
{
    internal static readonly List<GameObject> s_Objects = new();          // every live GameObject (scene and prefab side)
    internal static readonly List<MonoBehaviour> s_Behaviours = new();    // creation order
    internal static readonly List<Coroutine> s_Coroutines = new();        // start order
    internal static readonly List<Object> s_PendingDestroy = new();
    internal static readonly Dictionary<string, Object> s_Prefabs = new();

    // The object became live (active in the scene) or stopped being live.
    internal static void SetLive(GameObject go, bool live)
    {
        foreach (var c in go.m_Components.ToArray())
            if (c is MonoBehaviour mb)
            {
                if (!live) { if (!mb.m_Destroyed) mb.StopAllCoroutines(); }
                else if (go.isLive) mb.Activate();
            }
        foreach (var child in go.m_Transform.m_Children.ToArray())
            if (child.m_GameObject.m_ActiveSelf && !child.m_Destroyed) SetLive(child.m_GameObject, live);
    }

    static void Retire(MonoBehaviour mb)
    {
        mb.StopAllCoroutines();
        if (mb.m_Awoken) mb.Send("OnDestroy");
    }

    internal static void DestroyNow(Object obj)
    {
        if (Object.IsNull(obj)) return;
        if (obj is GameObject go)
        {
            var all = new List<GameObject>();
            Gather(go, all);
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_Destroyed) Retire(mb);
            go.m_Transform.AttachRaw(null);
            foreach (var g in all)
            {
                foreach (var c in g.m_Components) c.m_Destroyed = true;
                g.m_Destroyed = true;
                s_Objects.Remove(g);
            }
        }
        else if (obj is Transform)
            Console.WriteLine("[Error] Destroying the transform component is not allowed; destroy the GameObject instead.");
        else if (obj is Component comp)
        {
            if (comp is MonoBehaviour mb) Retire(mb);
            comp.m_GameObject.m_Components.Remove(comp);
            comp.m_Destroyed = true;
        }
        else obj.m_Destroyed = true;
    }

    static void Gather(GameObject go, List<GameObject> into)
    {
        into.Add(go);
        foreach (var child in go.m_Transform.m_Children) Gather(child.m_GameObject, into);
    }

    static bool Runs(MonoBehaviour mb) => !mb.m_Destroyed && mb.m_Awoken && mb.enabled && mb.m_GameObject.isLive;

    internal static void RunFrame()
    {
        Time.s_FrameCount++;
        Input.BeginFrame();
        var behaviours = s_Behaviours.ToArray();
        foreach (var mb in behaviours)
            if (!mb.m_Started && Runs(mb)) { mb.m_Started = true; mb.Send("Start"); }
        // Only Start and Update are sent each frame; this stub has no FixedUpdate or LateUpdate,
        // which Unity calls around them.
        foreach (var mb in behaviours)
            if (mb.m_Started && Runs(mb)) mb.Send("Update");
        foreach (var co in s_Coroutines.ToArray())
            if (co.IsDue()) co.Advance();
        s_Coroutines.RemoveAll(c => c.m_Done);
        // Destroy takes effect here, at the end of the frame (OnDestroy may queue more).
        while (s_PendingDestroy.Count > 0)
        {
            var due = s_PendingDestroy.ToArray();
            s_PendingDestroy.Clear();
            foreach (var obj in due) DestroyNow(obj);
        }
        s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
    }
}

public static class Host
{
    static string s_DataFolder, s_DeviceId;

    public static string LastOpenedUrl { get; internal set; }
    public static string DataFolder
    {
        get => s_DataFolder ??= Environment.GetEnvironmentVariable("TENS_DATA") is { Length: > 0 } env
            ? env : Path.Combine(Environment.CurrentDirectory, "savedata");
        set => s_DataFolder = value;
    }
    public static string DeviceId
    {
        get => s_DeviceId ??= Environment.GetEnvironmentVariable("TENS_DEVICE_ID") is { Length: > 0 } env ? env : "device-0001";
        set => s_DeviceId = value;
    }

    public static void Step(int frames = 1)
    {
        for (int i = 0; i < frames; i++) Scene.RunFrame();
    }

    public static void SetPointer(Vector3 position, bool down) => Input.Queue(position, down);

    public static GameObject CreatePrefab(string name) => new GameObject(name, true);

    public static void RegisterPrefab(string path, Object prefab)
    {
        var go = prefab as GameObject ?? (prefab as Component)?.gameObject;
        if (go is not null)
        {
            go.m_Transform.AttachRaw(null);
            go.m_PrefabRoot = true;
        }
        Scene.s_Prefabs[path] = prefab;
    }

    public static IEnumerable<GameObject> SceneRoots()
    {
        foreach (var go in Scene.s_Objects.ToArray())
            if (!go.m_Destroyed && go.m_Transform.m_Parent is null && !go.m_PrefabRoot) yield return go;
    }

    public static void SendApplicationPause(bool paused) => Broadcast("OnApplicationPause", paused);
    public static void SendApplicationQuit() => Broadcast("OnApplicationQuit", null);

    static void Broadcast(string message, object arg)
    {
        foreach (var mb in Scene.s_Behaviours.ToArray())
            if (mb.m_Awoken && mb.m_GameObject.isLive) mb.Send(message, arg);
    }

    public static void Reset()
    {
        for (int pass = 0; pass < 10; pass++)
        {
            var roots = new List<GameObject>(SceneRoots());
            if (roots.Count == 0) break;
            foreach (var go in roots) Scene.DestroyNow(go);
        }
        foreach (var co in Scene.s_Coroutines) co.m_Done = true;
        Scene.s_Coroutines.Clear();
        Scene.s_PendingDestroy.Clear();
        Scene.s_Prefabs.Clear();
        Scene.s_Behaviours.Clear();
        Scene.s_Objects.RemoveAll(go => go.m_Destroyed || !go.inScene);
        Input.Reset();
        Time.s_FrameCount = 0;
        PlayerPrefs.Drop();
        LastOpenedUrl = null;
    }
}
