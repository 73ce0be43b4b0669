/*
 * Places the object at a random point on a circle of radius StartingDistanceFromPivot around
 * StartingPivot during Awake. It then tweens it with DOTween to TargetPosition after
 * MovementDelay, over MovementDuration, stepped in fixed update.
 */
using UnityEngine;
using DG.Tweening;

public class MoveTowards : MonoBehaviour
{
    public Vector3 StartingPivot;
    public float StartingDistanceFromPivot;
    public Vector3 TargetPosition;
    public float MovementDelay;
    public float MovementDuration = 1.0f;
    public Ease MovementEaseMode = Ease.Linear;

    protected void Awake()
    {
        Vector3 position = StartingPivot + StartingDistanceFromPivot * Vector3.up;
        // The point straight above the pivot is turned by a random angle of 0 to 2π radians.
        position = YMath.RotatePoint2D(StartingPivot, Random.Range(0.0f, Mathf.PI * 2.0f), position);
        transform.position = position;

        transform.DOMove(TargetPosition, MovementDuration)
                 .SetDelay(MovementDelay)
                 .SetEase(MovementEaseMode)
                 .SetUpdate(UpdateType.Fixed);
    }
}
