// Stand-in for Unity's UnityEngine.PlayerPrefs: int values by key, read from the file at
// PlayerPrefs.FilePath on first use and written there by Save() (and on quit, as Unity does).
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
        private static Dictionary<string, int> cache;

        private static Dictionary<string, int> Values
        {
            get
            {
                if (cache != null) return cache;
                cache = new Dictionary<string, int>();
                if (!File.Exists(FilePath)) return cache;
                foreach (string[] f in File.ReadAllLines(FilePath).Select(l => l.Split('\t')).Where(f => f.Length == 2))
                {
                    cache[f[0]] = int.Parse(f[1], CultureInfo.InvariantCulture);
                }
                return cache;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out int v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value; }

        public static void Save()
        {
            if (cache == null) return;
            File.WriteAllLines(FilePath, cache.Select(p => p.Key + "\t" + p.Value.ToString(CultureInfo.InvariantCulture)));
        }

        internal static void Reset() { cache = null; }
    }
}
