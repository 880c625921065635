// Stand-in for the Unity engine, which is not rebuilt: PlayerPrefs, kept in a file in Application.persistentDataPath
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string dir;
        static Dictionary<string, object> values;
        static string FilePath => Path.Combine(dir, "PlayerPrefs.txt");

        // One line per key: key TAB i|f TAB value. Read at first use and again whenever the folder changes.
        static Dictionary<string, object> Values
        {
            get
            {
                if (dir == Application.persistentDataPath) return values;
                dir = Application.persistentDataPath;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var p in File.ReadAllLines(FilePath).Select(l => l.Split('\t')).Where(p => p.Length == 3))
                        values[p[0]] = p[1] == "i" ? (object)int.Parse(p[2], CultureInfo.InvariantCulture) : float.Parse(p[2], CultureInfo.InvariantCulture);
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);

        static void Set(string key, object value)
        {
            Values[key] = value;
            // Each Set rewrites the whole file at once, while Unity holds changes in memory until
            // PlayerPrefs.Save or quit and keeps them in a platform-specific store, not
            // persistentDataPath.
            Directory.CreateDirectory(dir);
            File.WriteAllLines(FilePath, values.Select(kv => kv.Key + "\t" + (kv.Value is int ? "i" : "f") + "\t"
                + ((System.IFormattable)kv.Value).ToString(null, CultureInfo.InvariantCulture)));
        }
    }
}
