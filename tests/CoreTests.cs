using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Jobs 1, 2, 4 and 5 through the start, then the rules of the core classes in-process: roster
/// compaction, team counting with teammates, pool reuse and scene matching by path hash.
/// </summary>
[Collection("Engine")]
public class CoreTests
{
    [Fact]
    public void StartBringsUpTheMainMenuWithTheConnectionPanel()
    {
        string output = HostRun.Run("screen\n");
        Assert.Contains("CircleOfSumo: Main menu loaded", output);
        Assert.Contains("GoOnline [button]", output);
        Assert.DoesNotContain("Exception", output);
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
        string output = HostRun.Run(HostRun.ToMainMenu + HostRun.JoinTwoPlayers + "point 0 Dohyo\npress 0 Submit\nscreen\n"
            + "point 1 Railway\npress 1 Submit\npoint 0 ConfirmArenas\npress 0 Submit\nwait 0.1\nscreen\nwait 0.3\nscreen\nwait 2\n");
        string[] screens = output.Split("--- screen");
        Assert.Contains("PlayerArena1 \"DohyoPreview\"", screens[1]);
        Assert.Contains("ConfirmArenas [button, off]", screens[1]);
        Assert.Contains("PlayerArena2 \"RailwayPreview\"", screens[2]);
        Assert.Contains("PlayerArena3", screens[2]);
        Assert.DoesNotContain("PlayerArena4", screens[2]);
        Assert.Contains("PlayerArena4", screens[3]);
        Assert.Contains("Loading scene: Assets/Scenes/Arenas/", output);
    }

    [Fact]
    public void PlayerIDsSkipSlotsOutOfPlay()
    {
        List<PlayerInfo> slots = Roster(true, false, true, true);
        Assert.Same(slots[0], CircleOfSumo.GetPlayerInfoForPlayer(0));
        Assert.Same(slots[2], CircleOfSumo.GetPlayerInfoForPlayer(1));
        Assert.Same(slots[3], CircleOfSumo.GetPlayerInfoForPlayer(2));
        Assert.Null(CircleOfSumo.GetPlayerInfoForPlayer(3));
        Assert.Equal(1, CircleOfSumo.GetPlayerIndexForPlayerInfo(slots[2]));
        Assert.Equal(-1, CircleOfSumo.GetPlayerIndexForPlayerInfo(slots[1]));
    }

    [Fact]
    public void TeammatesMakeOneTeam()
    {
        List<PlayerInfo> slots = Roster(true, true, false, true);
        TeamMates.Add(slots[0], slots[1]);
        PlayerTeam[] teams = null;
        System.Action<PlayerTeam[]> onCreated = created => teams = created;
        CircleOfSumo.PlayerTeamsCreated += onCreated;
        typeof(CircleOfSumo).GetMethod("CreateOfflinePlayerTeams", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        CircleOfSumo.PlayerTeamsCreated -= onCreated;
        Assert.Equal(new[] { 0, 1 }, teams.Select(t => t.ID));
        Assert.Equal(new[] { 0, 1 }, teams[0].Players);
        Assert.Equal(new[] { 3 }, teams[1].Players);
    }

    [Fact]
    public void FinishedParticlesDespawnToThePoolThatSpawnsThemAgain()
    {
        Engine.Reset();
        var prefab = GameObject.CreatePrefab("Sparks").AddComponent<AutoDespawnParticles>();
        var system = prefab.gameObject.AddComponent<ParticleSystem>();
        ParticleSystem.MainModule main = system.main;
        main.loop = false;
        main.duration = 0.5f;
        prefab.Set("particleSystem", system);
        PrefabPool<AutoDespawnParticles> pool = GamePools.GetPoolsCollection("Pool", true).GetPrefabPool(prefab);
        AutoDespawnParticles particles = pool.Spawn();
        particles.Initialise(pool);
        Engine.RunSeconds(0.4f);
        Assert.True(particles.gameObject.activeSelf);
        Engine.RunSeconds(0.2f);
        Assert.False(particles.gameObject.activeSelf);
        Assert.Same(particles, pool.Spawn());
        Assert.True(particles.ParticleSystem.isEmitting);
        Assert.Same(pool, GamePools.GetPoolsCollection("Pool", false).GetPrefabPool(prefab));
    }

    [Fact]
    public void ScenesAreKnownByTheirPathHash()
    {
        Roster(false);
        SceneManager.AddSceneBuilder("Assets/Scenes/Scoreboard.unity", () => { });
        var states = new List<GameState>();
        CircleOfSumo.StateChangedHandler onChanged = (previous, current) => states.Add(current);
        CircleOfSumo.StateChanged += onChanged;
        SceneManager.LoadScene("Scoreboard");
        Engine.RunFrame();
        CircleOfSumo.StateChanged -= onChanged;
        Assert.Equal(new[] { GameState.Scoreboard }, states);
    }

    /// <summary>A game controller whose slots are in play or not as given.</summary>
    private static List<PlayerInfo> Roster(params bool[] inPlay)
    {
        Engine.Reset();
        PlayerPrefs.FilePath = Path.GetTempFileName();
        Assets.Register();
        var slots = inPlay.Select((play, i) => new PlayerInfo { InputPlayerID = i, IsInPlay = play }).ToList();
        new GameObject("GameController").AddComponent<CircleOfSumo>().Set("playersInfo", slots)
            .Set("mainMenu", new UnityScene { Path = "Assets/Scenes/MainMenu.unity" })
            .Set("scoreboard", new UnityScene { Path = "Assets/Scenes/Scoreboard.unity" });
        return slots;
    }
}
