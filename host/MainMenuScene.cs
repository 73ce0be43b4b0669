using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The MainMenu scene: every screen of the main menu and the options, the skin and arena
/// selectors, the player panels, and the connection panel with the login panel inside it.
/// </summary>
public static class MainMenuScene
{
    private static bool connectionPanelShown;

    public static void Build()
    {
        Transform canvas = Scenes.Canvas("MainMenuCanvas", 0, true);

        var menu = Rect("MainMenu", canvas, 960, 540).gameObject.AddComponent<UIMainMenu>();
        var animator = menu.gameObject.AddComponent<Animator>();
        animator.runtimeAnimatorController = Animators.MainMenu();
        Transform root = menu.transform;

        Transform logoScreen = Screen(root, "LogoScreen");
        var logo = Button(logoScreen, "Logo", "Sumo", 960, 540, 600, 300);
        var logoAnimator = logo.gameObject.AddComponent<Animator>();
        logoAnimator.runtimeAnimatorController = Animators.Single("LogoIntro");
        logoAnimator.enabled = false;

        Transform mainScreen = Screen(root, "MainScreen");
        var play = Button(mainScreen, "Play", "Play", 960, 700);
        var controls = Button(mainScreen, "Controls", "Controls", 960, 600);
        var options = Button(mainScreen, "Options", "Options", 960, 500);
        var credits = Button(mainScreen, "Credits", "Credits", 960, 400);
        var quit = Button(mainScreen, "Quit", "Quit", 960, 300);
        var version = Label(mainScreen, "VersionText", string.Empty, 1800, 40);
        version.gameObject.AddComponent<UIGameVersion>().Set("textComponent", version).Prefix = "v";

        Transform playerSelection = Screen(root, "PlayerSelectionScreen");
        var skins = Assets.SkinDatabase.CharacterSkins;
        for (int i = 0; i < skins.Count; i++)
        {
            var tile = Button(playerSelection, "Skin" + (i + 1), null, 360 + 400 * i, 750, 300, 200);
            var portrait = Image(tile.transform, "Portrait", 360 + 400 * i, 770, 200, 120);
            var name = Label(tile.transform, "Name", string.Empty, 360 + 400 * i, 680);
            tile.gameObject.AddComponent<UICharacterSkinSelector>().Set("interactiveObject", tile).Set("portraitImage", portrait)
                .Set("nameText", name).Set("characterSkin", skins[i]);
        }

        var confirmPlayers = Button(playerSelection, "ConfirmPlayers", "Confirm", 1600, 100).Set("isInteractive", false);
        var backFromPlayers = Button(playerSelection, "BackFromPlayers", "Back", 320, 100);

        Transform arenaSelection = Screen(root, "ArenaSelectionScreen");
        var panel = Rect("Panel", arenaSelection, 960, 750);
        panel.gameObject.AddComponent<HorizontalLayoutGroup>().spacing = 40;
        arenaSelection.gameObject.AddComponent<UIArenaSelectionMenu>().Set("arenaSelectorsPanel", panel).ArenaSelectorPrefab = Assets.ArenaSelectorPrefab;
        var preview = Rect("SelectedArenaPreview", arenaSelection, 1600, 500, 300, 200).gameObject.AddComponent<UIArenaPreview>();
        preview.Set("previewImage", preview.gameObject.AddComponent<Image>());
        preview.gameObject.SetActive(false);
        arenaSelection.gameObject.AddComponent<UIArenaPreviewActivator>().Set("arenaPreview", preview);
        var confirmArena = Button(arenaSelection, "ConfirmArenas", "Confirm", 1600, 100).Set("isInteractive", false);
        var backFromArena = Button(arenaSelection, "BackFromArenas", "Back", 320, 100);

        Transform playerPanels = Screen(root, "PlayerPanels");
        for (int i = 0; i < 4; i++)
        {
            Scenes.PlayerPanel(playerPanels, i, 360 + 400 * i, 350);
        }

        Transform controlsScreen = Screen(root, "ControlsScreen");
        Label(controlsScreen, "ControlsText", "Move: stick  Charge: hold A  Dodge: B  Feint: X  Countermove: Y", 960, 600);
        var backFromControls = Button(controlsScreen, "BackFromControls", "Back", 320, 100);

        Transform creditsScreen = Screen(root, "CreditsScreen");
        Label(creditsScreen, "CreditsText", "Made by the team", 960, 600);
        var web = Button(creditsScreen, "WebPage", "Web page", 960, 400);
        web.gameObject.AddComponent<UIOpenWebPage>().Set("interactiveObject", web).Url = Scenes.WebPageUrl;
        var backFromCredits = Button(creditsScreen, "BackFromCredits", "Back", 320, 100);

        var backFromOptions = BuildOptions(Screen(root, "OptionsScreen"));

        menu.Set("animator", animator).Set("logoButton", logo).Set("logoAnimator", logoAnimator).Set("playButton", play)
            .Set("controlsButton", controls).Set("optionsButton", options).Set("creditsButton", credits).Set("quitButton", quit)
            .Set("confirmPlayersSelectionButton", confirmPlayers).Set("confirmArenaSelectionButton", confirmArena)
            .Set("backFromPlayersSelectionButton", backFromPlayers).Set("backFromArenaSelectionButton", backFromArena)
            .Set("backFromControlsButton", backFromControls).Set("backFromOptionsButton", backFromOptions)
            .Set("backFromCreditsButton", backFromCredits)
            .Set("waitingForConnectionPanel", BuildConnectionPanel(canvas))
            .Set("waitingForMatchMakingPanel", Scenes.WaitingForMatchPanel(canvas))
            .Set("stageCover", Scenes.StageCover(canvas, "MainMenuStageCover"))
            .Set("arenaSelectionMenu", arenaSelection.GetComponent<UIArenaSelectionMenu>());

        var ping = Label(canvas, "Ping", string.Empty, 1800, 1040);
        ping.gameObject.AddComponent<UIPing>().Set("text", ping);
        Scenes.Cursors(canvas);
    }

