using System.IO;
using Rewired;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 12 (options) through the start, then the options' rules: edits in place count as changes,
/// and a gamepad source shows its player's cursor once the pad is plugged in.
/// </summary>
[Collection("Engine")]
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

        string again = HostRun.Run("connect 1\npress system Submit\npress system Submit\npoint 1 Logo\npress 1 Submit\nwait 1\npoint 1 Options\npress 1 Submit\nwait 1\n"
            + "point 1 InputOptions\npress 1 Submit\nwait 1\nscreen\n", prefs);
        Assert.Contains("InputIcon1 \"Gamepad\"\n  InputText1 \"1\"", again);
    }

    [Fact]
    public void AnEditInPlaceIsAModificationUntilApplied()
    {
        Engine.Reset();
        PlayerPrefs.FilePath = Path.GetTempFileName();
        GameOptions.Load();
        Assert.False(GameOptions.WereModified);
        GameOptions.Current.PlayersInputSourceIndices[2] = 0;
        Assert.True(GameOptions.WereModified);
        GameOptions.Apply();
        Assert.False(GameOptions.WereModified);
        Assert.True(ReInput.players.GetPlayer(2).controllers.hasMouse);
    }

    [Fact]
    public void AGamepadPlayersCursorShowsOnceThePadIsPluggedIn()
    {
        string[] screens = HostRun.Run("screen\nconnect 1\nscreen\n").Split("--- screen");
        Assert.DoesNotContain("Cursor2", screens[1]);
        Assert.Contains("Cursor2", screens[2]);
    }
}
