/*
 * Base for components that drive a Rigidbody2D: FixedUpdate calls Move with the stored Force while
 * a rigidbody is assigned, and OnSpawn sets the body's rotation and that force. By default it
 * reports that it cannot be despawned.
 */
using UnityEngine;

public abstract class PhysicsMover : MonoBehaviour
{
    public Rigidbody2D Rigidbody;

    public float Force;

    protected abstract void Move(float force);

    public virtual void OnSpawn(float rotation, float force)
    {
        Rigidbody.rotation = rotation;
        Force = force;
    }

    public virtual void OnDespawn()
    {
    }

    public virtual bool CanBeDespawned()
    {
        return false;
    }

    protected virtual void FixedUpdate()
    {
        if (Rigidbody != null)
            Move(Force);
    }
}
