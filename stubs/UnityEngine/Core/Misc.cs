// Stand-in for UnityEngine's Debug, PlayerPrefs (kept in a file), JsonUtility (on Newtonsoft.Json),
// Resources (what the player registers) and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// This stub always reports false, while Unity reports true in the Editor and in
        /// development builds.
        /// </summary>
        public static bool isDebugBuild => false;
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, JToken> _values;
        private static string _path;

        /// <summary>Stand-in only: the file the preferences are kept in (PLAYERPREFS_FILE, else in the user's folder).</summary>
        public static string FilePath
        {
            get => _path ?? (_path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity3d", "PlayerPrefs.json"));
            set { _path = value; _values = null; }
        }

        private static Dictionary<string, JToken> Values
        {
            get
            {
                if (_values != null) return _values;
                _values = File.Exists(FilePath)
                    ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, JToken>()
                    : new Dictionary<string, JToken>();
                return _values;
            }
        }

        /// <summary>
        /// Each Set writes the whole file at once, while Unity keeps changes in memory until Save
        /// is called or the application quits.
        /// </summary>
        private static void Set(string key, JToken value) { Values[key] = value; Save(); }
        private static T Get<T>(string key, T defaultValue, JTokenType type) =>
            Values.TryGetValue(key, out var v) && v.Type == type ? v.ToObject<T>() : defaultValue;

        public static void SetInt(string key, int value) => Set(key, new JValue(value));
        public static void SetFloat(string key, float value) => Set(key, new JValue((double)value));
        public static void SetString(string key, string value) => Set(key, new JValue(value ?? ""));
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue, JTokenType.Integer);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue, JTokenType.Float);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue, JTokenType.String);
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void Save()
        {
            var dir = Path.GetDirectoryName(FilePath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }
    }

    public static class JsonUtility
    {
        // JsonUtility writes public fields and [SerializeField] fields, never properties.
        private class FieldsOnly : DefaultContractResolver
        {
            /// <summary>
            /// Only fields are picked here, with no check that a nested field's type is marked
            /// Serializable, which Unity requires before it writes such a field.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type type) =>
                type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized)
                    .Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new FieldsOnly() };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type) =>
            string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject(json, type, Settings);
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        /// <summary>Stand-in only: makes an asset loadable under its Resources path.</summary>
        public static void Register(string path, Object asset) => _assets[path] = asset;
        internal static void Clear() => _assets.Clear();

        public static Object Load(string path) => _assets.TryGetValue(path, out var a) ? a : null;
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            var asset = Load(path);
            if (asset == null) return null;
            if (type.IsInstanceOfType(asset)) return asset;
            return asset is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
        }
        /// <summary>
        /// The returned operation is already complete when handed back, while Unity finishes
        /// unloading over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// The header text is dropped here, while Unity keeps it in the attribute's header field for
    /// the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    /// <summary>
    /// The bounds are dropped here, while Unity keeps them in the attribute's min and max fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
