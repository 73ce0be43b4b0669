/*
 * Holds integer action ids for the game's input actions as constants, each tagged with Rewired's
 * ActionIdFieldInfo attribute, which gives a category and a friendly name.
 */
using Rewired.Dev;

/// <summary>
/// The ids do not follow declaration order: the fourteen constants use every value from 0 to 13
/// exactly once, so a new action needs an unused id such as 14.
/// </summary>
public static class InputActions
{
    /// <summary>
    /// Default category covers gameplay actions: movement axes, charge, countermove, dodge, feint,
    /// direction visibility and special ability.
    /// </summary>
    [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Move Horizontally")]
    public const int Move_Horizontally = 0;
    [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Move Vertically")]
    public const int Move_Vertically = 1;
    [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Charge")]
    public const int Charge = 2;
    /// <summary>
    /// CancelCharge is declared next to Charge but uses id 10, not 3; id 3 belongs to Countermove.
    /// </summary>
    [ActionIdFieldInfo(categoryName = "Default", friendlyName = "CancelCharge")]
    public const int CancelCharge = 10;
    [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Countermove")]
    public const int Countermove = 3;
    [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Dodge")]
    public const int Dodge = 11;
    [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Feint")]
    public const int Feint = 12;
    [ActionIdFieldInfo(categoryName = "Default", friendlyName = "ChangeDirectionVisibility")]
    public const int ChangeDirectionVisibility = 9;
    [ActionIdFieldInfo(categoryName = "Default", friendlyName = "SpecialAbility")]
    public const int SpecialAbility = 13;
    /// <summary>
    /// UI category actions take ids 4 to 8, for navigation, submit, cancel and menu.
    /// </summary>
    [ActionIdFieldInfo(categoryName = "UI", friendlyName = "Navigate Horizontally")]
    public const int Navigate_Horizontally = 4;
    [ActionIdFieldInfo(categoryName = "UI", friendlyName = "Navigate Vertically")]
    public const int Navigate_Vertically = 5;
    [ActionIdFieldInfo(categoryName = "UI", friendlyName = "Submit")]
    public const int Submit = 6;
    [ActionIdFieldInfo(categoryName = "UI", friendlyName = "Cancel")]
    public const int Cancel = 7;
    [ActionIdFieldInfo(categoryName = "UI", friendlyName = "Menu")]
    public const int Menu = 8;
}
