/*
 * Checks start-up and the menus, partly in-process and partly by scripting the host through
 * HostRun.Run. The scripted tests split the printed output on "--- screen", so screens[n] is what
 * the nth screen command printed and screens[0] is everything before it. The in-process tests
 * reset the static engine first, and they share the "Engine" collection because that state is
 * global. The last test builds a roster directly on a CircleOfSumo component and checks that
 * player indexes count only the slots in play.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AudioTool;
using I2.Loc;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 1, 2, 4 and 5 through the start, then the roster compaction that the match rests on.
/// </summary>
[Collection("Engine")]
public class CoreTests
{
    [Fact]
    public void StartLoadsTheOptionsSetsTheFirstLanguageAndPlaysTheMenuMusic()
    {
        // Clears the static engine state that an earlier test in the collection may have left.
        // Without it, FindObjectsOfType could return cursors or players from that earlier test.
        Engine.Reset();
        // A fresh temp file holding one tab-separated key and value, so Start reads
        // PlayerInputSource1 as 0 and nothing from an earlier run.
        PlayerPrefs.FilePath = Path.GetTempFileName();
        File.WriteAllText(PlayerPrefs.FilePath, "PlayerInputSource1\t0\n");
        Program.Start();
        // One frame lets the start-up work run before the state and the spawned objects are
        // checked.
        Engine.RunFrame();
        Assert.Equal(GameState.MainMenu, CircleOfSumo.GameState);
        Assert.Contains(Object.FindObjectsOfType<UICursor>(), cursor => cursor.InputPlayerID == 1);
        Assert.Equal("English", LocalizationManager.CurrentLanguage);
        Assert.Contains(Object.FindObjectsOfType<AudioClipPlayer>(), player => player.IsPlayingLoop && player.AudioClip.name == "MenuMusic");
    }

    [Fact]
    public void MainMenuScreensOpenAndCloseAndQuitEnds()
    {
        string output = HostRun.Run(HostRun.ToMainMenu + "point 0 Controls\npress 0 Submit\nwait 1\nscreen\n"
            + "point 0 BackFromControls\npress 0 Submit\nwait 1\npoint 0 Credits\npress 0 Submit\nwait 1\nscreen\n"
            + "point 0 BackFromCredits\npress 0 Submit\nwait 1\npoint 0 Quit\npress 0 Submit\nwait 3\n");
        string[] screens = output.Split("--- screen");
        Assert.Contains("ControlsText", screens[1]);
        Assert.Contains("CreditsText", screens[2]);
        Assert.Contains("Application quit", output);
    }

    [Fact]
    public void PlayersJoinWithTheirSkinsAndConfirmNeedsTwoTeams()
    {
        // Player 0 points at Skin4 and submits, and the slot still shows "?". Player 0 then picks
        // Skin1, and Confirm stays off with one team. Gamepad 1 joins and picks Skin2, which turns
        // Confirm on. Going back and pressing Play again shows the slot reset to "?".
        string output = HostRun.Run(HostRun.ToPlayerSelection + "point 0 Skin4\npress 0 Submit\nscreen\n"
            + "point 0 Skin1\npress 0 Submit\nscreen\nconnect 1\npoint 1 Skin2\npress 1 Submit\nscreen\n"
            + "point 0 BackFromPlayers\npress 0 Submit\nwait 1\npoint 0 Play\npress 0 Submit\nwait 1\nscreen\n");
        string[] screens = output.Split("--- screen");
        Assert.Contains("PlayerSkin1 \"?\"", screens[1]);
        Assert.Contains("PlayerSkin1 \"Yokozuna\"", screens[2]);
        Assert.Contains("ConfirmPlayers [button, off]", screens[2]);
        Assert.Contains("PlayerSkin2 \"Heavy\"", screens[3]);
        Assert.Contains("ConfirmPlayers [button]", screens[3]);
        Assert.Contains("PlayerSkin1 \"?\"", screens[4]);
    }

    [Fact]
    public void PickedArenasShowAndEmptySlotsGetRandomOnesBeforeTheGameLoads()
    {
        // The seed is passed explicitly. With two arenas picked, slots 3 and 4 are filled
        // randomly; with seed 1 they come out Railway then Dohyo, and Dohyo loads first.
        string output = HostRun.Run(HostRun.ToMainMenu + HostRun.JoinTwoPlayers + "point 0 Dohyo\npress 0 Submit\nscreen\n"
            + "point 1 Railway\npress 1 Submit\npoint 0 ConfirmArenas\npress 0 Submit\nwait 0.1\nscreen\nwait 0.3\nscreen\nwait 2\n", ("SUMO_SEED", "1"));
        string[] screens = output.Split("--- screen");
        Assert.Contains("PlayerArena1 \"DohyoPreview\"", screens[1]);
        Assert.Contains("ConfirmArenas [button, off]", screens[1]);
        Assert.Contains("PlayerArena2 \"RailwayPreview\"", screens[2]);
        // Screen 2 is taken 0.1 s after confirming, when slot 3 has appeared but slot 4 has not.
        // Screen 3 comes 0.3 s later and shows both.
        Assert.Contains("PlayerArena3", screens[2]);
        Assert.DoesNotContain("PlayerArena4", screens[2]);
        // The trailing newline pins the end of the line, so no further text follows the preview
        // name.
        Assert.Contains("PlayerArena3 \"RailwayPreview\"\n", screens[3]);
        Assert.Contains("PlayerArena4 \"DohyoPreview\"\n", screens[3]);
        Assert.Contains("Loading scene: Assets/Scenes/Arenas/Dohyo.unity", output);
    }

    [Fact]
    public void PlayerIDsSkipSlotsOutOfPlay()
    {
        // Slot 1 is out of play, so player index 1 maps to slot 2, index 2 to slot 3, and index 3
        // to nothing. An out-of-play slot's index lookup gives -1.
        List<PlayerInfo> slots = Roster(true, false, true, true);
        Assert.Same(slots[0], CircleOfSumo.GetPlayerInfoForPlayer(0));
        Assert.Same(slots[2], CircleOfSumo.GetPlayerInfoForPlayer(1));
        Assert.Same(slots[3], CircleOfSumo.GetPlayerInfoForPlayer(2));
        Assert.Null(CircleOfSumo.GetPlayerInfoForPlayer(3));
        Assert.Equal(1, CircleOfSumo.GetPlayerIndexForPlayerInfo(slots[2]));
        Assert.Equal(-1, CircleOfSumo.GetPlayerIndexForPlayerInfo(slots[1]));
    }

    /// <summary>A game controller whose slots are in play or not as given.</summary>
    private static List<PlayerInfo> Roster(params bool[] inPlay)
    {
        Engine.Reset();
        PlayerPrefs.FilePath = Path.GetTempFileName();
        Assets.Register();
        // Each slot's InputPlayerID equals its position in the list.
        var slots = inPlay.Select((play, i) => new PlayerInfo { InputPlayerID = i, IsInPlay = play }).ToList();
        // The chained Set calls fill the controller's playersInfo, mainMenu and scoreboard by
        // field name.
        new GameObject("GameController").AddComponent<CircleOfSumo>().Set("playersInfo", slots)
            .Set("mainMenu", new UnityScene { Path = "Assets/Scenes/MainMenu.unity" })
            .Set("scoreboard", new UnityScene { Path = "Assets/Scenes/Scoreboard.unity" });
        return slots;
    }
}
