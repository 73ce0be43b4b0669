/// <summary>
/// Names four player death animations: sitting, tumbling, falling and drowning.
/// </summary>
public enum PlayerDeathAnimation
{
    Sitting,
    Tumbling,
    Falling,
    Drowning
}
