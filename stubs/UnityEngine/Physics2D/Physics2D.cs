// Stand-in for Unity's UnityEngine.Physics2D (Box2D world). Host hooks StepInternal (one fixed
// step: bodies move, overlaps between non-trigger colliders of different bodies are pushed apart
// with a mass-weighted impulse, then trigger/collision enter and exit messages go to each
// collider's GameObject and its body's GameObject) and ResetInternal. As in Unity, a pair needs a
// dynamic body on one side and colliders of one body never meet. Colliders are circles.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        const float ContactOffset = 0.01f; // touching colliders stay in contact within this gap
        static Dictionary<(Collider2D, Collider2D), Contact> contacts = new Dictionary<(Collider2D, Collider2D), Contact>();

        class Contact
        {
            public Collider2D a, b;
            public Rigidbody2D ba, bb;
            public bool trigger;
        }

        public static void ResetInternal()
        {
            gravity = new Vector2(0f, -9.81f);
            contacts.Clear();
        }

        internal static List<Collider2D> LiveColliders()
        {
            var list = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>()) if (c.enabled) list.Add(c.Refresh());
            return list;
        }

        static bool Meet(Collider2D a, Collider2D b) =>
            (a.dynamic || b.dynamic) && !ReferenceEquals(a.body, b.body);

        public static void StepInternal()
        {
            float dt = Time.fixedDeltaTime;
            foreach (Rigidbody2D r in Object.FindObjectsOfType<Rigidbody2D>()) r.Integrate(dt);
            List<Collider2D> cols = LiveColliders(), solid = cols.FindAll(c => !c.isTrigger);
            for (int pass = 0, found = 1; pass < 4 && found > 0; pass++)
            {
                found = 0;
                for (int i = 0; i < solid.Count; i++)
                    for (int j = i + 1; j < solid.Count; j++)
                    {
                        Collider2D a = solid[i], b = solid[j];
                        if (!Meet(a, b) || !Touch(a, b, 0f, out Vector2 n, out float d)) continue;
                        Separate(a.body, b.body, n, d, cols);
                        found++;
                    }
            }
            // Colliders keep their creation order, so a pair's key stays the same from step to step.
            var before = contacts;
            contacts = new Dictionary<(Collider2D, Collider2D), Contact>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!Meet(a, b) || !Touch(a, b, trigger ? 0f : ContactOffset, out _, out _)) continue;
                    contacts[(a, b)] = new Contact { a = a, b = b, ba = a.body, bb = b.body, trigger = trigger };
                }
            foreach (var e in before)
                if (!contacts.TryGetValue(e.Key, out Contact c) || c.trigger != e.Value.trigger) Send(e.Value, "Exit");
            foreach (var e in contacts)
                if (!before.TryGetValue(e.Key, out Contact c) || c.trigger != e.Value.trigger) Send(e.Value, "Enter");
        }

        // Pushes the pair apart along n (from a to b) by the overlap d, shared by inverse mass, and
        // removes their approaching speed (no bounce, as with Unity's default material).
        static void Separate(Rigidbody2D a, Rigidbody2D b, Vector2 n, float d, List<Collider2D> cols)
        {
            float ia = a != null ? a.InverseMass : 0f, ib = b != null ? b.InverseMass : 0f, s = ia + ib;
            if (s == 0f || d <= 0f) return;
            if (ia > 0f) Shift(a, n * (-d * ia / s), cols);
            if (ib > 0f) Shift(b, n * (d * ib / s), cols);
            float approach = Vector2.Dot((b != null ? b.ContactVelocity : Vector2.zero) - (a != null ? a.ContactVelocity : Vector2.zero), n);
            if (approach >= 0f) return;
            if (ia > 0f) a.velocity += n * (approach * ia / s);
            if (ib > 0f) b.velocity -= n * (approach * ib / s);
        }

        static void Shift(Rigidbody2D body, Vector2 by, List<Collider2D> cols)
        {
            body.position += by;
            foreach (Collider2D c in cols) if (c.body == body) c.center += by;
        }

        static void Send(Contact c, string phase)
        {
            Send(c.a, c.ba, c.b, c.bb, c.trigger, phase);
            Send(c.b, c.bb, c.a, c.ba, c.trigger, phase);
        }

        static void Send(Collider2D self, Rigidbody2D body, Collider2D other, Rigidbody2D otherBody, bool trigger, string phase)
        {
            if (self == null) return; // destroyed: only the other side hears of it
            object arg = trigger ? (object)other : new Collision2D { collider = other, otherCollider = self, rigidbody = otherBody, otherRigidbody = body };
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            self.gameObject.SendMessage(message, arg);
            if (body != null && body.gameObject != self.gameObject) body.gameObject.SendMessage(message, arg);
        }

        // Whether two circles overlap (or lie within slop of each other); n points from a to b and
        // d is the overlap depth (negative for a gap).
        internal static bool Touch(Collider2D a, Collider2D b, float slop, out Vector2 n, out float d)
        {
            Vector2 delta = b.center - a.center;
            float reach = a.size + b.size + slop;
            if (delta.sqrMagnitude >= reach * reach) { n = Vector2.zero; d = -slop; return false; }
            float m = delta.magnitude;
            n = m > 1e-6f ? delta / m : Vector2.right;
            d = a.size + b.size - m;
            return d > -slop;
        }
    }
}
