using FullInspector;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
///   This object determines the look and/or properties of a character. It can ovveride the hard-coded properties of the
///   character this skin is applied to.
/// </summary>
[CreateAssetMenu(menuName = "Circle of Sumo/Skins/Character Skin")]
public class CharacterSkin : ScriptableObject
{
  /// <summary>
  ///   Name of the skin. Set this same name on the playerprefs to choose this skin.
  /// </summary>
  public string SkinName;

  public AnimatorOverrideController AnimatorController;

  [FormerlySerializedAs("Portrait")] public Sprite UnlockedPortrait;
  public Sprite LockedPortrait;

  public bool IsLocked = false;

  /// <summary>
  /// Each Override flag decides whether the value next to it replaces the character's built-in
  /// property.
  /// </summary>
  public bool OverrideMass;
  public float Mass;

  public bool OverrideChargeForce;
  public AnimationCurve ChargeForce;

  public bool OverrideMovementForce;
  public float MovementForce;
  public bool OverrideColliderRadius;
  public float ColliderRadius;

  public Sprite Portrait
  {
    get
    {
      // Locked skins show LockedPortrait no matter what UnlockedPortrait holds.
      return IsLocked ? LockedPortrait : UnlockedPortrait;
    }
  }
}
