// Part of the plain stand-in for the Unity engine: JsonUtility (public and [SerializeField] fields, via System.Text.Json).
using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine;

public static class JsonUtility
{
    static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions
    {
        IncludeFields = true,
        IgnoreReadOnlyFields = true,
        TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } },
    };

    // Keep public instance fields (not [NonSerialized]) and add private [SerializeField] ones; drop properties.
    static void FieldsOnly(JsonTypeInfo info)
    {
        // No [Serializable] check is made, so fields of any class type, and dictionaries, are
        // written and read, which Unity's JsonUtility skips.
        if (info.Kind != JsonTypeInfoKind.Object) return;
        for (int i = info.Properties.Count - 1; i >= 0; i--)
            if (info.Properties[i].AttributeProvider is not FieldInfo f || f.IsDefined(typeof(NonSerializedAttribute), false))
                info.Properties.RemoveAt(i);
        for (var t = info.Type; t != null && t != typeof(object); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic))
            {
                if (!f.IsDefined(typeof(SerializeField), false) || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
                var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                var field = f;
                p.Get = o => field.GetValue(o);
                p.Set = (o, v) => field.SetValue(o, v);
                info.Properties.Add(p);
            }
    }

    public static string ToJson(object obj) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), s_Options);
    public static T FromJson<T>(string json) => string.IsNullOrWhiteSpace(json) ? default : JsonSerializer.Deserialize<T>(json, s_Options);
}
