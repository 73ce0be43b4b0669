using UnityEngine;

/// <summary>
/// Exposes the collider of its object, whose overlaps tell what touches it (the bodies on a moving
/// floor, the floor under a fighter).
/// </summary>
public class Sensor : MonoBehaviour
{
    public Collider2D Collider { get; private set; }

    protected void Awake()
    {
        Collider = GetComponent<Collider2D>();
    }
}
