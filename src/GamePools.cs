using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named collection of prefab pools on a GameObject that survives scene loads; despawned
/// instances wait under it.
/// </summary>
public class GamePools : MonoBehaviour
{
    private static readonly Dictionary<string, GamePools> collectionsByName = new Dictionary<string, GamePools>();

    private readonly Dictionary<Object, object> poolsByPrefab = new Dictionary<Object, object>();

    /// <summary>
    /// Returns the collection with this name, creating it when asked to; otherwise null if there is
    /// none.
    /// </summary>
    public static GamePools GetPoolsCollection(string name, bool create)
    {
        GamePools collection;
        collectionsByName.TryGetValue(name, out collection);
        // A collection destroyed meanwhile compares equal to null and is made anew.
        if (collection == null && create)
        {
            collection = new GameObject(name).AddComponent<GamePools>();
            DontDestroyOnLoad(collection.gameObject);
            collectionsByName[name] = collection;
        }

        return collection;
    }

    /// <summary>
    /// One pool per prefab, made on first request.
    /// </summary>
    public PrefabPool<T> GetPrefabPool<T>(T prefab) where T : Component
    {
        object pool;
        if (!poolsByPrefab.TryGetValue(prefab, out pool))
        {
            pool = new PrefabPool<T>(prefab, transform);
            poolsByPrefab.Add(prefab, pool);
        }

        return (PrefabPool<T>) pool;
    }
}
