// Stand-in for Unity's UnityEngine.Random (seeded from the clock at each start, or with SUMO_SEED),
// LayerMask (the project's layer names: Unity's built-in ones and "Arena Triggers"; the host may
// name more) and the attributes the game's scripts carry (inspector-only ones do nothing).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Random
    {
        // Seeded anew at each start from the clock, as Unity does; the setting SUMO_SEED=N seeds
        // with N, so that runs repeat.
        private static System.Random random = Seeded();

        // Integer Range excludes max, float Range includes it.
        public static int Range(int min, int max) { return max > min ? random.Next(min, max) : min; }
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
        public static float value { get { return (float)random.NextDouble(); } }

        internal static void Reset() { random = Seeded(); }

        private static System.Random Seeded()
        {
            string seed = System.Environment.GetEnvironmentVariable("SUMO_SEED");
            return new System.Random(string.IsNullOrEmpty(seed) ? System.Environment.TickCount : int.Parse(seed));
        }
    }

    public struct LayerMask
    {
        private static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        public int value;

        static LayerMask() { Reset(); }

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        // Host API.
        public static void SetLayerName(int layer, string name) { names[layer] = name; }

        public static string LayerToName(int layer) { return names.TryGetValue(layer, out string name) ? name : ""; }
        public static int NameToLayer(string layerName) { return names.Where(n => n.Value == layerName).Select(n => n.Key).DefaultIfEmpty(-1).First(); }

        internal static void Reset()
        {
            names.Clear();
            string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Arena Triggers" };
            for (int i = 0; i < builtIn.Length; i++) if (builtIn[i] != null) names[i] = builtIn[i];
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public sealed class HideInInspector : Attribute { }

    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    public sealed class ExecuteInEditMode : Attribute { }

    public sealed class DisallowMultipleComponent : Attribute { }

    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
    }

    // AddComponent adds the required components first, as in Unity.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;

        public RequireComponent(Type requiredComponent) { types = new[] { requiredComponent }; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
