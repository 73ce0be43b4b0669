using System.IO;
using Xunit;

/// <summary>
/// Job 12 (options) through the start: the language cycles, and the input sources are kept across
/// starts and decide who can play.
/// </summary>
public class OptionsTests
{
    [Fact]
    public void LanguageCyclesAndTheInputSourceIsKeptAcrossStarts()
    {
        var prefs = ("SUMO_PREFS", Path.GetTempFileName());
        string[] screens = HostRun.Run(HostRun.Script("options.txt"), prefs).Split("--- screen");
        Assert.Contains("Language \"Spanish\"", screens[2]);
        Assert.Contains("Language \"French\"", screens[3]);
        Assert.Contains("InputIcon1 \"MouseAndKeyboard\"", screens[4]);
        Assert.DoesNotContain("Cursor1", screens[5]);

        // Player 1 is now on gamepad 1, which player 2 holds too and takes: player 1 gets no input.
        string[] again = HostRun.Run("connect 1\naxis 0 Navigate_Vertically 1\naxis 0 Navigate_Vertically 0\nscreen\n"
            + "axis 1 Navigate_Vertically 1\naxis 1 Navigate_Vertically 0\npress 1 Submit\npress 1 Submit\n"
            + "point 1 Logo\npress 1 Submit\nwait 1\npoint 1 Options\npress 1 Submit\nwait 1\npoint 1 InputOptions\npress 1 Submit\nwait 1\nscreen\n", prefs).Split("--- screen");
        Assert.Contains("UsernameInputField [button] [selected]", again[1]);
        Assert.Contains("InputIcon1 \"Gamepad\"\n  InputText1 \"1\"", again[2]);
    }
}
