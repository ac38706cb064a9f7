// Part of the plain stand-in for the Unity engine: Time, Input (pointer fed by the host) and Camera.
using System.Collections.Generic;

namespace UnityEngine;

public static class Time
{
    internal static int s_FrameCount;
    public static float deltaTime => 1f / 30f;   // a fixed step
    public static int frameCount => s_FrameCount;
}

public static class Input
{
    static readonly Queue<(Vector3 position, bool down)> s_Pending = new();
    static Vector3 s_MousePosition;
    static bool s_Down, s_WasDown;

    public static Vector3 mousePosition => s_MousePosition;
    public static bool GetMouseButton(int button) => button == 0 && s_Down;
    public static bool GetMouseButtonDown(int button) => button == 0 && s_Down && !s_WasDown;

    // Each queued pointer state is applied at the start of one frame, in order.
    internal static void Queue(Vector3 position, bool down) => s_Pending.Enqueue((position, down));
    internal static void BeginFrame()
    {
        s_WasDown = s_Down;
        if (s_Pending.Count > 0) (s_MousePosition, s_Down) = s_Pending.Dequeue();
    }
    internal static void Reset()
    {
        s_Pending.Clear();
        s_MousePosition = Vector3.zero;
        s_Down = s_WasDown = false;
    }
}

public sealed class Camera : Behaviour
{
    static Camera s_Main;
    public static Camera main => s_Main == null ? s_Main = new GameObject("Main Camera").AddComponent<Camera>() : s_Main;
    public Vector3 ScreenToWorldPoint(Vector3 position) => position;   // screen equals world
}
