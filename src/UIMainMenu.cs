/*
 * Runs the main menu. Button submits become Animator triggers, and the Animator's state machine
 * moves between screens. It tracks player and team selections to enable the confirm buttons. It
 * fills CircleOfSumo.ArenasToPlay from each player's arena and starts the game when the Animator
 * enters the state holding MainMenuToGameSMB. A static flag remembers across scene loads that the
 * game has already been entered once. Later menu loads then show the stage cover until StageCover
 * reports the stage shown. Matchmaking state changes from CircleOfSumo show or hide the waiting
 * panel.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIMainMenu : MonoBehaviour
{
	#region Static Fields
	/// <summary>
	/// Static, so it survives the menu being destroyed and reloaded. It is cleared in
	/// MainMenuToGameOnStateEnter, so every menu load after the first game runs the stage-cover
	/// path in Awake.
	/// </summary>
	private static bool isFirstTimeInMainMenu = true;
#endregion

	#region Serialized Fields
	[SerializeField] protected Animator animator;

	[SerializeField] protected UIInteractiveObject logoButton;
	[SerializeField] protected Animator logoAnimator;
	[SerializeField] protected UIInteractiveObject playButton;
	[SerializeField] protected UIInteractiveObject controlsButton;
	[SerializeField] protected UIInteractiveObject optionsButton;
	[SerializeField] protected UIInteractiveObject creditsButton;
	[SerializeField] protected UIInteractiveObject quitButton;
	[SerializeField] protected UIInteractiveObject confirmPlayersSelectionButton;
	[SerializeField] protected UIInteractiveObject confirmArenaSelectionButton;

	[SerializeField] protected UIInteractiveObject backFromPlayersSelectionButton;
	[SerializeField] protected UIInteractiveObject backFromArenaSelectionButton;
	[SerializeField] protected UIInteractiveObject backFromControlsButton;
	[SerializeField] protected UIInteractiveObject backFromOptionsButton;
	[SerializeField] protected UIInteractiveObject backFromCreditsButton;

	[SerializeField] protected UIConnectionPanel waitingForConnectionPanel;
	[SerializeField] protected UIWaitingForMatchPanel waitingForMatchMakingPanel;


	[SerializeField] protected StageCover stageCover;
	[SerializeField] protected UIArenaSelectionMenu arenaSelectionMenu;
#endregion

	#region Fields
	private bool onlineMode;
	private bool rankedMode;
#endregion

	#region Methods
	protected void Awake()
	{
		if (!isFirstTimeInMainMenu)
		{
			// Subscribing before activating the cover means an event raised while the cover starts
			// up is still caught.
			StageCover.StageShown += StageCoverOnStageShown;
			stageCover.gameObject.SetActive(true);
		}
	}

    private void StageCoverOnStageShown()
    {
        // The event is static, so the handler unsubscribes itself. Otherwise the event would keep
        // this instance referenced and call it again later.
        StageCover.StageShown -= StageCoverOnStageShown;
        stageCover.gameObject.SetActive(false);
        StageCover.StageCurrentVisibility = StageCover.StageVisibility.Hidden;
    }

    protected void Start()
	{
		logoButton.SubmitEvent += LogoButtonOnSubmit;
		playButton.SubmitEvent += PlayButtonOnSubmit;
		controlsButton.SubmitEvent += ControlsButtonOnSubmit;
		optionsButton.SubmitEvent += OptionsButtonOnSubmit;
		creditsButton.SubmitEvent += CreditsButtonOnSubmit;
		quitButton.SubmitEvent += QuitButtonOnSubmit;

		confirmPlayersSelectionButton.SubmitEvent += ConfirmPlayersSelectionOnSubmit;
		confirmArenaSelectionButton.SubmitEvent += ConfirmArenaSelectionOnSubmit;

		backFromPlayersSelectionButton.SubmitEvent += BackFromPlayersSelectionButtonOnSubmit;
		backFromArenaSelectionButton.SubmitEvent += BackButtonOnSubmit;
		backFromCreditsButton.SubmitEvent += BackButtonOnSubmit;
		backFromOptionsButton.SubmitEvent += BackButtonOnSubmit;
		backFromControlsButton.SubmitEvent += BackButtonOnSubmit;

		CircleOfSumo.StateChanged += CircleOfSumoOnStateChanged;
		PlayerInfo.Modified += PlayerInfoOnModified;

		// The Animator transition into the game is detected through this state machine behaviour.
		// Its callback is what actually loads the game.
		var mainMenuToGameBehaviour = animator.GetBehaviour<MainMenuToGameSMB>();
		mainMenuToGameBehaviour.StateEnterCallback += MainMenuToGameOnStateEnter;

		GameMusic.PlayBackgroundMusic();
	}

	protected void OnDestroy()
	{
		CircleOfSumo.StateChanged -= CircleOfSumoOnStateChanged;
		PlayerInfo.Modified -= PlayerInfoOnModified;

		var mainMenuToGameBehaviour = animator.GetBehaviour<MainMenuToGameSMB>();
		// GetBehaviour returns null when the controller has no such behaviour, so the removal is
		// guarded.
		if (mainMenuToGameBehaviour != null)
		{
			mainMenuToGameBehaviour.StateEnterCallback -= MainMenuToGameOnStateEnter;
		}
	}

	private void CircleOfSumoOnStateChanged(GameState previousState, GameState currentState)
	{
		// The panel shows while searching for a match. It hides when the search drops back to a
		// lobby (FindingMatch to CreatedLobby) or when a match starts. All other transitions leave
		// it as it is.
		if (currentState == GameState.FindingMatch)
		{
			ActivateWaitForMatchMakingPanel(true);
		}
		else if (currentState == GameState.CreatedLobby && previousState == GameState.FindingMatch)
		{
			ActivateWaitForMatchMakingPanel(false);
		}
		else if (currentState == GameState.StartingMatch)
		{
			ActivateWaitForMatchMakingPanel(false);
		}
	}

	private void PlayerInfoOnModified(PlayerInfo info)
    {
        int teamsCount, playersCount, selectedArenasCount;
        GetTeamsAndPlayersAndSelectedArenasCounts(out teamsCount, out playersCount, out selectedArenasCount);

		// Example: three players in play, where players 0 and 1 are teammates and player 2 is
		// alone, give teamsCount 2. The players button becomes interactive, while the arena button
		// needs all 3 players to have an arena selected. With nobody in play both arena counts are
		// 0, so the arena button is interactive.
		confirmPlayersSelectionButton.IsInteractive = teamsCount >= 2;
		confirmArenaSelectionButton.IsInteractive = selectedArenasCount == playersCount;
	}

	private void LogoButtonOnSubmit(UIInteractiveObject interactiveObject, UICursor cursor)
	{
		// The logo button is used once: it is hidden and its animator is started, then it fires
		// the same Play trigger as the play button.
		logoAnimator.enabled = true;
		logoButton.gameObject.SetActive(false);

		animator.SetTrigger("Play");
	}

	private void PlayButtonOnSubmit(UIInteractiveObject interactiveObject, UICursor cursor)
	{
		animator.SetTrigger("Play");
	}

	private void ControlsButtonOnSubmit(UIInteractiveObject interactiveObject, UICursor cursor)
	{
		animator.SetTrigger("Controls");
	}

	private void OptionsButtonOnSubmit(UIInteractiveObject interactiveObject, UICursor cursor)
	{
		animator.SetTrigger("Options");
	}

	private void CreditsButtonOnSubmit(UIInteractiveObject interactiveObject, UICursor cursor)
	{
		animator.SetTrigger("Credits");
	}

	private void QuitButtonOnSubmit(UIInteractiveObject interactiveObject, UICursor cursor)
	{
		animator.SetTrigger("Quit");
	}
	
	private void ConfirmPlayersSelectionOnSubmit(UIInteractiveObject interactiveobject, UICursor cursor)
	{
        int teamsCount, playersCount, selectedArenasCount;
        GetTeamsAndPlayersAndSelectedArenasCounts(out teamsCount, out playersCount, out selectedArenasCount);

        // Repeats the check that drives the button's IsInteractive, so a submit that still arrives
        // with fewer than two teams does not advance.
        if (teamsCount >= 2)
        {
			// MainMenuToGameOnStateEnter later reads this flag to choose the game mode.
			onlineMode = false;
            animator.SetTrigger("Play");
		}
		else
		{
			Debug.LogErrorFormat("{0} {1}", "ConfirmPlayersSelectionOnSubmit: CreateOfflinePlayerTeams() failed!", "At least 2 players and 2 teams are required to play!");
		}
    }

	private void ConfirmArenaSelectionOnSubmit(UIInteractiveObject interactiveobject, UICursor cursor)
    {
		// The list is rebuilt on each confirm. In-play players' arenas are added first in index
		// order, and not-in-play players' arenas are appended afterwards by the coroutine.
		CircleOfSumo.ArenasToPlay.Clear();

		bool hasNotInPlayPlayers = false;

        for (int i = 0; i < CircleOfSumo.PlayersInfoCount; i++)
        {
            PlayerInfo playerInfo = CircleOfSumo.GetPlayerInfoAtIndex(i);
			if (playerInfo.IsInPlay)
			{
                if (playerInfo.SelectedArena != null)
				{
					// An arena without a scene value is replaced by random picks until one has a
					// scene. The loop only ends once the database returns such an arena.
					while (!playerInfo.SelectedArena.Scene.HasValue)
					{
						playerInfo.SelectedArena = CircleOfSumo.PlayableArenaDatabase.GetRandomArena();
					}

					CircleOfSumo.ArenasToPlay.Add(playerInfo.SelectedArena);
				}
                else
				{
					Debug.LogError("Not every player has selected an arena!");
					// Returning here leaves ArenasToPlay holding only the arenas added before this
					// player, and no trigger fires.
					return;
				}
			}
			else
			{
				hasNotInPlayPlayers = true;
			}
		}

		if (!hasNotInPlayPlayers)
		{
			animator.SetTrigger("Play");
		}
		else
		{
			// Cursor navigation is turned off before the coroutine starts, so menu input does not
			// move the selection while the random arenas are being revealed.
			UICursor.SendNavigationEvents = false;
			Timing.RunCoroutine(ShowRandomSelectedArenasAndPlay());
		}
	}

	private IEnumerator<float> ShowRandomSelectedArenasAndPlay()
	{
		// The static flag is on only for the length of this reveal.
		UIPlayerAndArena.CanShowArenaForNotInPlayPlayers = true;

		for (int i = 0; i < CircleOfSumo.PlayersInfoCount; i++)
		{
            PlayerInfo playerInfo = CircleOfSumo.GetPlayerInfoAtIndex(i);
            if (!playerInfo.IsInPlay)
			{
				while (playerInfo.SelectedArena == null || playerInfo.SelectedArena.Scene == null)
				{
					playerInfo.SelectedArena = CircleOfSumo.PlayableArenaDatabase.GetRandomArena();
				}

				CircleOfSumo.ArenasToPlay.Add(playerInfo.SelectedArena);

                // Waits 0.3 s after each not-in-play player's arena is picked, so the picks appear
                // one by one; three such players take 0.9 s before Play fires.
                yield return Timing.WaitForSeconds(0.3f);
			}
		}

		animator.SetTrigger("Play");

		UIPlayerAndArena.CanShowArenaForNotInPlayPlayers = false;
	}

	private void MainMenuToGameOnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
	{
		isFirstTimeInMainMenu = false;

        int teamsCount, playersCount, selectedArenasCount;
        GetTeamsAndPlayersAndSelectedArenasCounts(out teamsCount, out playersCount, out selectedArenasCount);

        // The player count is recomputed here, at the moment the transition state is entered,
        // rather than taken from when the confirm button was pressed.
        SetGameMode(onlineMode, playersCount);

		GameMusic.StopBackgroundMusic();
	}

	private void BackButtonOnSubmit(UIInteractiveObject interactiveObject, UICursor cursor)
	{
		animator.SetTrigger("Back");
	}

	private void BackFromPlayersSelectionButtonOnSubmit(UIInteractiveObject interactiveobject, UICursor cursor)
	{
		// Every PlayerInfo is reset, in play or not, so the next visit to player selection starts
		// from a blank state.
		for (int i = 0; i < CircleOfSumo.PlayersInfoCount; i++)
		{
			PlayerInfo playerInfo = CircleOfSumo.GetPlayerInfoAtIndex(i);
			playerInfo.Reset();
		}

		BackButtonOnSubmit(interactiveobject, cursor);
	}

	private void OfflineModeButtonOnSubmit(UIInteractiveObject interactiveObject, UICursor cursor)
	{
		onlineMode = false;
		rankedMode = false;

		animator.SetTrigger("Play");
	}

	private IEnumerator<float> WaitForConnection()
	{
		while (waitingForConnectionPanel.gameObject.activeInHierarchy)
		{
			yield return Timing.WaitForOneFrame;
		}

		ActivateWaitForConnectionPanel(false);
	}

	public void SetGameMode(bool isOnline, int playersCount)
	{
		Singleton<CircleOfSumo>.Instance.LoadGame(isOnline, playersCount);
	}

	private void ActivateWaitForConnectionPanel(bool isActive)
	{
		waitingForConnectionPanel.gameObject.SetActive(isActive);
	}

	private void ActivateWaitForMatchMakingPanel(bool isActive)
	{
		waitingForMatchMakingPanel.gameObject.SetActive(isActive);

		// The back button is hidden while searching, so the search cannot be cancelled from this
		// screen.
		backFromPlayersSelectionButton.gameObject.SetActive(!isActive); // Can't cancel the search on the FindingMacthState...

		if (!isActive)
		{
			// The re-shown back button is selected so keyboard or controller navigation has a
			// target. The Animator is then forced straight into the PlayMenu state instead of
			// waiting for a trigger.
			EventSystem.current.SetSelectedGameObject(backFromPlayersSelectionButton.gameObject);

			animator.Play("PlayMenu");
		}
	}

	/// <summary>
	/// Teams are counted through a bitmask of InputPlayerIDs. The first in-play player not yet in
	/// the mask adds a team and marks itself and all its teammates, so those teammates add no team
	/// later. Because 1 &lt;&lt; id on an int uses only the low five bits of id, IDs must stay
	/// within 0–31 to get distinct bits.
	/// </summary>
	private static void GetTeamsAndPlayersAndSelectedArenasCounts(out int teamsCount, out int playersCount, out int selectedArenasCount)
	{
		int countedPlayersMask = 0;

		teamsCount = 0;
        playersCount = 0;
        selectedArenasCount = 0;

		for (int i = 0; i < CircleOfSumo.PlayersInfoCount; i++)
		{
			PlayerInfo playerInfo = CircleOfSumo.GetPlayerInfoAtIndex(i);
			if (playerInfo.IsInPlay)
			{
				++playersCount;

				if ((countedPlayersMask & (1 << playerInfo.InputPlayerID)) == 0)
				{
					++teamsCount;

					countedPlayersMask |= (1 << playerInfo.InputPlayerID);
					for (int j = 0; j < playerInfo.TeamMatesCount; j++)
					{
						PlayerInfo teamMate = playerInfo.GetTeamMateAtIndex(j);
						countedPlayersMask |= (1 << teamMate.InputPlayerID);
					}
				}

				// Arena selections are counted only for in-play players, matching playersCount for
				// the comparison in PlayerInfoOnModified.
				if (playerInfo.SelectedArena != null)
				{
					++selectedArenasCount;
				}
			}
		}
	}
#endregion
}
