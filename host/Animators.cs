using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's animator controllers as plain data, built from the triggers that the code sets and
/// the state behaviours it defines. Showing and hiding screens stands in for the animation clips.
/// </summary>
public static class Animators
{
    public static AnimatorController MainMenu()
    {
        var controller = new AnimatorController("MainMenu");
        controller.AddState("Logo", 0.5f, Show("LogoScreen"));
        controller.AddState("MainMenu", 0.5f, Show("MainScreen"));
        controller.AddState("PlayMenu", 0.5f, Show("PlayerSelectionScreen", "PlayerPanels"));
        controller.AddState("ArenaSelection", 0.5f, Show("ArenaSelectionScreen", "PlayerPanels"));
        controller.AddState("MainMenuToGame", 0.5f, Show("ArenaSelectionScreen", "PlayerPanels"), ScriptableObject.CreateInstance<MainMenuToGameSMB>(), Navigation(false, false));
        controller.AddState("Controls", 0.5f, Show("ControlsScreen"));
        controller.AddState("Options", 0.5f, Show("OptionsScreen"));
        controller.AddState("Credits", 0.5f, Show("CreditsScreen"));
        controller.AddState("Quit", 0.5f, Navigation(false, false), ScriptableObject.CreateInstance<QuitGameSMB>());
        controller.AddTransition("Logo", "MainMenu", "Play");
        controller.AddTransition("MainMenu", "PlayMenu", "Play");
        controller.AddTransition("MainMenu", "Controls", "Controls");
        controller.AddTransition("MainMenu", "Options", "Options");
        controller.AddTransition("MainMenu", "Credits", "Credits");
        controller.AddTransition("MainMenu", "Quit", "Quit");
        controller.AddTransition("PlayMenu", "ArenaSelection", "Play");
        controller.AddTransition("PlayMenu", "MainMenu", "Back");
        controller.AddTransition("ArenaSelection", "MainMenuToGame", "Play");
        controller.AddTransition("ArenaSelection", "PlayMenu", "Back");
        foreach (string screen in new[] { "Controls", "Options", "Credits" })
        {
            controller.AddTransition(screen, "MainMenu", "Back");
        }

        return controller;
    }

    public static AnimatorController Options()
    {
        var controller = new AnimatorController("Options");
        controller.AddState("Main", 0.25f, Show("OptionsMain"));
        foreach (string page in new[] { "GameOptions", "InputOptions", "VideoOptions", "AudioOptions" })
        {
            controller.AddState(page, 0.25f, Show(page + "Screen"));
            controller.AddTransition("Main", page, page);
            controller.AddTransition(page, "Main", "Back");
        }

        return controller;
    }

    /// <summary>
    /// The pause menu: it runs on unscaled time, since opening it pauses the game; going to the
    /// main menu leaves its state after the state's time and closes the menu again.
    /// </summary>
    public static AnimatorController InGameMenu()
    {
        var controller = new AnimatorController("InGameMenu");
        controller.AddState("Closed", 0.25f, ScriptableObject.CreateInstance<UIInGameMenu_ClosedSMB>(), Navigation(true, true));
        controller.AddState("Open", 0.25f, Show("PauseScreen"));
        controller.AddState("GoToMainMenu", 0.5f, ScriptableObject.CreateInstance<UIInGameMenu_GoToMainMenuSMB>());
        controller.AddTransition("Closed", "Open", "Open");
        controller.AddTransition("Open", "Closed", "Resume");
        controller.AddTransition("Open", "GoToMainMenu", "MainMenu");
        controller.AddTransition("GoToMainMenu", "Closed", exitTime: 1);
        return controller;
    }

