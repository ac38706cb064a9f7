// Part of the plain stand-in for the Unity engine: Resources, TextAsset, Sprite, Debug and Application.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string m_Text;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text ?? ""; }
        public string text => m_Text;
        public byte[] bytes => Encoding.UTF8.GetBytes(m_Text);
        public override string ToString() => m_Text;
    }

    public class Sprite : Object { }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            if (Scene.s_Prefabs.TryGetValue(path, out var asset) && !Object.IsNull(asset))
            {
                if (type.IsInstanceOfType(asset)) return asset;
                var go = asset as GameObject ?? (asset as Component)?.gameObject;
                if (type == typeof(GameObject)) return go;
                if (typeof(Component).IsAssignableFrom(type)) return go?.GetComponent(type);
                return null;
            }
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (var ext in new[] { ".json", ".txt", "" })
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(path) };
            }
            return null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void Log(object message, Object context) => Console.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Console.WriteLine(format, args);
        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Console.WriteLine("[Error] " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Console.WriteLine("[Exception] " + exception);
    }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public static bool isPlaying => true;
        public static string version => "1.0.0";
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
            delegateMethod?.Invoke(Host.DeviceId, true, "");
            return true;
        }

        public static void Quit() => Host.QuitRequested = true;
    }
}
