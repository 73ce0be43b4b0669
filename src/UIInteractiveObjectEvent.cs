/// <summary>
/// Six events for interactive UI objects: submit, cancel, select, deselect, enable and disable.
/// </summary>
public enum UIInteractiveObjectEvent
{
    Submit,
    Cancel,
    Select,
    Deselect,
    Enable,
    Disable
}
