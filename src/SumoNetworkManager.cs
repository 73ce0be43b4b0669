using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using NATTraversal;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;

/// <summary>
///   Manages a game match multiplayer session and player connections.
/// </summary>
public class SumoNetworkManager : NATTraversal.NetworkManager
{
  [SerializeField]
  private PlayerInputSender playerInputSenderPrefab;

  [SerializeField]
  private NetworkClock networkClockPrefab;

  private static SumoNetworkManager instance;
  private bool cancelOnlineMatchRequested;
  private uint defaultDisconnectionTimeout;

  [Tooltip("Seconds")]
  public float GamesparksConnectionTimeout = 10.0f;

  [Tooltip("Milliseconds")]
  public int DisconnectTimeoutAcrossScenes = 10;

  // References to the instance's core elements.
  private readonly Dictionary<NetworkConnection, List<PlayerInputSender>> playerInputSendersByConnection =
    new Dictionary<NetworkConnection, List<PlayerInputSender>>();

  private readonly Dictionary<PlayerInputSender, NetworkConnection> connectionsByPlayerInputSender =
    new Dictionary<PlayerInputSender, NetworkConnection>();

  private readonly Dictionary<PlayerController, PlayerInputSender> playerInputSendersByPlayerController =
    new Dictionary<PlayerController, PlayerInputSender>();

  private readonly Dictionary<NetworkConnection, NetworkGameManager> netGameManagersByNetConnection =
    new Dictionary<NetworkConnection, NetworkGameManager>();

  public static event Action ServerReady;
  public static event Action ServerStop;
  public static event Action HostOrClientStopped;

  /// <summary>
  ///   Returns the singleton object of this class.
  /// </summary>
  public static SumoNetworkManager Instance
  {
    get
    {
      // Cached on first use from the base singleton; the cast gives null if the singleton is
      // another NetworkManager type, and the next call tries again.
      if (!instance)
      {
        instance = singleton as SumoNetworkManager;
      }

      return instance;
    }
  }

  /// <summary>
  ///   Is the game on an online match?
  /// </summary>
  public static bool IsOnline { get; private set; }

  #region Initialisation

  public override void Awake ()
  {
    base.Awake();

    Authentication.Initialise(GetNetworkInfoHandler);
    MatchMaker.StartMatchAsHost += MatchMakerOnStartMatchAsHost;
    MatchMaker.StartMatchAsClient += MatchMakerOnStartMatchAsClient;
    MatchMaker.ChallengeCancelled += MatchMakerOnChallengeCancelled;
    CircleOfSumo.RoundStarted += OnRoundStarted;
    CircleOfSumo.RoundEnded += OnRoundEnded;
    CircleOfSumo.StartedMatchCancelled += OnStartedMatchCancelled;

    // Captured once at startup so OnRoundStarted can put the in-game timeout back after
    // OnRoundEnded lowers it for the scene change.
    defaultDisconnectionTimeout = UnityEngine.Networking.NetworkManager.singleton.connectionConfig.DisconnectTimeout;
  }

  #endregion

  #region Teardown

  protected virtual void OnDestroy()
  {
    MatchMaker.StartMatchAsHost -= MatchMakerOnStartMatchAsHost;
    MatchMaker.StartMatchAsClient -= MatchMakerOnStartMatchAsClient;
    MatchMaker.ChallengeCancelled -= MatchMakerOnChallengeCancelled;
    CircleOfSumo.RoundStarted -= OnRoundStarted;
    CircleOfSumo.RoundEnded -= OnRoundEnded;
    CircleOfSumo.StartedMatchCancelled -= OnStartedMatchCancelled;
  }

  protected void OnApplicationQuit()
  {
    Authentication.LogOut();
  }

  #endregion

  #region Server

