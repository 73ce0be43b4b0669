// Stand-in for Unity's UnityEngine.Rigidbody2D and its enums: a body whose position and rotation
// are its Transform's; Physics2D.StepInternal integrates forces, impulses, gravity and linear drag
// (Box2D's v *= 1 / (1 + drag * dt)) and applies MovePosition targets at the next step.

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public enum ForceMode2D { Force, Impulse }
    public enum RigidbodySleepMode2D { NeverSleep, StartAwake, StartAsleep }
    public enum CollisionDetectionMode2D { Discrete, Continuous }

    public sealed class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType;
        public float mass = 1f, drag, gravityScale = 1f;
        public RigidbodySleepMode2D sleepMode = RigidbodySleepMode2D.StartAwake;
        public CollisionDetectionMode2D collisionDetectionMode;
        Vector2 v, force;
        Vector2? target;
        internal Vector2 stepVelocity; // how far the last step moved the body, per second
        bool driven; // the last step moved the body to a MovePosition target

        public Vector2 velocity { get => v; set => v = value; }
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        public float rotation { get => transform.rotation.eulerAngles.z; set => transform.rotation = Quaternion.Euler(0f, 0f, value); }

        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) v += f / mass;
            else force += f;
        }
        public void MovePosition(Vector2 p) => target = p;

        internal void Integrate(float dt)
        {
            if (bodyType == RigidbodyType2D.Dynamic)
                v = (v + (Physics2D.gravity * gravityScale + force / mass) * dt) * (1f / (1f + drag * dt));
            force = Vector2.zero;
            Vector2 p = position, next = bodyType == RigidbodyType2D.Static ? p : target ?? p + v * dt;
            // A MovePosition target stands in for the velocity's move in this step; velocity is kept.
            stepVelocity = (next - p) / dt;
            driven = target.HasValue;
            if (next.x != p.x || next.y != p.y) position = next;
            target = null;
        }

        internal Vector2 ContactVelocity => bodyType == RigidbodyType2D.Dynamic && !driven ? v : stepVelocity;
        internal float InverseMass => bodyType == RigidbodyType2D.Dynamic && mass > 0f ? 1f / mass : 0f;
    }
}
