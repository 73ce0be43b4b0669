// Stand-in for Unity's UnityEngine.Collider2D, CircleCollider2D, RaycastHit2D and Collision2D:
// circles placed by their Transform (position, lossy scale), and Collider2D.Cast with distance 0
// (the current overlaps).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Colliders are circles only, sized by the larger absolute lossy-scale axis. Cast throws
    /// NotSupportedException for any non-zero distance and ignores its direction, so it reports
    /// only the current overlaps. Unity's Collider2D.Cast sweeps the shape along the direction
    /// instead.
    /// </summary>
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        // Cached for the current step: body, world centre and radius.
        [NonSerialized] internal Rigidbody2D body;
        [NonSerialized] internal Vector2 center;
        [NonSerialized] internal float size;
        [NonSerialized] internal bool dynamic;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal abstract Collider2D Refresh();

        public int Cast(Vector2 direction, RaycastHit2D[] results, float distance = Mathf.Infinity, bool ignoreSiblingColliders = true)
        {
            if (distance != 0f) throw new NotSupportedException("Only zero-distance casts (current overlaps) are stood in for.");
            Rigidbody2D own = Refresh().body;
            int n = 0;
            foreach (Collider2D c in Physics2D.LiveColliders())
            {
                if (n == results.Length) break;
                if (c == this || ignoreSiblingColliders && own != null && c.body == own) continue;
                if (Physics2D.Touch(this, c, 0f, out _, out _))
                    results[n++] = new RaycastHit2D { collider = c, rigidbody = c.body, transform = c.transform };
            }
            return n;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Collider2D Refresh()
        {
            Vector3 s = transform.lossyScale;
            body = attachedRigidbody;
            dynamic = body != null && body.bodyType == RigidbodyType2D.Dynamic;
            center = transform.position;
            size = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            return this;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Rigidbody2D rigidbody;
        public Transform transform;
    }

    public class Collision2D
    {
        public Collider2D collider, otherCollider;
        public Rigidbody2D rigidbody, otherRigidbody;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }
}
