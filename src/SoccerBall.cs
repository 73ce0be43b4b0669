/*
 * Animates a ball from its rigidbody velocity on each physics step. While the squared speed is at
 * most MaxVelocity, the animator speed is that squared speed times VelocityFactor, and
 * objectToRotate points along the velocity in the body's local frame. Above that limit the
 * animation is paused. Nothing happens unless all three references are set.
 */
using UnityEngine;

public class SoccerBall : MonoBehaviour {

    [SerializeField] Rigidbody2D rigidBody;
    [SerializeField] Animator animator;
    [SerializeField] Transform objectToRotate;

    public float StasisVelocityThreshold = 0.005f;

    public float MaxVelocity = 10.0f;
    public float VelocityFactor = 1.0f;

    protected void FixedUpdate()
    {
        if(rigidBody != null && animator != null && objectToRotate != null)
        {
            float sqrVelocityLength = rigidBody.velocity.sqrMagnitude;
            // The limit is compared against the squared speed, so the default of 10 is passed at a
            // speed of about 3.16.
            if (sqrVelocityLength > MaxVelocity)
            {
                animator.speed = 0.0f;
            }
            else
            {
                animator.speed = sqrVelocityLength * VelocityFactor;

                var relativeVelocity = rigidBody.transform.InverseTransformDirection(rigidBody.velocity);
                float angle = Mathf.Atan2(relativeVelocity.y, relativeVelocity.x) * Mathf.Rad2Deg;
                // A global rotation is set from a local-frame angle, so turning the body changes
                // where the child points.
                objectToRotate.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            }
        }
    }

    protected void Reset()
    {
        rigidBody = GetComponent<Rigidbody2D>();
        animator = GetComponentInChildren<Animator>();
        objectToRotate = animator.transform;
    }
}
