using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Instances of one prefab: Spawn reuses a despawned instance before instantiating a new one.
/// </summary>
public class PrefabPool<T> where T : Component
{
    private readonly T prefab;
    private readonly Transform despawnedParent;
    private readonly Stack<T> despawnedInstances = new Stack<T>();

    public PrefabPool(T prefab, Transform despawnedParent)
    {
        this.prefab = prefab;
        this.despawnedParent = despawnedParent;
    }

    public T Spawn()
    {
        while (despawnedInstances.Count > 0)
        {
            T instance = despawnedInstances.Pop();
            // An instance destroyed while despawned (e.g. with its collection) is dropped.
            if (instance != null)
            {
                instance.gameObject.SetActive(true);
                return instance;
            }
        }

        return Object.Instantiate(prefab);
    }

    /// <summary>
    /// Deactivates the instance and keeps it under the pools collection for reuse.
    /// </summary>
    public void Despawn(T instance)
    {
        instance.gameObject.SetActive(false);
        instance.transform.SetParent(despawnedParent, false);
        despawnedInstances.Push(instance);
    }
}
