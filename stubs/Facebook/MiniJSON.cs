// Stand-in for the JSON helper shipped with the Facebook SDK: one small serializer so that
// `using Facebook.MiniJSON;` compiles; it hands the work to System.Text.Json.
using System.Text.Json;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj)
        {
            return JsonSerializer.Serialize(obj, new JsonSerializerOptions { IncludeFields = true });
        }
    }
}