  public override void OnServerReady(NetworkConnection conn)
  {
    base.OnServerReady(conn);

    // Ensure that the Network Clock is spawned.
    if (!NetworkClock.Instance)
    {
      var clock = Instantiate(networkClockPrefab);
      NetworkServer.Spawn(clock.gameObject);
    }

    if (ServerReady != null)
    {
      ServerReady();
    }
  }

  public override void OnStopServer()
  {
    base.OnStopServer();

    if (ServerStop != null)
    {
      ServerStop();
    }
  }

  public override void OnServerConnect(NetworkConnection conn)
  {
    base.OnServerConnect(conn);
    Debug.Log("Client connected: " + conn.address);
  }

  public override void OnServerDisconnect(NetworkConnection conn)
  {
    base.OnServerDisconnect(conn);
    Debug.Log("Client disconnected: " + conn.address);

    // Runs on every disconnect, including ones between rounds, after OnRoundEnded has already
    // emptied the maps; the lookup then finds nothing and does nothing.
    UnassignPlayerFromConnection(conn);

    // The flag stops a second cancel while one is already under way, since the stop that follows
    // disconnects the remaining clients too.
    if (IsOnline && !cancelOnlineMatchRequested)
    {
      CircleOfSumo.Instance.CancelStartedMatch("Cancelling online match due to a client disconnection");
    }
  }

  #endregion

  public override void OnStartHost()
  {
    base.OnStartHost();

    // A new match can be cancelled again.
    cancelOnlineMatchRequested = false;

    // Immediately notify Facilitator if we're searching for online match.
    if (MatchMaker.IsLookingForMatch)
    {
      // ReSharper disable once InconsistentlySynchronizedField
      MatchMaker.SendJoinHostMatchRequest(externalIP, hostInternalIP, networkPort, natHelper.guid.ToString());
    }
  }

  /// <summary>
  /// Returns false until the public IP fetch has finished. If it finished empty, the fetch is
  /// started again, so repeated calls keep retrying until an address is known.
  /// </summary>
  private bool GetNetworkInfoHandler(out string externalIP, out int networkPort)
  {
    if (isDoneFetchingExternalIPv4)
    {
      if (string.IsNullOrEmpty(this.externalIP))
      {
        Debug.Log("Restarting external IP fetch");
        isDoneFetchingExternalIPv4 = false;
        StartCoroutine(getExternalIP());

        externalIP = null;
        networkPort = 0;
        return false;
      }

      // ReSharper disable once InconsistentlySynchronizedField
      externalIP = this.externalIP;
      networkPort = base.networkPort;

      // The matchmaker is only set up once a non-empty public address exists.
      MatchMaker.Intialise(externalIP);

      return true;
    }

    externalIP = null;
    networkPort = 0;
    return false;
  }

  public override System.Collections.IEnumerator getExternalIP()
  {
    WWW www = new WWW(externalIPSource)
    {
      threadPriority = ThreadPriority.High
    };

    float startTime = Time.realtimeSinceStartup;

    // Polls once per frame until the response arrives or externalIPTimeout seconds of real time
    // pass, whichever comes first; real time keeps counting when timeScale is zero.
    while (Time.realtimeSinceStartup - startTime < externalIPTimeout && !www.isDone)
    {
      yield return null;
    }

    Debug.LogFormat("IP Fetched in {0} seconds", Time.realtimeSinceStartup - startTime);

    if (HandleExternalIPResponse(www, out externalIP) && LogFilter.logDebug)
    {
      Debug.LogFormat("NATTraversal: External IP address fetched: {0}", externalIP);
    }

    www.Dispose();

    // Set even on failure, so GetNetworkInfoHandler can see an empty address and start a new
    // fetch.
    isDoneFetchingExternalIPv4 = true;
  }

