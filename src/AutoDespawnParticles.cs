/*
 * Returns a particle effect to its pool on the first frame its ParticleSystem is no longer
 * emitting. The pool has to be handed in through Initialise first; without it the object logs an
 * error and calls Destroy on itself instead.
 */
using UnityEngine;

public class AutoDespawnParticles : MonoBehaviour
{
    public ParticleSystem ParticleSystem { get { return particleSystem; } }

    [SerializeField] protected ParticleSystem particleSystem;
    protected PrefabPool<AutoDespawnParticles> pool;

    protected void Reset()
    {
        particleSystem = GetComponent<ParticleSystem>();
    }

    protected void Update()
    {
        if (!particleSystem.isEmitting)
        {
            if (pool != null)
                pool.Despawn(this);
            else
            {
                Debug.LogError("Missing Pool in AutoDespawnParticles!");
                this.Destroy();
            }
        }
    }

    public void Initialise(PrefabPool<AutoDespawnParticles> pool)
    {
        this.pool = pool;
    }
}
