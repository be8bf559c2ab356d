// Stand-in for Boomlagoon.JSON.JSONValue and JSONArray: one JSON value of any type; ToString is valid JSON.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Boomlagoon.JSON
{
    public class JSONValue
    {
        private static readonly JsonSerializerOptions Relaxed = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public JSONValue(JSONValueType type) { Type = type; }
        public JSONValue(string str) { Type = JSONValueType.String; Str = str; }
        public JSONValue(double number) { Type = JSONValueType.Number; Number = number; }
        public JSONValue(JSONObject obj) { Type = JSONValueType.Object; Obj = obj; }
        public JSONValue(JSONArray array) { Type = JSONValueType.Array; Array = array; }
        public JSONValue(bool boolean) { Type = JSONValueType.Boolean; Boolean = boolean; }

        public JSONValueType Type { get; private set; }
        public string Str { get; set; }
        public double Number { get; set; }
        public JSONObject Obj { get; set; }
        public JSONArray Array { get; set; }
        public bool Boolean { get; set; }

        /// <summary>
        /// Only strings convert implicitly here; Boomlagoon also converts double, bool, JSONObject
        /// and JSONArray.
        /// </summary>
        public static implicit operator JSONValue(string str) => new JSONValue(str);

        public override string ToString()
        {
            switch (Type)
            {
                case JSONValueType.String: return Str == null ? "null" : Quote(Str);
                case JSONValueType.Number: return Number.ToString("R", CultureInfo.InvariantCulture);
                case JSONValueType.Object: return Obj?.ToString() ?? "null";
                case JSONValueType.Array: return Array?.ToString() ?? "null";
                case JSONValueType.Boolean: return Boolean ? "true" : "false";
                default: return "null";
            }
        }

        internal static string Quote(string text) => JsonSerializer.Serialize(text, Relaxed);

        internal static JSONValue From(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.String: return new JSONValue(element.GetString());
                case JsonValueKind.Number: return new JSONValue(element.GetDouble());
                case JsonValueKind.True: return new JSONValue(true);
                case JsonValueKind.False: return new JSONValue(false);
                case JsonValueKind.Object:
                    var obj = new JSONObject();
                    foreach (var property in element.EnumerateObject()) obj.Add(property.Name, From(property.Value));
                    return new JSONValue(obj);
                case JsonValueKind.Array:
                    var array = new JSONArray();
                    foreach (var item in element.EnumerateArray()) array.Add(From(item));
                    return new JSONValue(array);
                default: return new JSONValue(JSONValueType.Null);
            }
        }
    }

    public class JSONArray : IEnumerable<JSONValue>
    {
        private readonly List<JSONValue> _values = new List<JSONValue>();

        public void Add(JSONValue value) => _values.Add(value);

        public IEnumerator<JSONValue> GetEnumerator() => _values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _values.GetEnumerator();

        public override string ToString() => "[" + string.Join(",", _values.Select(v => v?.ToString() ?? "null")) + "]";
    }
}
