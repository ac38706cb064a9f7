// Part of the plain stand-in for the Unity engine: Resources, TextAsset and Application.
using System;
using System.IO;

namespace UnityEngine;

public class TextAsset : Object
{
    internal TextAsset(string text) { this.text = text; }
    public string text { get; }
}

public static class Resources
{
    // A prefab registered by the host under the path, else a text file under Resources/ in the output folder.
    public static T Load<T>(string path) where T : Object
    {
        if (Scene.s_Prefabs.TryGetValue(path, out var asset) && !Object.IsNull(asset))
        {
            if (asset is T found) return found;
            var go = asset as GameObject ?? (asset as Component)?.gameObject;
            return go is T g ? g : go?.GetComponent<T>();
        }
        if (!typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
        foreach (var ext in new[] { ".json", ".txt", "" })
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
            if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(path) } as T;
        }
        return null;
    }
}

public static class Application
{
    public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

    public static bool isPlaying => true;
    public static string persistentDataPath
    {
        get { string folder = Host.DataFolder; Directory.CreateDirectory(folder); return folder; }
    }

    public static void OpenURL(string url)
    {
        Console.WriteLine("[Application] OpenURL " + url);
        Host.LastOpenedUrl = url;
    }

    public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
    {
        // The callback runs at once, before this returns, with Host.DeviceId and tracking on;
        // Unity calls it later, and only where the platform supports it.
        delegateMethod?.Invoke(Host.DeviceId, true, "");
        return true;
    }
}
