/// <summary>
///   Gameplay actions read by the input sender, each with the id of its action in
///   <see cref="InputActions" />, so the Rewired ids match.
/// </summary>
public enum ActionID
{
  horizontal = InputActions.Move_Horizontally,
  vertical = InputActions.Move_Vertically,
  charge = InputActions.Charge,
  cancel_charge = InputActions.CancelCharge,
  counter = InputActions.Countermove,
  dodge = InputActions.Dodge,
  feint = InputActions.Feint,
  special = InputActions.SpecialAbility
}
