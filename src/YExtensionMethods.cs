using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Extension methods shared by the game's scripts.
/// </summary>
public static class YExtensionMethods
{
    /// <summary>
    /// Wraps the value round a ring from min (inclusive) to maxExclusive, like YMath.Repeat.
    /// </summary>
    public static int Repeat(this int value, int min, int maxExclusive)
    {
        return YMath.Repeat(value, min, maxExclusive);
    }

    /// <summary>
    /// Shuffles the list in place (Fisher-Yates), with Unity's random generator.
    /// </summary>
    public static void Shuffle<T>(this List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T element = list[i];
            list[i] = list[j];
            list[j] = element;
        }
    }

    public static Vector2 XY(this Vector3 vector)
    {
        return new Vector2(vector.x, vector.y);
    }

    public static Vector3 ToVector3(this Vector2 vector)
    {
        return new Vector3(vector.x, vector.y, 0);
    }

    public static bool IsZero(this Vector2 vector)
    {
        return vector.x.Approximately(0) && vector.y.Approximately(0);
    }

    public static bool IsZero(this Vector3 vector)
    {
        return vector.x.Approximately(0) && vector.y.Approximately(0) && vector.z.Approximately(0);
    }

    /// <summary>
    /// Destroys the component (not its GameObject) at the end of the frame.
    /// </summary>
    public static void Destroy(this Component component)
    {
        Object.Destroy(component);
    }
}
