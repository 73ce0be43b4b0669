using System;
using System.Collections.Generic;
using System.Linq;
using MovementEffects;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
///   The network manager's player object: one per connection, kept across arena loads. The server's
///   copy of the local player runs the rounds: input behind the countdown, the winner, the scores
///   and the next scene.
/// </summary>
public class NetworkGameManager : NetworkBehaviour
{
  [SerializeField]
  private int roundsToWin = 3;

  [Tooltip("Seconds")]
  [SerializeField]
  private float roundEndDelay = 2.0f;

  private static PlayerTeam[] teams;
  private static int[] scoresByTeamID;

  private bool isCountdownExpired;
  private bool isRoundOver;
  private Arena arena;

  public static event Action<PlayerTeam> WinnerDetected;

  /// <summary>
  ///   The local client's manager.
  /// </summary>
  public static NetworkGameManager Instance { get; private set; }

  static NetworkGameManager()
  {
    // Teams are made before a match's managers exist, so they are caught here; their scores start at
    // zero with each match.
    CircleOfSumo.PlayerTeamsCreated += playerTeams =>
    {
      teams = playerTeams;
      scoresByTeamID = new int[playerTeams.Length];
    };
  }

  #region Unity Events

  protected void Awake()
  {
    DontDestroyOnLoad(gameObject);
  }

  public override void OnStartServer()
  {
    base.OnStartServer();
    SumoNetworkManager.RegisterNetworkGameManager(this);
  }

  public override void OnStartLocalPlayer()
  {
    base.OnStartLocalPlayer();
    Instance = this;
    CircleOfSumo.RoundStarted += OnRoundStarted;
    Arena.Awoken += OnArenaAwoken;
  }

  protected void OnDestroy()
  {
    // Only the server's copy holds its client's connection.
    if (connectionToClient != null)
    {
      SumoNetworkManager.DeregisterNetworkGameManager(this);
    }

    if (Instance == this)
    {
      Instance = null;
      CircleOfSumo.RoundStarted -= OnRoundStarted;
      Arena.Awoken -= OnArenaAwoken;
    }

    StageCover.StageHidden -= OnStageHidden;
    if (arena != null)
    {
      arena.PlayerExitedArena -= OnArenaPlayersChanged;
      arena.PlayerEnteredArena -= OnArenaPlayersChanged;
    }
  }

  #endregion

  #region Countdown

  private void OnRoundStarted()
  {
    if (isServer)
    {
      // Input stays off until every connection has finished its countdown.
      CircleOfSumo.IsGameInputDisabled = true;
      foreach (var manager in GetConnectionManagers())
      {
        manager.isCountdownExpired = false;
      }
    }

    GameUI.CountdownPanel.gameObject.SetActive(true);
  }

  [Command]
  public void CmdNotifyCountdownExpired()
  {
    isCountdownExpired = true;
    if (GetConnectionManagers().All(manager => manager != null && manager.isCountdownExpired))
    {
      CircleOfSumo.IsGameInputDisabled = false;
    }
  }

  private static IEnumerable<NetworkGameManager> GetConnectionManagers()
  {
    return NetworkServer.connections.Where(conn => conn != null).Select(SumoNetworkManager.GetNetworkGameManager);
  }

  #endregion

  #region Round Result

  private void OnArenaAwoken(Arena awokenArena)
  {
    if (!isServer)
    {
      return;
    }

    arena = awokenArena;
    isRoundOver = false;
    arena.PlayerExitedArena += OnArenaPlayersChanged;
    arena.PlayerEnteredArena += OnArenaPlayersChanged;
  }

  /// <summary>
  ///   The round is won once one team has fighters alive and the others none; teammates count
  ///   together.
  /// </summary>
  private void OnArenaPlayersChanged(Arena changedArena, PlayerController player)
  {
    if (isRoundOver || teams == null)
    {
      return;
    }

    var aliveTeams = teams.Where(team => changedArena.Players.Any(p => p.IsAlive && IsInTeam(p, team))).ToList();
    if (aliveTeams.Count != 1)
    {
      return;
    }

    isRoundOver = true;
    var winner = aliveTeams[0];
    if (WinnerDetected != null)
    {
      WinnerDetected(winner);
    }

    SumoNetworkManager.SendWinRoundRequest(winner);
    scoresByTeamID[winner.ID]++;
    CircleOfSumo.CompleteRound(IsMatchWon, winner.ID, scoresByTeamID);
    Timing.RunCoroutine(CoverStageAfterDelay().CancelWith(gameObject));
  }

  private static bool IsInTeam(PlayerController player, PlayerTeam team)
  {
    var playerInfo = CircleOfSumo.GetPlayerInfoForPlayer(player.PlayerID);
    return playerInfo != null && team.Players.Contains(playerInfo.InputPlayerID);
  }

  private bool IsMatchWon
  {
    get { return scoresByTeamID.Max() >= roundsToWin; }
  }

  private IEnumerator<float> CoverStageAfterDelay()
  {
    yield return Timing.WaitForSeconds(roundEndDelay);

    StageCover.StageHidden += OnStageHidden;
    GameUI.StageCover.Move();
  }

  /// <summary>
  ///   Loads the next arena, or ends the session and shows the scoreboard once the match is won.
  /// </summary>
  private void OnStageHidden()
  {
    StageCover.StageHidden -= OnStageHidden;
    if (IsMatchWon)
    {
      SumoNetworkManager.StopHostOrClient();
      CircleOfSumo.Instance.LoadScoreboard();
    }
    else
    {
      CircleOfSumo.Instance.LoadNextArena();
    }
  }

  #endregion
}
