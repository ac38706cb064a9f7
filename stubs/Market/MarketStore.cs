// Stand-in for the maker's market server (Evrario.Market): where its records live. The server's
// records are kept in the game's save data instead, as JSON under a key, saved at once.
using System.Text.Json;
using Core.Utils;

namespace Evrario.Market
{
    internal static class MarketStore
    {
        private static readonly JsonSerializerOptions s_options = new JsonSerializerOptions { IncludeFields = true };

        public static T Load<T>(string key) where T : new()
        {
            string json = SaveDataManager.GetString(key, "", "");
            return string.IsNullOrEmpty(json) ? new T() : JsonSerializer.Deserialize<T>(json, s_options);
        }

        public static void Store<T>(string key, T value)
        {
            SaveDataManager.SetString(key, JsonSerializer.Serialize(value, s_options));
            SaveDataManager.Instance.Save(false);
        }
    }
}
