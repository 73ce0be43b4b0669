using UnityEngine;

/// <summary>
/// Moves its body during a physics step. A carried body (a moving floor's passenger) is shifted at
/// once and keeps its own velocity, so a fighter still walks while carried; a driven body goes to
/// its target through Rigidbody2D.MovePosition, and a carry in the same step moves that target.
/// </summary>
public class RigidbodyMover : MonoBehaviour
{
    private Vector2 drivenPosition;
    private float drivenTime = -1;

    public Rigidbody2D Rigidbody { get; private set; }

    /// <summary>
    /// Where the body will be after this step's moves.
    /// </summary>
    public Vector2 NextPosition
    {
        get { return drivenTime == Time.fixedTime ? drivenPosition : Rigidbody.position; }
    }

    protected void Awake()
    {
        Rigidbody = GetComponent<Rigidbody2D>();
    }

    public void MovePosition(Vector2 position, bool carried)
    {
        if (carried && drivenTime != Time.fixedTime)
        {
            Rigidbody.position = position;
            return;
        }

        Rigidbody.MovePosition(position);
        drivenPosition = position;
        drivenTime = Time.fixedTime;
    }
}
