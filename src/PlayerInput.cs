using System;
using UnityEngine;

/// <summary>
///   One sample of a player's input, stamped with the network clock. Sent whole in a command.
/// </summary>
[Serializable]
public struct PlayerInput
{
  public Vector2 Direction;
  public bool Charge;
  public bool CancelCharge;
  public bool Countermove;
  public bool Dodge;
  public bool Feint;
  public bool SpecialAbility;
  public float Time;

  /// <summary>
  ///   Compares everything but the time stamp, so an input that did not change is not sent again.
  /// </summary>
  public bool IsEqualTo(PlayerInput other)
  {
    return Direction == other.Direction
           && Charge == other.Charge
           && CancelCharge == other.CancelCharge
           && Countermove == other.Countermove
           && Dodge == other.Dodge
           && Feint == other.Feint
           && SpecialAbility == other.SpecialAbility;
  }
}
