/*
 * Keeps the game's global flow across scene loads: it tracks a GameState, raises match and round
 * events, loads the main menu, scoreboard and arena scenes, and maps player slots to in-play
 * player indices. Local play starts with LoadGame, which builds teams, starts a local match and
 * polls until the network server reports ready before loading the first arena. Each finished scene
 * load returns through OnSceneLoaded, which works out the new state from the scene path and raises
 * the events. The player list and the arena rotation live on the single instance and on static
 * members shared by every caller.
 */
using System;
using System.Collections.Generic;
using AudioTool;
using I2.Loc;
using MovementEffects;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class CircleOfSumo : Singleton<CircleOfSumo>
{
    public const string Version = "0.2.2";

    [SerializeField]
    private UnityScene mainMenu;
    [SerializeField]
    private UnityScene scoreboard;
    [SerializeField]
    private PlayableArenaDatabase playableArenaDatabase;
    [SerializeField]
    private CharacterSkinDatabase characterSkinDatabase;
    [SerializeField]
    private List<PlayerInfo> playersInfo = new List<PlayerInfo>();

    private GameState gameState;
    private CoroutineHandle waitForMatchMakingCoroutine;
    private bool isServerReady;
    private bool werePlayerTeamsCreated;

    /// <summary>
    /// Creating the list here means ArenasToPlay is never null, even before any instance wakes.
    /// </summary>
    static CircleOfSumo()
    {
        ArenasToPlay = new List<PlayableArena>();
    }

    public delegate void RoundCompletedHandler(bool hasMatchEnded, int winnerTeamID, int[] scoresByTeamID);

    public delegate void StateChangedHandler(GameState previousState, GameState currentState);

    public static event StateChangedHandler StateChanged;
    public static event Action MatchStarted;
    public static event Action MatchEnded;
    public static event Action StartedMatchCancelled;
    public static event Action RoundStarted;
    public static event RoundCompletedHandler RoundCompleted;
    public static event Action RoundEnded;

    public static event Action<PlayerTeam[]> PlayerTeamsCreated;

    /// <summary>
    /// Pausing sets the time scale to 0 and unpausing sets it back to 1, which replaces any other
    /// scale that was in use.
    /// </summary>
    public static bool IsGamePaused
    {
        get { return Time.timeScale.Approximately(0); }
        set { Time.timeScale = value ? 0 : 1; }
    }

    public static bool IsGameInputDisabled { get; set; }

    public static GameState GameState
    {
        get
        {
            return Instance.gameState;
        }
        // StateChanged fires only on a real change, so setting the same state twice raises
        // nothing.
        private set
        {
            GameState previousState = Instance.gameState;
            Instance.gameState = value;
            if (value != previousState && StateChanged != null)
            {
                StateChanged(previousState, value);
            }
        }
    }

    public static int InGamePlayersCount { get; private set; }

    public static List<PlayableArena> ArenasToPlay { get; private set; }

    public static int NextArenaIndex { get; private set; }

    public static CharacterSkinDatabase CharacterSkinDatabase
    {
        get { return Instance.characterSkinDatabase; }
    }

    public static PlayableArenaDatabase PlayableArenaDatabase
    {
        get { return Instance.playableArenaDatabase; }
    }

    public static int PlayersInfoCount
    {
        get { return Instance.playersInfo.Count; }
    }

    /// <summary>
    /// Nothing is set up unless the application is playing. DontDestroyOnLoad keeps this object and
    /// its event subscriptions alive across every scene load, and OnDestroy removes each
    /// subscription made here.
    /// </summary>
    protected override void OnAwake()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        DontDestroyOnLoad(this);

        AudioManager.Initialise(10);
        SceneManager.sceneLoaded += OnSceneLoaded;
        MatchMaker.MatchNotFound += OnMatchNotFound;
        MatchMaker.ChallengeCancelled += MatchMakerOnChallengeCancelled;
        SumoNetworkManager.ServerReady += SumoNetworkManagerOnServerReady;
        SumoNetworkManager.ServerStop += SumoNetworkManagerOnServerStop;

        GameOptions.Load();
        // The language is always reset to the first entry GetAllLanguages returns.
        LocalizationManager.CurrentLanguage = LocalizationManager.GetAllLanguages(true)[0];
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        SceneManager.sceneLoaded -= OnSceneLoaded;
        MatchMaker.MatchNotFound -= OnMatchNotFound;
        MatchMaker.ChallengeCancelled -= MatchMakerOnChallengeCancelled;
        SumoNetworkManager.ServerReady -= SumoNetworkManagerOnServerReady;
        SumoNetworkManager.ServerStop -= SumoNetworkManagerOnServerStop;
    }

    /// <summary>
    /// Runs after every scene load. Scenes are matched by comparing the hash of the scene path with
    /// each UnityScene's FullPathHash.
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        if (EventSystem.current != null)
        {
            // Navigation events are turned off before each load in this class and turned back on
            // here once the new scene is in.
            EventSystem.current.sendNavigationEvents = true;
        }
        else
        {
            Debug.LogError("EventSystem.current is null!");
        }

        // The state is captured before any change so the end-of-match check below can compare it.
        GameState previousState = GameState;
        int scenePathHash = scene.path.GetHashCode();
        if (scenePathHash == mainMenu.FullPathHash)
        {
            Debug.Log("CircleOfSumo: Main menu loaded");
            GameState = GameState.MainMenu;
            for (int i = 0; i < playersInfo.Count; i++)
            {
                playersInfo[i].Reset();
            }
        }
        else if (scenePathHash == scoreboard.FullPathHash)
        {
            GameState = GameState.Scoreboard;
        }
        else if (ArenasToPlay.Find(a => a.Scene.FullPathHash == scenePathHash) != null)
        {
            if (GameState != GameState.Game)
            {
                // MatchStarted fires before the state becomes Game, so its handlers still see
                // StartingMatch. Only the first arena of a match gets here; later arenas raise
                // only RoundStarted.
                if (MatchStarted != null)
                {
                    MatchStarted();
                }
                GameState = GameState.Game;
            }

            if (RoundStarted != null)
            {
                RoundStarted();
            }
        }

        // Leaving Game for any other scene, such as the scoreboard or main menu, ends the match.
        if (previousState == GameState.Game
            && GameState != GameState.Game
            && MatchEnded != null)
        {
            MatchEnded();
        }
    }

    /// <summary>
    /// Maps an index counted over in-play players only to its slot in the full list. With slots [A
    /// in play, B out, C in play] and playerID 1: A is skipped since 0 &lt; 1, B raises outIndex to
    /// 1, and C is returned since 2 &gt;= 1 + 1. The range check uses the full slot count, so an ID
    /// past the last in-play player still falls through to null.
    /// </summary>
    public static PlayerInfo GetPlayerInfoForPlayer(int playerID)
    {
        var instance = Instance;
        if (playerID < 0 || playerID >= instance.playersInfo.Count)
        {
            return null;
        }

        // Need to ignore non-used players.
        int outIndex = 0;
        for (int i = 0; i < instance.playersInfo.Count; i++)
        {
            if (!instance.playersInfo[i].IsInPlay)
            {
                outIndex++;
            }
            else
            {
                if (i >= playerID + outIndex)
                {
                    return instance.playersInfo[i];
                }                
            }
        }

        return null;
    }

    /// <summary>
    /// Inverse of GetPlayerInfoForPlayer: slots skipped before the match are subtracted, so C above
    /// gives 2 - 1 = 1. Returns -1 if the info is missing or not in play.
    /// </summary>
    public static int GetPlayerIndexForPlayerInfo(PlayerInfo playerInfo)
    {
        var instance = Instance;

        // Need to ignore non-used players.
        int outIndex = 0;
        for (int i = 0; i < instance.playersInfo.Count; i++)
        {
            var playerInfoAtIndex = instance.playersInfo[i];
            if (!playerInfoAtIndex.IsInPlay)
            {
                outIndex++;
            }
            else
            {
                if (playerInfoAtIndex == playerInfo)
                {
                    return i - outIndex;
                }
            }
        }

        return -1;
    }

    public static PlayerInfo GetPlayerInfoAtIndex(int index)
    {
        var instance = Instance;
        if (index < 0 || index >= instance.playersInfo.Count)
        {
            return null;
        }

        return instance.playersInfo[index];
    }

    /// <summary>
    /// Allowed only from the main menu. It resets the arena rotation and shuffles the arena order
    /// for the new match.
    /// </summary>
    public void LoadGame(bool isOnline, int playersCount)
    {
        if (GameState != GameState.MainMenu)
        {
            Debug.LogErrorFormat("Attempting {0} while not in {1}!", "LoadGame", GameState.MainMenu);
            return;
        }

        InGamePlayersCount = playersCount;
        NextArenaIndex = 0;
        werePlayerTeamsCreated = false;
        ArenasToPlay.Shuffle();
        if (isOnline)
        {
            Debug.LogError("Online mode currently unavailable!");
        }
        else
        {
            // The state must be StartingMatch before WaitForServerReady calls LoadNextArena, which
            // rejects every other state except Game.
            GameState = GameState.StartingMatch;
            CreateOfflinePlayerTeams();
            SumoNetworkManager.StartLocalMatch((uint) playersCount);

            Timing.RunCoroutine(WaitForServerReady());
        }
    }

    /// <summary>
    /// Polls once per frame on the Timing scheduler until ServerReady has set isServerReady, then
    /// loads the first arena.
    /// </summary>
    private IEnumerator<float> WaitForServerReady()
    {
        while (!isServerReady)
        {
            yield return Timing.WaitForOneFrame;
        }
        LoadNextArena();
    }

    public void CancelFindMatch()
    {
        if (GameState != GameState.FindingMatch)
        {
            Debug.LogErrorFormat("Attempting {0} while not in {1}!", "CancelFindMatch", GameState.FindingMatch);
            return;
        }
        MatchMaker.CancelFindMatch();
        Timing.KillCoroutines(waitForMatchMakingCoroutine);
        GameState = GameState.MainMenu;
    }

    /// <summary>
    /// Loads the arena at NextArenaIndex and then advances the index, so the index always names the
    /// arena after the one now loading.
    /// </summary>
    public void LoadNextArena()
    {
        if (GameState != GameState.Game && GameState != GameState.StartingMatch)
        {
            Debug.LogErrorFormat("Attempting {0} while not in {1} or {2}!", "LoadNextArena", GameState.Game, GameState.StartingMatch);
            return;
        }

        // RoundEnded fires only between arenas of a running match, not for the first arena loaded
        // from StartingMatch.
        if (GameState == GameState.Game && RoundEnded != null)
        {
            RoundEnded();
        }
        EventSystem.current.sendNavigationEvents = false;
        LoadScene(ArenasToPlay[NextArenaIndex].Scene);
        // The index is stepped and passed through Repeat over the arena count. When it comes back
        // to 0 the list is reshuffled, giving each pass through the arenas a new order.
        NextArenaIndex = (NextArenaIndex + 1).Repeat(0, ArenasToPlay.Count);
        if (NextArenaIndex == 0)
        {
            ArenasToPlay.Shuffle();
        }
        GameMusic.StopBackgroundMusic();
    }

    public void LoadMainMenu()
    {
        EventSystem.current.sendNavigationEvents = false;
        LoadScene(mainMenu);
        GameMusic.PlayBackgroundMusic();
    }

    public void LoadScoreboard()
    {
        EventSystem.current.sendNavigationEvents = false;
        LoadScene(scoreboard);
    }

    /// <summary>
    /// On a networked server the scene is changed through the NetworkManager so connected clients
    /// follow; otherwise it loads locally.
    /// </summary>
    private void LoadScene(UnityScene scene)
    {
        Debug.Log("Loading scene: " + (string) scene);
        if (NetworkGameManager.Instance != null && NetworkGameManager.Instance.isServer)
        {
            NetworkManager.singleton.ServerChangeScene(scene);
        }
        else
        {
            SceneManager.LoadScene(scene);
        }
    }

    /// <summary>
    /// Raised by the server's NetworkGameManager once a round has its winner.
    /// </summary>
    public static void CompleteRound(bool hasMatchEnded, int winnerTeamID, int[] scoresByTeamID)
    {
        if (RoundCompleted != null)
        {
            RoundCompleted(hasMatchEnded, winnerTeamID, scoresByTeamID);
        }
    }

    /// <summary>
    /// Raises StartedMatchCancelled only while in Game during an online session.
    /// </summary>
    public void CancelStartedMatch(string reasonMessage)
    {
        if (gameState == GameState.Game && SumoNetworkManager.IsOnline && StartedMatchCancelled != null)
        {
            StartedMatchCancelled();
        }
    }

    private IEnumerator<float> WaitForMatchMaking()
    {
        while (NetworkGameManager.Instance == null)
        {
            yield return Timing.WaitForOneFrame;
        }

        // The host waits until at least InGamePlayersCount connections exist, then until every
        // connection is non-null and ready, and then until teams exist, before loading the first
        // arena.
        if (NetworkGameManager.Instance.isServer)
        {
            while (NetworkServer.connections.Count < InGamePlayersCount)
            {
                yield return Timing.WaitForOneFrame;
            }

            while (true)
            {
                bool allClientsReady = true;
                for (int i = 0; i < NetworkServer.connections.Count; i++)
                {
                    if (NetworkServer.connections[i] == null || !NetworkServer.connections[i].isReady)
                    {
                        allClientsReady = false;
                        break;
                    }
                }

                if (allClientsReady)
                {
                    GameState = GameState.StartingMatch;
                    Debug.Log("I'm the Host and all the clients are ready to enter the game!");
                    while (!werePlayerTeamsCreated)
                    {
                        yield return Timing.WaitForOneFrame;
                    }
                    LoadNextArena();
                    break;
                }

                yield return Timing.WaitForOneFrame;
            }
        }
        else
        {
            // A client only waits for its own client scene to be ready and does not load any arena
            // itself.
            while (!ClientScene.ready)
            {
                yield return Timing.WaitForOneFrame;
            }
            GameState = GameState.StartingMatch;
            Debug.Log("I'm a Client and I'm ready to enter the game!");
        }
    }

    private void MatchMakerOnChallengeCancelled(string message)
    {
        GameState = GameState.MainMenu;
    }

    private void OnMatchNotFound()
    {
        GameState = GameState.MainMenu;
    }

    /// <summary>
    /// isServerReady is the flag WaitForServerReady polls; ServerStop clears it so a later match
    /// waits again.
    /// </summary>
    private void SumoNetworkManagerOnServerReady()
    {
        isServerReady = true;
    }
    private void SumoNetworkManagerOnServerStop()
    {
        isServerReady = false;
    }

    /// <summary>
    /// Groups in-play players into teams. A player whose InputPlayerID already belongs to an
    /// earlier team is skipped; otherwise a new team is made from that player's GetPlayerIDsInTeam,
    /// numbered 0, 1, 2 in the order found.
    /// </summary>
    private static void CreateOfflinePlayerTeams()
    {
        List<PlayerTeam> teams = null;
        int teamIndex = 0;

        var playersInfo = Instance.playersInfo;
        for (int i = 0; i < playersInfo.Count; i++)
        {
            var playerInfo = playersInfo[i];
            if (!playerInfo.IsInPlay)
            {
                continue;
            }

            var team = teams?.Find(t => t.Players.Contains(playerInfo.InputPlayerID));
            if (team == null)
            {
                var newTeam = new PlayerTeam(teamIndex++, playerInfo.GetPlayerIDsInTeam());
                if (teams != null)
                {
                    teams.Add(newTeam);
                }
                else
                {
                    teams = new List<PlayerTeam> {newTeam};
                }
            }
        }

        // The event fires only when there are at least two teams; no players or a single team
        // raises nothing.
        if (teams != null && teams.Count > 1 && PlayerTeamsCreated != null)
        {
            PlayerTeamsCreated(teams.ToArray());
        }
    }
}
