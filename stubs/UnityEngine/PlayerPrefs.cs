// Stand-in for UnityEngine's PlayerPrefs: ints, floats and strings by key, kept in a JSON file
// (PlayerPrefs.json) in Application.persistentDataPath, written on every change, so they outlive the program.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // Each value is kept with its kind: "i:5", "f:0.5", "s:text".
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                string path = FilePath;
                if (values == null || loadedFrom != path)
                {
                    values = File.Exists(path)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                        : new Dictionary<string, string>();
                    loadedFrom = path;
                }
                return values;
            }
        }

        static void Write()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }

        static bool TryGet(string key, char kind, out string value)
        {
            value = null;
            if (!Values.TryGetValue(key, out string stored) || stored.Length < 2 || stored[0] != kind) return false;
            value = stored.Substring(2);
            return true;
        }

        public static void SetInt(string key, int value) { Values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture); Write(); }
        public static void SetFloat(string key, float value) { Values[key] = "f:" + value.ToString("R", CultureInfo.InvariantCulture); Write(); }
        public static void SetString(string key, string value) { Values[key] = "s:" + value; Write(); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            return TryGet(key, 'i', out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            return TryGet(key, 'f', out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            return TryGet(key, 's', out string v) ? v : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key) { if (Values.Remove(key)) Write(); }

        public static void DeleteAll() { Values.Clear(); Write(); }

        public static void Save() { Write(); }

        // The stored value as text (for the host's `pref` command), or null when the key is not set.
        internal static string Describe(string key)
        {
            if (!Values.TryGetValue(key, out string stored)) return null;
            return stored.StartsWith("s:") ? "\"" + stored.Substring(2) + "\"" : stored.Substring(2);
        }

        // Forgets the loaded values so the next access reads the file again.
        internal static void Reload() { values = null; }
    }
}
