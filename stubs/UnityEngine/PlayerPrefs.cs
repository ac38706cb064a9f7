// Part of the plain stand-in for the Unity engine: PlayerPrefs kept in prefs.json inside Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine;

public static class PlayerPrefs
{
    sealed class Store
    {
        public Dictionary<string, int> ints { get; set; } = new();
        public Dictionary<string, string> strings { get; set; } = new();
    }

    static Store s_Store;
    static string s_Folder;

    static string FilePath => Path.Combine(s_Folder, "prefs.json");

    // Loaded from the file on first use, and again when the data folder changes.
    static Store Data
    {
        get
        {
            string folder = Host.DataFolder;
            if (s_Store == null || s_Folder != folder)
            {
                s_Folder = folder;
                s_Store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) ?? new Store() : new Store();
                s_Store.ints ??= new(); s_Store.strings ??= new();
            }
            return s_Store;
        }
    }

    internal static void Drop() { s_Store = null; s_Folder = null; }

    public static int GetInt(string key, int defaultValue) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
    public static string GetString(string key) => GetString(key, "");
    public static string GetString(string key, string defaultValue) => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
    public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key);

    /// <summary>
    /// Every set writes the whole store to disk at once, where Unity keeps changes in memory until
    /// PlayerPrefs.Save or quit.
    /// </summary>
    public static void SetInt(string key, int value) { Data.strings.Remove(key); Data.ints[key] = value; Save(); }
    public static void SetString(string key, string value) { Data.ints.Remove(key); Data.strings[key] = value ?? ""; Save(); }

    static void Save()
    {
        var data = Data;
        Directory.CreateDirectory(s_Folder);
        string tmp = FilePath + ".tmp";
        File.WriteAllText(tmp, JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true }));
        File.Move(tmp, FilePath, true);
    }
}
