/*
 * Holds per-floor tuning values: addends and multipliers for drag, movement force and charge
 * force.
 */
using FullInspector;
using UnityEngine;

public class FloorMaterial : BaseBehavior
{
    public float DragAddend;
    public float MovementForceAddend;
    public float ChargeForceAddend;

    public float DragMultiplier = 1;
    public float MovementForceMultiplier = 1;
    public float ChargeForceMultiplier = 1;
}