    /// <summary>
    /// The fighter: walking with its footsteps, preparing a run while charging, running, the
    /// three moves that end after their time, and the death animations until it is back alive.
    /// </summary>
    public static AnimatorController Fighter()
    {
        var controller = new AnimatorController("Fighter");
        var walking = ScriptableObject.CreateInstance<SMB_PlayerWalking>();
        walking.StepSoundInterval = 0.3f;
        Assets.SetBank(walking, "AudioBank", "Footsteps", "Step");
        controller.AddState("Idle", 1);
        controller.AddState("Walking", 1, walking);
        controller.AddState("PreparingRun", 1, ScriptableObject.CreateInstance<SMB_PlayerPreparingRun>());
        controller.AddState("Running", 1);
        controller.AddState("Dodge", 0.4f, ScriptableObject.CreateInstance<SMB_PlayerPerformingDodge>());
        controller.AddState("Feint", 0.4f, ScriptableObject.CreateInstance<SMB_PlayerPerformingFeint>());
        controller.AddState("Countermove", 0.5f, ScriptableObject.CreateInstance<SMB_PlayerPerformingCountermove>());
        controller.AddTransition("Idle", "Walking", boolName: "IsWalking");
        controller.AddTransition("Walking", "Idle", boolName: "IsWalking", boolValue: false);
        foreach (string from in new[] { "Idle", "Walking" })
        {
            controller.AddTransition(from, "PreparingRun", boolName: "IsCharging");
        }

        controller.AddTransition("PreparingRun", "Running", boolName: "IsRunning");
        controller.AddTransition("PreparingRun", "Idle", boolName: "IsCharging", boolValue: false);
        controller.AddTransition("Running", "Idle", boolName: "IsRunning", boolValue: false);
        foreach (string move in new[] { "Dodge", "Feint", "Countermove" })
        {
            controller.AddTransition(null, move, move);
            controller.AddTransition(move, "Idle", exitTime: 1);
        }

        foreach (string death in Enum.GetNames(typeof(PlayerDeathAnimation)))
        {
            controller.AddState(death, 1);
            controller.AddTransition(null, death, death);
            controller.AddTransition(death, "Idle", boolName: "IsAlive");
        }

        return controller;
    }

    /// <summary>Idle states that play the named triggers once and come back, calling the method
    /// that the clips' end event calls.</summary>
    public static AnimatorController Triggered(string name, string endEvent, params string[] triggers)
    {
        var controller = new AnimatorController(name);
        controller.AddState("Idle", 1);
        foreach (string trigger in triggers)
        {
            var end = ScriptableObject.CreateInstance<AnimationEventSMB>();
            end.State = trigger;
            end.Method = endEvent;
            controller.AddState(trigger, 2, end);
            controller.AddTransition("Idle", trigger, trigger);
            controller.AddTransition(trigger, "Idle", exitTime: 1);
        }

        return controller;
    }

    public static AnimatorController Single(string name)
    {
        var controller = new AnimatorController(name);
        controller.AddState(name, 1);
        return controller;
    }

    private static StateMachineBehaviour Show(params string[] screens)
    {
        var show = ScriptableObject.CreateInstance<ShowScreensSMB>();
        show.Screens = screens;
        return show;
    }

    private static StateMachineBehaviour Navigation(bool onEnter, bool onExit)
    {
        var navigation = ScriptableObject.CreateInstance<SetEventSystemSMB>();
        navigation.SendNavigationEventsOnEnter = onEnter;
        navigation.SendNavigationEventsOnExit = onExit;
        return navigation;
    }
}

/// <summary>
/// Stands in for a menu animation clip: while its state is current, the named screens under the
/// animator are shown.
/// </summary>
public class ShowScreensSMB : StateMachineBehaviour
{
    public string[] Screens;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        this.SetShown(animator, true);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        this.SetShown(animator, false);
    }

    private void SetShown(Animator animator, bool shown)
    {
        foreach (var screen in animator.GetComponentsInChildren<Transform>(true).Where(t => this.Screens.Contains(t.name)))
        {
            screen.gameObject.SetActive(shown);
        }
    }
}

/// <summary>
/// Stands in for a clip that plays once (logged, since it has no picture) and its animation event
/// at the end, which calls the named method.
/// </summary>
public class AnimationEventSMB : StateMachineBehaviour
{
    public string State;
    public string Method;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Debug.Log(animator.name + " plays " + this.State);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        foreach (var behaviour in animator.GetComponents<MonoBehaviour>())
        {
            behaviour.GetType().GetMethod(this.Method)?.Invoke(behaviour, null);
        }
    }
}
