/*
 * Carries rigidbody movers that touch a moving or rotating floor. Each physics step it compares
 * its transform with the values it stored last time. When either one changed, it finds the
 * colliders overlapping its sensor and gives each one's first RigidbodyMover the same rotation
 * around Pivot and the same translation.
 */
using UnityEngine;

public class MovingFloor : MonoBehaviour
{
    public Vector2 Pivot;

    [SerializeField] private Sensor collisionSensor;
    private Vector2 lastPosition;
    private float lastRotation;

    private RaycastHit2D[] raycastHits = new RaycastHit2D[100];

    protected void Awake()
    {
        lastPosition = transform.position;
        lastRotation = transform.rotation.eulerAngles.z;
    }

    protected void FixedUpdate()
    {
        Vector2 newPosition = transform.position.XY();
        float newRotation = transform.rotation.eulerAngles.z;

        // This is old minus new, so subtracting it below adds the floor's motion: a move from
        // (0,0) to (1,0) gives (-1,0) and shifts riders by +1 on x.
        Vector3 deltaPosition = lastPosition - newPosition;
        float deltaRotation = newRotation - lastRotation;

        bool positionChanged = !deltaPosition.IsZero();
        bool rotationChanged = !YMath.Approximately(deltaRotation, 0.0f);

        if (positionChanged || rotationChanged)
        {
            // A zero-distance cast lists only the current overlaps, and at most 100 of them fit in
            // the reused buffer each step.
            int hitsNumber = collisionSensor.Collider.Cast(Vector2.zero, raycastHits, 0.0f, true);
            for (int i = 0; i < hitsNumber; i++)
            {
                var rigidbodyMovers = raycastHits[i].collider.transform.GetComponents<RigidbodyMover>();
                var rigidbodyMover = rigidbodyMovers.Length > 0 ? rigidbodyMovers[0] : null;

                if (rigidbodyMover != null)
                {
                    if (rotationChanged)
                    {
                        // Rotation is applied first, to the mover's NextPosition around the floor
                        // position plus Pivot, so the translation below builds on the rotated
                        // point.
                        rigidbodyMover.MovePosition(YMath.RotatePoint2D(newPosition + Pivot, deltaRotation * Mathf.Deg2Rad, rigidbodyMover.NextPosition), true);
                        rigidbodyMover.Rigidbody.rotation += deltaRotation;
                    }

                    if (positionChanged)
                        rigidbodyMover.MovePosition(rigidbodyMover.NextPosition - deltaPosition.XY(), true);
                }
            }

            // Stored only when something changed, because otherwise the values are already equal.
            lastPosition = newPosition;
            lastRotation = newRotation;
        }
    }
}
