// Stand-in for the JsonKit plug-in's Json.Parse/Json.Format, handing the work to System.Text.Json.
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Topten.JsonKit
{
    public static class Json
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            WriteIndented = true,
            IncludeFields = true,
            AllowTrailingCommas = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        public static T Parse<T>(string json)
        {
            var e = JsonSerializer.Deserialize<JsonElement>(json, options);
            return plain(e) is T t ? t : e.Deserialize<T>(options);
        }

        public static string Format(object o) => JsonSerializer.Serialize(o, o?.GetType() ?? typeof(object), options);

        static object plain(JsonElement e) => e.ValueKind switch
        {
            JsonValueKind.Object => e.EnumerateObject().ToDictionary(p => p.Name, p => plain(p.Value)),
            JsonValueKind.Array => e.EnumerateArray().Select(plain).ToList(),
            JsonValueKind.String => e.GetString(),
            JsonValueKind.Number => e.TryGetInt64(out long l) ? (object)l : e.GetDouble(),
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            _ => null
        };
    }
}
