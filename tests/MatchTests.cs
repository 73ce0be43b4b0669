using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A local match started in-process on the start's scenes, as the arena selection starts it: the
/// first players in play with their skins, one arena of the database, then the countdown.
/// </summary>
internal static class LocalMatch
{
    public static PlayerController[] Start(int players, Action<PlayerInfo[]> setup = null, int arena = 0)
    {
        Engine.Reset();
        Program.Start();
        var infos = Enumerable.Range(0, players).Select(CircleOfSumo.GetPlayerInfoAtIndex).ToArray();
        foreach (var info in infos)
        {
            info.IsInPlay = true;
        }

        setup?.Invoke(infos);
        CircleOfSumo.ArenasToPlay.Clear();
        CircleOfSumo.ArenasToPlay.Add(Assets.ArenaDatabase.PlayableArenas[arena]);
        CircleOfSumo.Instance.LoadGame(false, players);
        Engine.RunSeconds(2);
        return UnityEngine.Object.FindObjectsOfType<PlayerController>().OrderBy(p => p.name).ToArray();
    }

    /// <summary>Puts the fighter far outside the ring, which the arena's bounds see.</summary>
    public static void RingOut(PlayerController fighter)
    {
        fighter.GetComponent<Rigidbody2D>().position = new Vector2(20, 20);
        Engine.RunSeconds(0.1f);
    }
}

[Collection("Engine")]
public class MatchTests
{
    private static int[] lastScores;

    static MatchTests()
    {
        CircleOfSumo.RoundCompleted += (ended, winner, scores) => lastScores = (int[]) scores.Clone();
    }

    /// <summary>
    /// Players 1, 2 and 4 join (player 3 holds gamepad 2 but stays out), so they drive the first
    /// three fighters in order and player 3's input moves none.
    /// </summary>
    [Fact]
    public void EachPlayerInPlayDrivesAFighterInOrder()
    {
        string output = HostRun.Run(HostRun.ToMainMenu + "connect 1\nconnect 2\nconnect 3\npoint 0 Play\npress 0 Submit\nwait 0.5\n"
            + "point 0 Skin1\npress 0 Submit\npoint 1 Skin2\npress 1 Submit\npoint 3 Skin3\npress 3 Submit\npoint 0 ConfirmPlayers\npress 0 Submit\nwait 0.5\n"
            + "point 0 Dohyo\npress 0 Submit\npoint 1 Dohyo\npress 1 Submit\npoint 3 Dohyo\npress 3 Submit\npoint 0 ConfirmArenas\npress 0 Submit\nwait 3\n"
            + "axis 0 Move_Horizontally 1\naxis 1 Move_Vertically 1\naxis 3 Move_Horizontally -1\naxis 2 Move_Vertically -1\nwait 0.3\nscreen\n");
        string screen = output.Split("--- screen")[1];
        Assert.Matches(@"fighter Player1 \(-1\.[0-9]+, -?0\.00\) alive", screen);
        Assert.Matches(@"fighter Player2 \(-?0\.00, -1\.[0-9]+\) alive", screen);
        Assert.Matches(@"fighter Player3 \([01]\.[0-9]+, -?0\.00\) alive", screen);
        Assert.Contains("fighter Player4 (-0.00, 2.00) out", screen);
    }

    [Fact]
    public void CountdownShowsReadyThenGoThenLetsInputThrough()
    {
        string output = HostRun.Run(HostRun.StartMatch + @"axis 0 Move_Horizontally 1
wait 0.9
screen
wait 0.3
screen
wait 0.8
axis 0 Move_Horizontally 0.5
wait 0.5
screen
");
        string[] screens = output.Split("--- screen");
        Assert.Contains("CountdownText \"Ready\"", screens[1]);
        Assert.Contains("CountdownText \"Go!\"", screens[2]);
        Assert.DoesNotContain("CountdownText", screens[3]);
        Assert.Equal(FighterTests.Distance(screens[1]), FighterTests.Distance(screens[2]), 2);
        Assert.True(FighterTests.Distance(screens[2]) - FighterTests.Distance(screens[3]) > 0.2f);
    }

    /// <summary>Player 2 walks out of the ring in each round, so player 1 wins the match.</summary>
    [Fact]
    public void TwoPlayerMatchIsPlayedToItsEndAndBackToTheMainMenu()
    {
        string round = "axis 1 Move_Vertically -1\nwait 3.5\naxis 1 Move_Vertically 0\nwait 3.5\n";
        string output = HostRun.Run(HostRun.StartMatch + "wait 2\n" + round + round + round + "screen\npress 0 Submit\nwait 2\nscreen\n");
        string[] screens = output.Split("--- screen");
        Assert.Contains("MainMenuButton", screens[1]);
        Assert.Contains("MainMenuCanvas", screens[2]);
        Assert.DoesNotContain("fighter", screens[2]);
    }

    [Fact]
    public void WinnerOnlyWhenOneTeamIsLeft()
    {
        var fighters = LocalMatch.Start(3);
        lastScores = null;
        LocalMatch.RingOut(fighters[0]);
        Assert.Null(lastScores);
        LocalMatch.RingOut(fighters[2]);
        Assert.Equal(new[] { 0, 1, 0 }, lastScores);
    }

    [Fact]
    public void ScoresStartAtZeroWithEachMatch()
    {
        LocalMatch.RingOut(LocalMatch.Start(2)[1]);
        Assert.Equal(new[] { 1, 0 }, lastScores);
        LocalMatch.RingOut(LocalMatch.Start(2)[0]);
        Assert.Equal(new[] { 0, 1 }, lastScores);
    }
}
