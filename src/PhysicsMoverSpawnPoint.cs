/*
 * A spawn location that raises ReadyToSpawn when it may take a new mover, and places that mover
 * within a random radius, using a rotation and force drawn from MoverConfig. FixedUpdate first
 * counts down an initial delay and raises the event when it runs out. After a Spawn call, a random
 * interval timer runs; when it expires, the point forgets its mover and raises the event again.
 * Spawn may be called from inside the handler or later.
 */
using UnityEngine;

public class PhysicsMoverSpawnPoint : MonoBehaviour
{
    public event SpawnPointEventHandler ReadyToSpawn;

    public float SpawnDelay;
    public bool IgnoreDelay;
    public float MinSpawnInterval;
    public float MaxSpawnInterval;
    public float RandomPositionTreshold;
    public MoverConfig MoverConfig;

    private float spawnIntervalTimer;
    private float delayTimer;
    private PhysicsMover spawnedObject;

    /// <summary>
    /// Readiness depends only on the interval timer clearing spawnedObject, not on whether the
    /// mover has despawned.
    /// </summary>
    public bool IsReady { get { return spawnedObject == null; } }
    private float spawnInterval { get { return Random.Range(MinSpawnInterval, MaxSpawnInterval); } }

    protected virtual void Awake()
    {
        if (!IgnoreDelay)
            delayTimer = SpawnDelay > 0.0f ? SpawnDelay : Mathf.Epsilon;
        else
            delayTimer = spawnInterval;
    }

    protected virtual void FixedUpdate()
    {
        if (delayTimer > 0.0f)
        {
            delayTimer -= Time.fixedDeltaTime;
            if (delayTimer <= 0.0f)
            {
                if (spawnedObject == null)
                {
                    if (ReadyToSpawn != null)
                        ReadyToSpawn(this);
                    // If a handler spawned synchronously, Spawn has already set an interval, and
                    // this rolls a fresh one.
                    if (spawnedObject != null)
                        spawnIntervalTimer = spawnInterval;
                }
            }
            else
                return;
        }

        if (spawnedObject != null)
        {
            spawnIntervalTimer -= Time.fixedDeltaTime;
            if (spawnIntervalTimer <= 0.0f)
            {
                // The mover is forgotten before the event, so IsReady is already true inside the
                // handlers.
                spawnedObject = null;
                if (ReadyToSpawn != null)
                    ReadyToSpawn(this);
            }
        }
    }

    public void Spawn(PhysicsMover mover)
    {
        float angle = Random.Range(0.0f, Mathf.PI * 2.0f);
        var randomDirection = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0.0f);
        Vector3 position = transform.position + randomDirection * Random.Range(0.0f, RandomPositionTreshold);

        spawnedObject = mover;
        spawnedObject.Rigidbody.transform.position = position;
        spawnedObject.Rigidbody.gameObject.SetActive(true);

        spawnIntervalTimer = spawnInterval;

        // Abs lets a negative RotationRange work too; for example, Rotation 90 with range 40 gives
        // an angle from 70 to 110.
        float range = Mathf.Abs(MoverConfig.RotationRange * 0.5f);
        mover.OnSpawn(MoverConfig.Rotation + Random.Range(-range, range), MoverConfig.Force);
    }

    protected void OnDrawGizmos()
    {
        Color color = Gizmos.color;
        Gizmos.color = Color.magenta;
        Gizmos.DrawSphere(transform.position, 1.0f);

        // The lines show the two ends of the rotation range, drawn 90 degrees further round than
        // the value passed to OnSpawn.
        var dir = new Vector3(1.0f, 0.0f, 1.0f);

        Gizmos.DrawLine(transform.position, transform.position + Quaternion.Euler(0.0f, 0.0f, 90.0f + MoverConfig.Rotation - 0.5f * MoverConfig.RotationRange) * dir);
        Gizmos.DrawLine(transform.position, transform.position + Quaternion.Euler(0.0f, 0.0f, 90.0f + MoverConfig.Rotation + 0.5f * MoverConfig.RotationRange) * dir);

        Gizmos.color = new Color(1.0f, 0.0f, 1.0f, 0.3f);
        Gizmos.DrawWireSphere(transform.position, RandomPositionTreshold);
        Gizmos.color = color;
    }

    public delegate void SpawnPointEventHandler(PhysicsMoverSpawnPoint physicsMoverSpawnPoint);
}
