// Stand-in for Unity's UnityEngine.PlayerPrefs: int, float and string values by key, read from the
// file at PlayerPrefs.FilePath on first use and written there by Save() (and on quit, as Unity
// does).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // Host API: the host sets it from the environment variable SUMO_PREFS.
        public static string FilePath = "sumo.prefs";
        private static Dictionary<string, object> cache;

        private static Dictionary<string, object> Values
        {
            get
            {
                if (cache != null) return cache;
                cache = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return cache;
                foreach (string[] f in File.ReadAllLines(FilePath).Select(l => l.Split('\t')).Where(f => f.Length == 3))
                {
                    string key = Unescape(f[1]), text = Unescape(f[2]);
                    cache[key] = f[0] == "i" ? int.Parse(text, CultureInfo.InvariantCulture) : f[0] == "f" ? float.Parse(text, CultureInfo.InvariantCulture) : (object)text;
                }
                return cache;
            }
        }

        private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
        private static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }

        private static T Get<T>(string key, T defaultValue) { return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }

        public static void Save()
        {
            if (cache == null) return;
            File.WriteAllLines(FilePath, cache.Select(p => (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + Escape(p.Key) + "\t"
                + Escape(string.Format(CultureInfo.InvariantCulture, "{0}", p.Value))));
        }

        internal static void Reset() { cache = null; }
    }
}
