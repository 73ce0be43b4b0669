/*
 * A PhysicsMover that launches its body with one impulse on the first Move after each spawn. The
 * direction comes from the spawn rotation plus ForwardOffset. The body can be despawned once its
 * sprites have lost visibility, unless DoNotDespawnAutomatically is set.
 */
using UnityEngine;

public class BallThrower : PhysicsMover
{
    public bool DoNotDespawnAutomatically;
    public float ForwardOffset;

    private float rotation;

    /// <summary>
    /// Set on each spawn and cleared by the first Move, so later Moves add no force.
    /// </summary>
    private bool mustAddFirstForce;

    private SpriteVisibilityChecker visibilityChecker = new SpriteVisibilityChecker();

    public override void OnSpawn(float rotation, float force)
    {
        base.OnSpawn(rotation, force);
        this.rotation = rotation + ForwardOffset;
        // The body's own rotation is zeroed. The launch direction uses only the stored angle.
        this.Rigidbody.rotation = 0;
        this.mustAddFirstForce = true;

        // The renderers are collected once, on the first spawn. The checker is reset on every
        // spawn.
        if (visibilityChecker.SpriteRenderers == null)
        {
            visibilityChecker.SpriteRenderers = this.Rigidbody.GetComponentsInChildren<SpriteRenderer>();
        }
        visibilityChecker.Reset();
    }

    protected virtual void Update()
    {
        this.visibilityChecker.Update();
    }

    protected override void Move(float force)
    {
        if (mustAddFirstForce)
        {
            this.mustAddFirstForce = false;
            // Degrees become a unit vector. For example, a rotation of 90 gives theta π/2 and
            // direction (0,1), an upward impulse of size force.
            var theta = this.rotation * Mathf.Deg2Rad;
            var direction = new Vector2(Mathf.Cos(theta),Mathf.Sin(theta));

            this.Rigidbody.AddForce(direction * force, ForceMode2D.Impulse);
        }
    }

    public override bool CanBeDespawned()
    {
        return !this.DoNotDespawnAutomatically && visibilityChecker.VisibilityLost;
    }
}
