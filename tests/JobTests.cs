/*
 * Runs host scripts for cursor input, arena behaviours, the pause menu and small UI parts, then
 * asserts on the printed screens and log lines. Screen indices follow the order of the screen
 * commands in each script. Positions pulls every printed coordinate pair of a sprite out of the
 * whole output, so movement is judged across all screens rather than one.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs that no other issue tests, each run from the start on a script.
/// </summary>
public class JobTests
{
    [Fact]
    public void GamepadCursorMovesByStickSubmitsUnderItAndHidesWhenUnplugged()
    {
        // Gamepad 1's cursor prints as Cursor2. The stick moves it down onto Play, and Submit
        // opens the player selection, where Skin1 shows. Unplugging the gamepad then removes the
        // cursor.
        string output = HostRun.Run(HostRun.ToMainMenu + "connect 1\npoint 1 Controls\naxis 1 Navigate_Vertically 1\nwait 0.45\n"
            + "axis 1 Navigate_Vertically 0\nscreen\npress 1 Submit\nwait 0.3\ndisconnect 1\nscreen\n");
        string[] screens = output.Split("--- screen");
        Assert.Contains("Cursor2 [cursor at 960, 690]", screens[1]);
        Assert.Contains("Skin1 [button]", screens[2]);
        Assert.DoesNotContain("Cursor2", screens[2]);
    }

    [Fact]
    public void ArenaTourRunsEveryArenaBehaviour()
    {
        // Seed 0 replaces HostRun's default of 1, so the tour draws different random values.
        string output = HostRun.Run(HostRun.Script("arenas.txt"), ("SUMO_SEED", "0"));
        string[] screens = output.Split("--- screen");
        Assert.Contains("Script ended", output);
        Assert.Matches(@"fighter Player2 \(0\.00, -2\.[0-9]+\) out", screens[2]);
        Assert.Contains(Positions(output, "Train\\(Clone\\)"), p => p.magnitude < 4.5f);
        Assert.Matches(@"sprite Train\(Clone\) \(0\.00, [5-9]\.[0-9]+\)", screens[6]);
        Assert.Matches(@"fighter Player1 \(-?0\.00, [5-9]\.[0-9]+\) out", screens[6]);
        Assert.Contains("Carousel plays", output);
        Assert.Contains("Lantern plays Animation4", output);
        Assert.Matches(@"Horse1 \([^)]*\) turned", output);
        // Every printed Horse1 position lies 3.45 to 3.55 from the origin, so the horse keeps to a
        // circle about 3.5 wide in radius.
        Assert.All(Positions(output, "Horse1"), p => Assert.InRange(p.magnitude, 3.45f, 3.55f));
        Assert.Contains(screens, s => s.Contains("SlidingFloor") && !s.Contains("Player3 (2.00, 0.00)"));
        Assert.Contains("sprite Bird (6.00, 4.00)", output);
        Assert.Contains("ThrownBall(Clone)", output);
        Assert.Matches(@"BallSprite \([^)]*\) turned", output);
        // More than one distinct position means the butterfly moved between screens.
        Assert.True(Positions(output, "Butterfly1").Distinct().Count() > 1);
        Assert.Contains("Sparkle(Clone)", output);
        // Index 0 holds the text before the first screen, so a match must come later. The
        // particles must be gone again by the following screen.
        int ringOut = Array.FindIndex(screens, s => s.Contains("particles RingOutParticles(Clone)"));
        Assert.True(ringOut > 0);
        Assert.DoesNotContain("RingOutParticles", screens[ringOut + 1]);
    }

    [Fact]
    public void PauseMenuPausesResumesAndLeavesForTheMainMenu()
    {
        // The game is paused after 2 s. Move input sent while paused leaves Player1 where it was,
        // and after Resume the fighter moves away. Leaving for the main menu brings back a cursor
        // and no fighters.
        string output = HostRun.Run(HostRun.StartMatch + "wait 2\npress 0 Menu\nwait 0.3\nscreen\naxis 0 Move_Horizontally 1\nwait 0.5\nscreen\n"
            + "point 0 Resume\npress 0 Submit\nwait 0.5\nscreen\npress 0 Menu\nwait 0.3\npoint 0 MainMenu\npress 0 Submit\nwait 2\nscreen\n");
        string[] screens = output.Split("--- screen");
        Assert.Contains("PauseTitle \"Paused\"", screens[1]);
        Assert.Contains("fighter Player1 (-2.00, -0.00)", screens[2]);
        Assert.DoesNotContain("PauseTitle", screens[3]);
        Assert.DoesNotContain("fighter Player1 (-2.00, -0.00)", screens[3]);
        Assert.Contains("Cursor1", screens[4]);
        Assert.DoesNotContain("fighter", screens[4]);
    }

    [Fact]
    public void SmallUIPartsShowVersionOpenTheWebPageAndPreviewTheArena()
    {
        // The version is read from the first main-menu screen. The web page button only has to log
        // its OpenURL call. After players join, pointing at Railway fills the selected-arena
        // preview.
        string output = HostRun.Run(HostRun.ToMainMenu + "screen\npoint 0 Credits\npress 0 Submit\nwait 0.3\npoint 0 WebPage\npress 0 Submit\n"
            + "point 0 BackFromCredits\npress 0 Submit\nwait 0.3\n" + HostRun.JoinTwoPlayers + "point 0 Railway\npress 0 Submit\nscreen\n");
        Assert.Contains("VersionText \"v0.2.2\"", output);
        Assert.Contains("OpenURL: http://127.0.0.1/credits", output);
        Assert.Contains("SelectedArenaPreview \"RailwayPreview\"", output);
    }

    /// <summary>Every position printed for the sprite (a pattern) on the screens of the output.</summary>
    private static Vector2[] Positions(string output, string sprite)
    {
        // The sprite name is inserted as a regex pattern, so callers escape it, as in
        // "Train\\(Clone\\)". Both groups capture signed decimals, which are parsed with invariant
        // culture.
        return Regex.Matches(output, "sprite " + sprite + @" \((-?[0-9.]+), (-?[0-9.]+)\)")
            .Select(m => new Vector2(float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture)))
            .ToArray();
    }
}
