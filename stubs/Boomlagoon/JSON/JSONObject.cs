// Stand-in for Boomlagoon.JSON.JSONObject: a parsed JSON object (System.Text.Json underneath) that
// prints back as valid JSON.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Boomlagoon.JSON
{
    public class JSONObject
    {
        private readonly Dictionary<string, JSONValue> _values = new Dictionary<string, JSONValue>();

        public JSONValue this[string key]
        {
            get => _values.TryGetValue(key, out var value) ? value : null;
            set => _values[key] = value;
        }

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public void Add(string key, JSONValue value) => _values[key] = value;

        public override string ToString() =>
            "{" + string.Join(",", _values.Select(p => JSONValue.Quote(p.Key) + ":" + (p.Value?.ToString() ?? "null"))) + "}";

        public static JSONObject Parse(string jsonString)
        {
            if (string.IsNullOrEmpty(jsonString)) return null;
            try
            {
                using var document = JsonDocument.Parse(jsonString);
                return document.RootElement.ValueKind == JsonValueKind.Object ? JSONValue.From(document.RootElement).Obj : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
