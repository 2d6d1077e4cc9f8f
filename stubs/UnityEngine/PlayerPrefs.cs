// Stands in for UnityEngine.PlayerPrefs: typed key/value settings kept in persistentDataPath/playerprefs.json,
// read on first use and written by Save (and on quit).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Values are read lazily from the JSON file on first access, and each key keeps its kind, so
    /// reading it through another kind's getter gives the default. Every access locks one shared
    /// object. Unload drops the values without writing them, and Save writes nothing if nothing was
    /// ever loaded.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string[]> values;
        static readonly object sync = new object();

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
        }

        // Each key maps to [kind, text]: kind is "int", "float" or "string".
        static Dictionary<string, string[]> Values
        {
            get
            {
                if (values == null)
                {
                    string path = FilePath;
                    values = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path))
                        : new Dictionary<string, string[]>();
                }
                return values;
            }
        }

        static string Get(string key, string kind)
        {
            lock (sync)
            {
                return Values.TryGetValue(key, out string[] v) && v[0] == kind ? v[1] : null;
            }
        }

        static void Set(string key, string kind, string value)
        {
            lock (sync)
            {
                Values[key] = new[] { kind, value };
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string v = Get(key, "int");
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string v = Get(key, "float");
            return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, "string") ?? defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, "string", value ?? "");
        }

        public static bool HasKey(string key)
        {
            lock (sync)
            {
                return Values.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (sync)
            {
                Values.Remove(key);
            }
        }

        public static void DeleteAll()
        {
            lock (sync)
            {
                Values.Clear();
            }
        }

        public static void Save()
        {
            lock (sync)
            {
                if (values != null)
                {
                    File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
                }
            }
        }

        // Forgets the loaded values (without saving) so the next use reads the file again.
        internal static void Unload()
        {
            lock (sync)
            {
                values = null;
            }
        }
    }
}