  /// <summary>
  ///   Parses the response of an external IP fetch request.
  /// </summary>
  private bool HandleExternalIPResponse(WWW www, out string ip)
  {
    if (!www.isDone)
    {
      if (LogFilter.logWarn)
      {
        Debug.LogWarningFormat("NATTraversal: Timed out fetching ip from {0}", www.url);
      }

      ip = string.Empty;
      return false;
    }

    if (!string.IsNullOrEmpty(www.error))
    {
      if (LogFilter.logDebug)
      {
        Debug.LogFormat("NATTraversal: Failed to fetch external IP: {0}", www.error);
      }

      ip = string.Empty;
      return false;
    }

    IPAddress address;
    string text = www.text.Trim();
    if (!IPAddress.TryParse(text, out address) || (text != address.ToString()))
    {
      if (LogFilter.logWarn)
      {
        Debug.LogWarningFormat("NATTraversal: External ip source responded with something other than an IP: {0}",
                               www.text);
      }

      ip = string.Empty;
      return false;
    }

    ip = address.ToString();
    return true;
  }

  #region MatchMaker Events

  private void MatchMakerOnStartMatchAsHost (uint playersCount, string matchChallengeID)
  {
    IsOnline = true;

    // We use the default network port for online matches,
    StartHostAll(Authentication.LocalPlayerUserID + "'s match", playersCount, false, string.Empty);
  }

  private void MatchMakerOnStartMatchAsClient(string hostExternalIP, string hostInternalIP, ulong hostGUID, int port)
  {
    IsOnline = true;

    // This is required for online matches.
    networkPort = port;

    // Start connection.
    StartClientAll(hostExternalIP, hostInternalIP, hostGUID);
  }

  private void MatchMakerOnChallengeCancelled(string message)
  {
    if (IsOnline)
    {
      Debug.LogFormat("{0} is leaving the match due to '{1}'",
                      NetworkGameManager.Instance.isServer ? "Host" : "Client", message);

      StopHostOrClient();
    }
  }

  #endregion

  public override void OnDoneConnectingToFacilitator(ulong guid)
  {
    Debug.Log(guid == 0 ? "Failed to connect to Facilitator" : "Facilitator connected");
  }

  #region CircleOfSumo Events

  private void OnRoundStarted()
  {
    if (NetworkGameManager.Instance.isServer)
    {
      // Revert disconnection timeout for in-game disconnections.
      UnityEngine.Networking.NetworkManager.singleton.connectionConfig.DisconnectTimeout = defaultDisconnectionTimeout;

      foreach (var conn in NetworkServer.connections)
      {
        AssignPlayerToConnection(conn);
      }
    }
  }

  private void OnRoundEnded()
  {
    if (NetworkGameManager.Instance.isServer)
    {
      // Modify the DisconnectTimeout here because it doesn't survive scene transitions for some reason.
      UnityEngine.Networking.NetworkManager.singleton.connectionConfig.DisconnectTimeout = (uint)DisconnectTimeoutAcrossScenes;

      foreach (var conn in NetworkServer.connections)
      {
        Instance.UnassignPlayerFromConnection(conn);
      }

      // Cleared after the loop because the loop only removes entries for connections still in
      // NetworkServer.connections.
      playerInputSendersByConnection.Clear();
      connectionsByPlayerInputSender.Clear();
      playerInputSendersByPlayerController.Clear();
    }
  }

  private void AssignPlayerToConnection(NetworkConnection conn)
  {
    if (IsOnline)
    {
      Debug.LogFormat("Assigning player to connection {0}", conn);
      StartCoroutine(ProcessClientConnection(conn));
    }
    else
    {
      // A local match runs every player over one connection, so one sender is spawned per in-game
      // player. Online, each connection gets exactly one.
      for (int i = 0; i < CircleOfSumo.InGamePlayersCount; i++)
      {
        StartCoroutine(ProcessClientConnection(conn));
      }
    }
  }

