// Stand-in for the Facebook SDK's MiniJSON parser: hands the text to System.Text.Json and returns
// objects as Dictionary<string, object>, arrays as List<object>, and strings, long, double, bool or null.
using System.Collections.Generic;
using System.Text.Json;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            using (JsonDocument document = JsonDocument.Parse(json)) return Convert(document.RootElement);
        }

        static object Convert(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in element.EnumerateObject()) dict[p.Name] = Convert(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray()) list.Add(Convert(item));
                    return list;
                case JsonValueKind.String: return element.GetString();
                case JsonValueKind.Number: return element.TryGetInt64(out long l) ? l : (object)element.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
