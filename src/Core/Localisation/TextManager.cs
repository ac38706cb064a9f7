using System.Collections;
using System.Text.Json;
using Core.Utils;
using UnityEngine;

namespace Core.Localisation
{
    /// <summary>
    /// Texts in the device's language, read from Resources/Localisation/&lt;code&gt;, English when the
    /// language has no file.
    /// </summary>
    public static class TextManager
    {
        private const string PATH = "Localisation/";
        private const string DEFAULT_LANGUAGE = "en";

        private static LocalisedLanguage s_language;

        public static string Get(string key)
        {
            if (s_language == null)
            {
                string code = MonoSingleton<DeviceSettingsManager>.Instance.Settings.GetLanguageCode();
                TextAsset file = Resources.Load<TextAsset>(PATH + code) ?? Resources.Load<TextAsset>(PATH + DEFAULT_LANGUAGE);
                s_language = new LocalisedLanguage();
                using (JsonDocument document = JsonDocument.Parse(file.text))
                {
                    s_language.ParseJsonData((Hashtable)ToPlainValue(document.RootElement));
                }
            }
            return s_language.GetString(key);
        }

        /// <summary>
        /// The language file's JSON in the shape ParseJsonData reads: tables, lists, texts and
        /// whole numbers as int.
        /// </summary>
        private static object ToPlainValue(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Hashtable table = new Hashtable();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        table[property.Name] = ToPlainValue(property.Value);
                    }
                    return table;
                case JsonValueKind.Array:
                    ArrayList list = new ArrayList();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(ToPlainValue(item));
                    }
                    return list;
                case JsonValueKind.Number:
                    return element.GetInt32();
                default:
                    return element.GetString();
            }
        }
    }
}