  private void UnassignPlayerFromConnection(NetworkConnection conn)
  {
    Debug.LogFormat("Unassigning player from connection {0}", conn);

    List<PlayerInputSender> inputSendersForConn;
    if (playerInputSendersByConnection.TryGetValue(conn, out inputSendersForConn))
    {
      playerInputSendersByConnection.Remove(conn);
      foreach (var inputSender in inputSendersForConn)
      {
        connectionsByPlayerInputSender.Remove(inputSender);
        playerInputSendersByPlayerController.Remove(inputSender.Player);

        // Destroying the sender on the server also removes it on every client.
        NetworkServer.Destroy(inputSender.gameObject);
      }
    }
  }

  #endregion

  #region References between NetworkGameManager and PlayerControllers

  /// <summary>
  ///   Registers a Network Game Manager with its corresponding network connection.
  /// </summary>
  public static void RegisterNetworkGameManager(NetworkGameManager networkGameManager)
  {
    // Add throws if a manager is already registered for the same connection.
    Instance.netGameManagersByNetConnection.Add(networkGameManager.connectionToClient, networkGameManager);
  }

  /// <summary>
  ///   Deregisters a Network Game Manager and its corresponding network connection.
  /// </summary>
  public static void DeregisterNetworkGameManager(NetworkGameManager networkGameManager)
  {
    // Removing by key can fail when the connection object no longer matches the stored key, so the
    // code falls back to searching by value. Only the first match is removed, and the loop breaks
    // right away because the dictionary was changed.
    if (!Instance.netGameManagersByNetConnection.Remove(networkGameManager.connectionToClient))
    {
      // Connection is a special dictionary key (connection:(connection based on ip|port)).
      // It can only be used if the NetworkManager communication model is maintained.
      // To avoid this problem we iterate to find the entry with the specified value.
      foreach (var kvp in Instance.netGameManagersByNetConnection)
      {
        if (kvp.Value == networkGameManager)
        {
          Instance.netGameManagersByNetConnection.Remove(kvp.Key);
          break;
        }
      }
    }
  }

  /// <summary>
  ///   Retrieves the Network Game Manager associated with a network connection.
  /// </summary>
  public static NetworkGameManager GetNetworkGameManager(NetworkConnection connection)
  {
    NetworkGameManager networkGameManager;
    Instance.netGameManagersByNetConnection.TryGetValue(connection, out networkGameManager);

    return networkGameManager;
  }
  #endregion

  #region PlayerInputSender and PlayerController related methods

  /// <summary>
  ///   Retrieves the network connection associated with the specified PlayerInputSender.
  /// </summary>
  public static NetworkConnection GetClientConnection(PlayerInputSender inputSender)
  {
    NetworkConnection connection = null;

    // Lookups give null when there is no manager instance, so callers must handle a null
    // connection.
    if (Instance != null)
    {
      Instance.connectionsByPlayerInputSender.TryGetValue(inputSender, out connection);
    }

    return connection;
  }

  public static PlayerInputSender GetPlayerInputSender(PlayerController playerController)
  {
    PlayerInputSender inputSender = null;

    if (Instance != null)
    {
      Instance.playerInputSendersByPlayerController.TryGetValue(playerController, out inputSender);
    }

    return inputSender;
  }
  #endregion

  #region Game Methods

  /// <summary>
  ///   Start a Local Match.
  /// </summary>
  public static void StartLocalMatch(uint playersCount)
  {
    string matchName = "COS Game`" + playersCount;

    IsOnline = false;
    Instance.StartHostAll(matchName, playersCount, false, "offline");
  }

  /// <summary>
  ///   Cancels a match that has already started.
  /// </summary>
  private void OnStartedMatchCancelled()
  {
    // Cancel online match on the server.
    if (NetworkGameManager.Instance.isServer && !Instance.cancelOnlineMatchRequested)
    {
      // Set before the stage cover moves so a repeated cancel or the disconnects that follow do
      // nothing. OnStartHost sets it back to false for the next match.
      Instance.cancelOnlineMatchRequested = true;
      NetworkServer.SetAllClientsNotReady();

      StageCover.StageHidden += StageCoverOnStageHidden;
      GameUI.StageCover.Move();
    }
  }

