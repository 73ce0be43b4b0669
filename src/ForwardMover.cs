/*
 * Physics mover that pushes its rigidbody along its own up axis with impulses, either on every
 * physics step or only once after each spawn, and raises Spawned, Despawned and Destroyed events
 * around its pooled life. OnSpawn arms the first impulse and resets a SpriteVisibilityChecker that
 * Update feeds each frame. CanBeDespawned turns true once the sprites have been seen and are then
 * all out of view, unless automatic despawn is switched off.
 */
using UnityEngine;

public class ForwardMover : PhysicsMover
{
    public event PassingObjectEventHandler Spawned;
    public event PassingObjectEventHandler Despawned;
    public event PassingObjectEventHandler Destroyed;

    public bool DoNotDespawnAutomatically;
    public bool IsForceAddedOnlyOnSpawn;
    private bool mustAddFirstForce;

    private SpriteVisibilityChecker visibilityChecker = new SpriteVisibilityChecker();

    protected virtual void OnDestroy()
    {
        if (Destroyed != null)
            Destroyed(this);
    }

    protected virtual void Update()
    {
        visibilityChecker.Update();
    }

    protected override void Move(float force)
    {
        // With IsForceAddedOnlyOnSpawn set, only the first physics step after OnSpawn pushes,
        // because mustAddFirstForce is cleared right away.
        if (!IsForceAddedOnlyOnSpawn || mustAddFirstForce)
        {
            mustAddFirstForce = false;
            Rigidbody.AddForce(Rigidbody.transform.up * force, ForceMode2D.Impulse);
        }
    }

    public override void OnSpawn(float rotation, float force)
    {
        base.OnSpawn(rotation, force);

        mustAddFirstForce = true;

        // The child renderers are looked up on the first spawn only and reused by every later
        // spawn.
        if (visibilityChecker.SpriteRenderers == null)
            visibilityChecker.SpriteRenderers = Rigidbody.GetComponentsInChildren<SpriteRenderer>();

        visibilityChecker.Reset();

        if (Spawned != null)
            Spawned(this);
    }

    public override void OnDespawn()
    {
        base.OnDespawn();

        if (Despawned != null)
            Despawned(this);
    }

    public override bool CanBeDespawned()
    {
        return !DoNotDespawnAutomatically && visibilityChecker.VisibilityLost;
    }

    public delegate void PassingObjectEventHandler(ForwardMover forwardMover);
}
