using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The game's scenes, built in code where Unity would load scene files: the boot scene with the
/// persistent objects, the main menu, the arenas and the scoreboard.
/// </summary>
public static class Scenes
{
    public const string Boot = "Assets/Scenes/Boot.unity";
    public const string MainMenu = "Assets/Scenes/MainMenu.unity";
    public const string Scoreboard = "Assets/Scenes/Scoreboard.unity";

    /// <summary>Settings that would point outside the machine point at this one.</summary>
    public static readonly string ExternalIPSource = Setting("SUMO_EXTERNAL_IP_SOURCE",
        new Uri(Path.Combine(AppContext.BaseDirectory, "external-ip.txt")).AbsoluteUri);
    public static readonly string WebPageUrl = Setting("SUMO_WEB_PAGE", "http://127.0.0.1/credits");

    public static void Register()
    {
        SceneManager.AddSceneBuilder(Boot, BuildBoot);
        SceneManager.AddSceneBuilder(MainMenu, MainMenuScene.Build);
        SceneManager.AddSceneBuilder(Scoreboard, BuildScoreboard);
        ArenaScenes.Register();
    }

    private static string Setting(string name, string fallback)
    {
        string value = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(value) ? fallback : value;
    }

    /// <summary>
    /// The persistent objects: game controller, network manager, GameUI (canvas, stage cover,
    /// countdown panel), event system, selection manager, music and camera.
    /// </summary>
    private static void BuildBoot()
    {
        var controller = Add<CircleOfSumo>("GameController");
        var playersInfo = new System.Collections.Generic.List<PlayerInfo>();
        for (int i = 0; i < PlayerInputSource.PlayersCount; i++)
        {
            playersInfo.Add(new PlayerInfo { InputPlayerID = i });
        }

        controller.Set("mainMenu", new UnityScene { Path = MainMenu }).Set("scoreboard", new UnityScene { Path = Scoreboard })
            .Set("playableArenaDatabase", Assets.ArenaDatabase).Set("characterSkinDatabase", Assets.SkinDatabase)
            .Set("playersInfo", playersInfo);

        var network = Add<SumoNetworkManager>("NetworkManager");
        network.Set("playerInputSenderPrefab", Assets.PlayerInputSenderPrefab).Set("networkClockPrefab", Assets.NetworkClockPrefab);
        network.playerPrefab = Assets.NetworkGameManagerPrefab.gameObject;
        network.externalIPSource = ExternalIPSource;

        Transform canvas = Canvas("GameCanvas", 10, false);
        var gameUI = canvas.gameObject.AddComponent<GameUI>();
        var countdown = Rect("CountdownPanel", canvas, 960, 540, 600, 200);
        var countdownText = Label(countdown, "CountdownText", string.Empty, 960, 540);
        countdown.gameObject.AddComponent<UICountdownPanel>().Set("text", countdownText);
        countdown.gameObject.SetActive(false);
        gameUI.Set("canvas", canvas.GetComponent<Canvas>()).Set("stageCover", StageCover(canvas, "StageCover"))
            .Set("countdownPanel", countdown.GetComponent<UICountdownPanel>());
        var eventSystem = Add<EventSystem>("EventSystem");
        eventSystem.gameObject.AddComponent<StandaloneInputModule>();
        var selection = Add<UISelectionManager>("SelectionManager");
        var music = Add<GameMusic>("Music");
        Assets.SetBank(music, "menuMusic", "Music", "MenuMusic");
        var camera = Add<Camera>("Main Camera");
        camera.orthographic = true;
        camera.gameObject.tag = "MainCamera";

        foreach (Component persistent in new Component[] { controller, network, gameUI, eventSystem, selection, music, camera })
        {
            UnityEngine.Object.DontDestroyOnLoad(persistent.gameObject);
        }
    }

    private static void BuildScoreboard()
    {
        Transform canvas = Canvas("ScoreboardCanvas", 0, false);
        var panel = Rect("EndMatchPanel", canvas, 960, 540, 800, 600);
        Label(panel, "EndMatchText", "Match over", 960, 700);
        panel.gameObject.AddComponent<UIEndMatchPanel>().Set("goToMainMenuButton", NavigationButton(panel, "MainMenuButton", "Main menu", 960, 400));
        Cursors(canvas);
    }

    /// <summary>
    /// The four players' cursors, in every scene that has a UI: each scene's cursors show or hide
    /// themselves on Start by the game state (hidden in a match until the pause menu opens).
    /// </summary>
    public static void Cursors(Transform canvas)
    {
        for (int i = 0; i < PlayerInputSource.PlayersCount; i++)
        {
            var cursor = Image(canvas, "Cursor" + (i + 1), 860 + 60 * i, 200, 40, 40).gameObject.AddComponent<UICursor>();
            cursor.Set("inputPlayerID", i).Set("stamp", Image(canvas, "Stamp" + (i + 1), 0, 0, 20, 20));
            cursor.MovementSpeed = 1200;
        }
    }

    /// <summary>A screen-space canvas; the main menu's also keeps its aspect ratio.</summary>
    public static Transform Canvas(string name, int sortingOrder, bool configure)
    {
        var canvas = Rect(name, null, 960, 540, 1920, 1080).gameObject.AddComponent<Canvas>();
        canvas.sortingOrder = sortingOrder;
        var scaler = canvas.gameObject.AddComponent<CanvasScaler>();
        scaler.referenceResolution = new Vector2(1920, 1080);
        if (configure)
        {
            var fitter = canvas.gameObject.AddComponent<AspectRatioFitter>();
            canvas.gameObject.AddComponent<CanvasConfigurator>().Set("canvasScaler", scaler).Set("aspectRatioFitter", fitter);
        }

        return canvas.transform;
    }

    public static StageCover StageCover(Transform canvas, string name)
    {
        var cover = Image(canvas, name, 960, 1620, 1920, 1080, true).gameObject.AddComponent<StageCover>();
        cover.gameObject.SetActive(false);
        return cover;
    }

    public static UIWaitingForMatchPanel WaitingForMatchPanel(Transform canvas)
    {
        var panel = Rect("WaitingForMatchPanel", canvas, 960, 540, 800, 300);
        Label(panel, "WaitingText", "Looking for a match...", 960, 540);
        panel.gameObject.SetActive(false);
        return panel.gameObject.AddComponent<UIWaitingForMatchPanel>();
    }

    public static void PlayerPanel(Transform parent, int index, float x, float y)
    {
        var panel = Rect("PlayerPanel" + (index + 1), parent, x, y, 350, 400);
        Label(panel, "PlayerLabel" + (index + 1), "P" + (index + 1), x, y + 170);
        var portrait = Image(panel, "PlayerPortrait" + (index + 1), x, y + 80, 200, 120);
        var name = Label(panel, "PlayerSkin" + (index + 1), string.Empty, x, y);
        var preview = Rect("PlayerArena" + (index + 1), panel, x, y - 120, 300, 150).gameObject.AddComponent<UIArenaPreview>();
        preview.Set("previewImage", preview.gameObject.AddComponent<Image>());
        panel.gameObject.AddComponent<UIPlayerAndArena>().Set("playerIndex", index).Set("portraitImage", portrait)
            .Set("nameText", name).Set("arenaPreview", preview);
    }
}
