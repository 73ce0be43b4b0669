/*
 * Creates NumSparkles copies of a prefab as children, all at once when both step values are zero
 * or less, or otherwise one at a time.
 */
using UnityEngine;

public class ObjectSpawner : MonoBehaviour
{
    public float MinSpawnStep;
    public float MaxSpawnStep;
    public int NumSparkles = 100;

    [SerializeField]
    private GameObject prefab;

    /// <summary>
    /// Starts at 0, so the first timed spawn happens on the first Update.
    /// </summary>
    private float spawningTimer;
    private int spawnCount;

    /// <summary>
    /// Each read picks a new random gap between MinSpawnStep and MaxSpawnStep.
    /// </summary>
    private float spawningTime
    {
        get { return Random.Range(MinSpawnStep, MaxSpawnStep); }
    }

    private void Awake()
    {
        if (MinSpawnStep > 0 || MaxSpawnStep > 0)
        {
            spawnCount = NumSparkles;
        }
        else
        {
            for (int i = 0; i < NumSparkles; i++)
            {
                Instantiate(prefab, transform);
            }
        }
    }

    private void Update()
    {
        if (spawnCount > 0)
        {
            spawningTimer -= Time.deltaTime;
            if (spawningTimer <= 0)
            {
                Instantiate(prefab, transform);
                spawnCount--;
                spawningTimer = spawningTime;
            }
        }
    }
}
