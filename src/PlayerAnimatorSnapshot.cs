/*
 * Serializable value snapshot of a player's animator: server and client times, state hash,
 * normalised time, speed multiplier and movement flags.
 */
using System;

[Serializable]
public struct PlayerAnimatorSnapshot
{
    public float ServerTime;
    public float ClientTime;
    public int StateNameHash;
    public float AnimationNormalisedTime;
    public float AnimatorSpeedMultiplier;
    public bool IsWalking;
    public bool IsCharging;
    public bool IsRunning;
}
