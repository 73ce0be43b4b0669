/*
 * Pools pairs of a mover and a rigidbody and hands them to spawn points. Awake subscribes to every
 * spawn point's ReadyToSpawn, creates a Pool child and preloads PreloadCount instances, each a
 * copy of moverPrefab nested under a copy of a prefab body. Points that raise the event wait in a
 * list. Unless SpawnManually is set, each FixedUpdate spawns at one random ready point and then
 * returns to the pool every spawned instance whose mover reports CanBeDespawned. Other code can
 * call Spawn with a chosen point or a random one.
 */
using UnityEngine;
using System.Collections.Generic;

public class PhysicsMoverSpawner : MonoBehaviour
{
    [SerializeField] private PhysicsMover moverPrefab;
    public int PreloadCount = 10;
    [SerializeField] private List<Rigidbody2D> prefabs = new List<Rigidbody2D>();
    [SerializeField] private List<PhysicsMoverSpawnPoint> spawnPoints = new List<PhysicsMoverSpawnPoint>();

    public bool SpawnManually;
    public bool LogMessages;

    private List<PhysicsMoverSpawnPoint> readySpawnPoints = new List<PhysicsMoverSpawnPoint>();
    private List<Instance> spawnedInstances = new List<Instance>();
    private Queue<Instance> despawnedInstances;
    private Transform poolTransform;

    public int SpawnPointsCount { get { return spawnPoints.Count; } }

    public int ReadySpawnPointsCount { get { return readySpawnPoints.Count; } }

    private void Awake()
    {
        var poolGameObject = new GameObject("Pool");
        poolGameObject.transform.SetParent(transform);

        for (int i = 0; i < spawnPoints.Count; i++)
        {
            if (spawnPoints[i] != null)
                spawnPoints[i].ReadyToSpawn += OnSpawnPointReadyToSpawn;
        }

        despawnedInstances = new Queue<Instance>(PreloadCount);

        // Prefabs are drawn like a shuffled deck: each index is used once before the list refills,
        // so 3 prefabs and PreloadCount 7 give every prefab two or three copies. When PreloadCount
        // is above zero, prefabs must not be empty.
        var indexList = new List<int>();
        for (int i = 0; i < prefabs.Count; i++)
            indexList.Add(i);

        for (int i = 0; i < PreloadCount; i++)
        {
            int randomIndex = Random.Range(0, indexList.Count);
            var prefab = prefabs[indexList[randomIndex]];
            indexList.RemoveAt(randomIndex);
            if (indexList.Count == 0)
            {
                for (int j = 0; j < prefabs.Count; j++)
                    indexList.Add(j);
            }

            var instance = new Instance().Reset(poolGameObject.transform, Instantiate(moverPrefab), Instantiate(prefab));
            despawnedInstances.Enqueue(instance);
        }

        // The preload loop uses the local transform directly; poolTransform is needed from here on
        // by Spawn and the despawn step.
        poolTransform = poolGameObject.transform;
    }

    private void OnSpawnPointReadyToSpawn(PhysicsMoverSpawnPoint physicsMoverSpawnPoint)
    {
        if(LogMessages)
            Debug.Log(physicsMoverSpawnPoint.name + " is ready to spawn");
        // Entries are not de-duplicated; each successful Spawn takes out one entry.
        readySpawnPoints.Add(physicsMoverSpawnPoint);
    }

    private void FixedUpdate()
    {
        if (!SpawnManually)
        {
            Rigidbody2D ignored;
            PhysicsMoverSpawnPoint ignored2;
            Spawn(out ignored, out ignored2);
        }

        // Despawning runs after spawning within the same physics step.
        DespawnReadyInstances();
    }

    private void DespawnReadyInstances()
    {
        // Going backwards keeps the remaining indices valid while RemoveAt shifts the later
        // entries.
        for (int i = spawnedInstances.Count - 1; i >= 0; i--)
        {
            if (spawnedInstances[i].PhysicsMover.CanBeDespawned())
            {
                var instance = spawnedInstances[i];
                if (LogMessages)
                    Debug.Log(instance.Rigidbody.name + " can be despawned");
                spawnedInstances.RemoveAt(i);
                // The instance is re-parented and deactivated before OnDespawn raises its events,
                // so listeners see it back in the pool.
                instance.Reset(poolTransform, instance.PhysicsMover, instance.Rigidbody);
                despawnedInstances.Enqueue(instance);
                instance.PhysicsMover.OnDespawn();
            }
        }
    }

    public bool Spawn(PhysicsMoverSpawnPoint spawnPoint, out Rigidbody2D spawnedObject)
    {
        // Only points that raised ReadyToSpawn and have not been used since are accepted; any
        // other point gives false and null.
        if (readySpawnPoints.Contains(spawnPoint))
        {
            readySpawnPoints.Remove(spawnPoint);
            Instance instance = null;

            // The pool is used first. When it is empty, a new pair is made from a random prefab,
            // so the pool grows with demand. With no prefabs nothing is made, yet the point has
            // already left the ready list.
            if (despawnedInstances.Count > 0)
            {
                instance = despawnedInstances.Dequeue();
            }
            else if (prefabs.Count > 0)
            {
                int index = Random.Range(0, prefabs.Count);
                var rigidbody = Instantiate(prefabs[index]);
                var physicsMover = Instantiate(moverPrefab);
                instance = new Instance().Reset(poolTransform, physicsMover, rigidbody);
            }

            if (instance != null)
            {
                spawnedInstances.Add(instance);
                // The spawn point positions and activates the body and calls OnSpawn on the mover.
                spawnPoint.Spawn(instance.PhysicsMover);
                if(LogMessages)
                    Debug.Log(instance.Rigidbody.name + " spawned!");

                spawnedObject = instance.Rigidbody;
                return true;
            }
        }

        spawnedObject = null;
        return false;
    }
    public bool Spawn(out Rigidbody2D spawnedObject, out PhysicsMoverSpawnPoint spawnPoint)
    {
        if (readySpawnPoints.Count > 0)
        {
            // Picks one ready point uniformly at random.
            int randomIndex = Random.Range(0, readySpawnPoints.Count);
            spawnPoint = readySpawnPoints[randomIndex];
            return Spawn(spawnPoint, out spawnedObject);
        }

        spawnedObject = null;
        spawnPoint = null;
        return false;
    }

    public PhysicsMoverSpawnPoint GetSpawnPoint(int index)
    {
        // Any index out of range gives null instead of throwing.
        if (index < 0 || index >= spawnPoints.Count)
            return null;
        return spawnPoints[index];
    }

    /// <summary>
    /// Pairs a mover with its body. Reset moves both to the parent's position, parents the body to
    /// it, nests the mover under the body, deactivates the body and returns itself for chaining.
    /// </summary>
    private class Instance
    {
        public PhysicsMover PhysicsMover;
        public Rigidbody2D Rigidbody;

        public Instance Reset(Transform parent, PhysicsMover physicsMover, Rigidbody2D rigidbody)
        {
            PhysicsMover = physicsMover;
            Rigidbody = rigidbody;
            Rigidbody.transform.position = parent.position;
            Rigidbody.transform.SetParent(parent.transform);
            PhysicsMover.Rigidbody = Rigidbody;
            PhysicsMover.transform.SetParent(Rigidbody.transform);
            PhysicsMover.transform.position = parent.position;
            Rigidbody.gameObject.SetActive(false);
            return this;
        }
    }
}
