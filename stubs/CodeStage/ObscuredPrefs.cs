// Stand-in for Anti-Cheat Toolkit's ObscuredPrefs (CodeStage.AntiCheat.ObscuredTypes): typed values kept in PlayerPrefs under transformed keys, apart from plain PlayerPrefs keys.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        // No real encryption: the key is stored base64-encoded and each value carries its type.
        private static string Key(string key) => "ACTk:" + Convert.ToBase64String(Encoding.UTF8.GetBytes(key));

        private static void Set(string key, char type, string value) => PlayerPrefs.SetString(Key(key), type + value);

        private static string Get(string key, char type)
        {
            var raw = PlayerPrefs.GetString(Key(key), null);
            return raw != null && raw.Length > 0 && raw[0] == type ? raw.Substring(1) : null;
        }

        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        public static void SetLong(string key, long value) => Set(key, 'l', value.ToString(CultureInfo.InvariantCulture));
        public static void SetDouble(string key, double value) => Set(key, 'd', value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetBool(string key, bool value) => Set(key, 'b', value ? "1" : "0");
        public static void SetString(string key, string value) => Set(key, 's', value ?? "");

        public static int GetInt(string key, int defaultValue = 0) =>
            Get(key, 'i') is string v ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;

        public static long GetLong(string key, long defaultValue = 0L) =>
            Get(key, 'l') is string v ? long.Parse(v, CultureInfo.InvariantCulture) : defaultValue;

        public static bool GetBool(string key, bool defaultValue = false) =>
            Get(key, 'b') is string v ? v == "1" : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;

        public static bool HasKey(string key) => PlayerPrefs.HasKey(Key(key));

        public static void DeleteKey(string key) => PlayerPrefs.DeleteKey(Key(key));
    }
}
