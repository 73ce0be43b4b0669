/*
 * Launch settings for a mover; every read of Force rolls a new random value between MinForce and
 * MaxForce.
 */
using UnityEngine;

[System.Serializable]
public struct MoverConfig
{
    public float MinForce;
    public float MaxForce;
    public float Rotation;
    public float RotationRange;

    public float Force { get { return Random.Range(MinForce, MaxForce); } }
}