  private void StageCoverOnStageHidden()
  {
    // Unsubscribes first so the main menu is loaded only once for this cancel.
    StageCover.StageHidden -= StageCoverOnStageHidden;
    CircleOfSumo.Instance.LoadMainMenu();
  }

  public static void StopHostOrClient()
  {
    IsOnline = false;

    if (NetworkGameManager.Instance.isServer)
    {
      // Clients are marked not ready before the host stops.
      NetworkServer.SetAllClientsNotReady();
      Instance.StopHost();
    }
    else
    {
      Instance.StopClient();
    }

    if (HostOrClientStopped != null)
    {
      HostOrClientStopped();
    }
  }

  public static void SendWinRoundRequest(PlayerTeam winner)
  {
    if (!IsOnline)
    {
      return;
    }
  }

  #endregion

  private System.Collections.IEnumerator ProcessClientConnection(NetworkConnection conn)
  {
    Debug.LogFormat("Processing connection of client: {0}...", conn.address);

    // Waits until the client is ready, because spawning with client authority on a connection that
    // is not ready would not reach it.
    while (!conn.isReady)
    {
      yield return null;
    }

    // Order the PlayerControllers so that both host and clients have the same reference.
    var players = FindObjectsOfType<PlayerController>().ToList();
    // FindObjectsOfType has no fixed order, so sorting by name gives host and clients the same
    // list and the same free player.
    players.Sort((x, y) => string.CompareOrdinal(x.name, y.name));

    // Check available inputSender.
    var senders = FindObjectsOfType<PlayerInputSender>();

    var playerInputSender = Instantiate(playerInputSenderPrefab);
    NetworkServer.SpawnWithClientAuthority(playerInputSender.gameObject, conn);

    // The first sorted player that no existing sender points at. The new sender is spawned before
    // this check, so it is destroyed again when none is free.
    var targetPlayer = players.FirstOrDefault(player => senders.FirstOrDefault(s => s.Player == player) == null);
    if (targetPlayer != null)
    {
      List<PlayerInputSender> inputSendersForConn;
      if (playerInputSendersByConnection.TryGetValue(conn, out inputSendersForConn))
      {
        inputSendersForConn.Add(playerInputSender);
      }
      else
      {
        inputSendersForConn = new List<PlayerInputSender>(4) {playerInputSender};
        playerInputSendersByConnection.Add(conn, inputSendersForConn);
      }

      connectionsByPlayerInputSender.Add(playerInputSender, conn);
      playerInputSendersByPlayerController.Add(targetPlayer, playerInputSender);

      // PlayerInputSenders created before this one need to know this client has a new connection.
      foreach (var inputSender in senders)
      {
        if (inputSender.Player != null)
        {
          // Targeted at the new connection only, so the late joiner learns each earlier sender's
          // player and whether that player is alive.
          inputSender.TargetSetTargetPlayer(conn, inputSender.Player.netId);
          inputSender.Player.TargetSetPlayerAlive(conn, inputSender.Player.netId, inputSender.Player.IsAlive);
        }
      }

      // Set target player on the InputSender that has authority over this network connection.
      playerInputSender.DoSetTargetPlayer(targetPlayer.netId);

      // Notify other clients that they can start targeting this player.
      playerInputSender.RpcSetTargetPlayer(targetPlayer.netId);

      // Finally, set the player as alive.
      targetPlayer.IsAlive = true;

      Debug.LogFormat("Connection of client {0} processed successfully!", conn.address);
    }
    else
    {
      Debug.LogErrorFormat("No more available PlayerControllers! PlayerControllers: {0} - Existing PlayerInputSenders: {1}",
                           players.Count, senders.Length);
      NetworkServer.Destroy(playerInputSender.gameObject);
    }
  }
}
