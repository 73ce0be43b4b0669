// Stand-in for Unity's UnityEngine.Resources: a registry of assets by path that the host fills.
// Loading a component type from a registered prefab gives that prefab's component, as in Unity.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly List<KeyValuePair<string, Object>> assets = new List<KeyValuePair<string, Object>>();

        // Host API.
        public static void Register(string path, Object asset)
        {
            assets.RemoveAll(a => a.Key == path);
            assets.Add(new KeyValuePair<string, Object>(path, asset));
        }

        public static T Load<T>(string path) where T : Object
        {
            return assets.Where(a => a.Key == path).Select(a => As<T>(a.Value)).FirstOrDefault(t => t != null);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return assets.Where(a => a.Key.StartsWith(path + "/")).Select(a => As<T>(a.Value)).Where(t => t != null).ToArray();
        }

        private static T As<T>(Object asset) where T : Object
        {
            return asset as T ?? (asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)) ? go.GetComponent<T>() : null);
        }

        internal static void Reset() { assets.Clear(); }
    }
}
