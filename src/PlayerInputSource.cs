using Rewired;

/// <summary>
/// An input source a player can play with: the mouse and keyboard, or one gamepad.
/// </summary>
public class PlayerInputSource
{
    /// <summary>
    /// The player slots, one Rewired player each.
    /// </summary>
    public const int PlayersCount = 4;

    /// <summary>
    /// Index 0 is the mouse and keyboard; index N is the Nth connected gamepad, shown as N.
    /// </summary>
    public static readonly PlayerInputSource[] AvailableSources =
    {
        new PlayerInputSource(0), new PlayerInputSource(1), new PlayerInputSource(2), new PlayerInputSource(3), new PlayerInputSource(4)
    };

    private readonly int gamepadNumber;

    private PlayerInputSource(int gamepadNumber)
    {
        this.gamepadNumber = gamepadNumber;
    }

    /// <summary>
    /// Leaves the player with this source's controllers only; a gamepad that is not connected
    /// leaves it with none.
    /// </summary>
    public void AssignTo(Player player)
    {
        player.controllers.ClearAllControllers();
        if (this.gamepadNumber == 0)
        {
            player.controllers.AddController(ReInput.controllers.Keyboard, false);
            player.controllers.AddController(ReInput.controllers.Mouse, false);
        }
        else if (this.gamepadNumber <= ReInput.controllers.joystickCount)
        {
            player.controllers.AddController(ReInput.controllers.Joysticks[this.gamepadNumber - 1], true);
        }
    }
}
