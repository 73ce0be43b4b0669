/*
 * Orbits a RigidbodyMover's body around Pivot at Speed degrees per second on each physics step. It
 * also turns the body to face the pivot, adding RotationOffset to the angle.
 */
using UnityEngine;

public class PhysicsRotator : MonoBehaviour
{
    [SerializeField] private RigidbodyMover rigidbodyMover;

    public Vector2 Pivot;
    public float Speed = 30.0f;
    public float RotationOffset = 90.0f;

    protected void Reset()
    {
        rigidbodyMover = GetComponent<RigidbodyMover>();
    }

    protected void Start()
    {
    }

    protected void FixedUpdate()
    {
        Vector2 position = rigidbodyMover.Rigidbody.position;

        // Speed 30 with a fixed step of 0.02 s turns the body 0.6 degrees per step.
        position = YMath.RotatePoint2D(Pivot, Speed * Mathf.Deg2Rad * Time.fixedDeltaTime, position);
        rigidbodyMover.MovePosition(position, false);

        Vector2 forwardVector = Pivot - position;
        // Atan2 gives the direction toward the pivot in degrees: with the pivot straight below, it
        // is -90 and the default offset makes the rotation 0.
        rigidbodyMover.Rigidbody.rotation = Mathf.Atan2(forwardVector.y, forwardVector.x) * Mathf.Rad2Deg + RotationOffset;
    }
}
