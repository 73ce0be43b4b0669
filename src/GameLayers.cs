using UnityEngine;

/// <summary>
/// The project's named layers, resolved by name when read.
/// </summary>
public static class GameLayers
{
    public static readonly Layer ArenaTriggers = new Layer("Arena Triggers");

    public class Layer
    {
        public readonly string Name;

        public Layer(string name)
        {
            Name = name;
        }

        public int Value
        {
            get { return LayerMask.NameToLayer(Name); }
        }
    }
}