    private static Transform Screen(Transform parent, string name)
    {
        var screen = Rect(name, parent, 960, 540);
        screen.gameObject.SetActive(false);
        return screen;
    }

    /// <returns>The main menu's back button of the options screen.</returns>
    private static UIInteractiveObject BuildOptions(Transform screen)
    {
        var optionsAnimator = screen.gameObject.AddComponent<Animator>();
        optionsAnimator.runtimeAnimatorController = Animators.Options();
        var uiOptions = screen.gameObject.AddComponent<UIOptions>().Set("animator", optionsAnimator);

        Transform main = Screen(screen, "OptionsMain");
        string[] pages = { "GameOptions", "InputOptions", "VideoOptions", "AudioOptions" };
        for (int i = 0; i < pages.Length; i++)
        {
            uiOptions.Set(char.ToLower(pages[i][0]) + pages[i].Substring(1) + "Button", Button(main, pages[i], pages[i], 960, 700 - 100 * i));
            Transform page = Screen(screen, pages[i] + "Screen");
            uiOptions.Set("backFrom" + pages[i] + "Button", Button(page, "BackFrom" + pages[i], "Back", 320, 100));
        }

        Transform game = screen.Child("GameOptionsScreen");
        var languageIcon = Image(game, "LanguageIcon", 960, 650, 100, 60);
        var languageText = Label(game, "Language", string.Empty, 960, 550);
        game.gameObject.AddComponent<UIGameOptions>().Set("languageIcon", languageIcon).Set("languageText", languageText)
            .Set("nextLanguageButton", Button(game, "NextLanguage", ">", 1200, 550, 100, 80))
            .Set("previousLanguageButton", Button(game, "PreviousLanguage", "<", 720, 550, 100, 80));

        Transform input = screen.Child("InputOptionsScreen");
        var rows = new UIInputOptions.UIInputPlayer[PlayerInputSource.PlayersCount];
        for (int i = 0; i < rows.Length; i++)
        {
            float y = 800 - 150 * i;
            rows[i] = new UIInputOptions.UIInputPlayer
            {
                InputIcon = Image(input, "InputIcon" + (i + 1), 900, y, 100, 60),
                InputText = Label(input, "InputText" + (i + 1), string.Empty, 1000, y),
                NextInputButton = Button(input, "NextInput" + (i + 1), ">", 1200, y, 100, 80),
                PreviousInputButton = Button(input, "PreviousInput" + (i + 1), "<", 720, y, 100, 80),
            };
            Label(input, "InputPlayer" + (i + 1), "P" + (i + 1), 500, y);
        }

        input.gameObject.AddComponent<UIInputOptions>().Set("inputPlayers", rows)
            .Set("mouseAndKeyboardSprite", Assets.Placeholder("MouseAndKeyboard")).Set("gamepadSprite", Assets.Placeholder("Gamepad"));

        return Button(main, "BackFromOptions", "Back", 320, 100);
    }

    /// <summary>
    /// The connection panel, open only when the main menu first loads, with the login panel inside it.
    /// </summary>
    private static UIConnectionPanel BuildConnectionPanel(Transform canvas)
    {
        Transform panel = Rect("ConnectionPanel", canvas, 960, 540, 1920, 1080);
        var message = Rect("ConnectingMessage", panel, 960, 1000, 600, 60).gameObject.AddComponent<Text>();
        var connection = panel.gameObject.AddComponent<UIConnectionPanel>().Set("connectingMessage", message)
            .Set("goOnlineButton", NavigationButton(panel, "GoOnline", "Go online", 960, 900))
            .Set("cancelButton", NavigationButton(panel, "Cancel", "Cancel", 1600, 100))
            .Set("loginPlayer1Button", NavigationButton(panel, "LoginP1", "Log in P1", 560, 800))
            .Set("loginPlayer2Button", NavigationButton(panel, "LoginP2", "Log in P2", 1360, 800));

        Transform login = Rect("LoginPanel", panel, 960, 250, 800, 300);
        var username = InputField(login, "UsernameInputField", 960, 330);
        var password = InputField(login, "PasswordInputField", 960, 250);
        password.contentType = TMP_InputField.ContentType.Password;
        login.gameObject.AddComponent<UILoginPanel>().Set("usernameInputField", username).Set("passwordInputField", password)
            .Set("rememberUsernameToggle", Toggle(login, "RememberUsernameToggle", 1300, 330))
            .Set("showPasswordToggle", Toggle(login, "ShowPasswordToggle", 1300, 250))
            .Set("loginButton", NavigationButton(login, "LoginButton", "Log in", 960, 160));
        login.gameObject.AddComponent<UIOnEnableSelector>().FirstSelected = username;
        panel.gameObject.SetActive(!connectionPanelShown);
        connectionPanelShown = true;
        return connection;
    }

    private static TMP_InputField InputField(Transform parent, string name, float x, float y)
    {
        var field = Image(parent, name, x, y, 400, 60, true).gameObject.AddComponent<TMP_InputField>();
        field.textComponent = Label(field.transform, name + "Text", string.Empty, x, y);
        return field;
    }

    private static Toggle Toggle(Transform parent, string name, float x, float y)
    {
        var image = Image(parent, name, x, y, 60, 60, true);
        var toggle = image.gameObject.AddComponent<Toggle>();
        return toggle;
    }
}
