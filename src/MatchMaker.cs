using System;
using UnityEngine;

/// <summary>
/// Online match making. Online matches are switched off (CircleOfSumo.LoadGame) and nothing starts
/// a search, so no match is ever found or started here.
/// </summary>
public static class MatchMaker
{
    public delegate void StartMatchAsHostHandler(uint playersCount, string matchChallengeID);

    public delegate void StartMatchAsClientHandler(string hostExternalIP, string hostInternalIP, ulong hostGUID, int port);

    /// <summary>
    /// The local player's public address, which match requests carry.
    /// </summary>
    private static string localExternalIP;

    public static event StartMatchAsHostHandler StartMatchAsHost;
    public static event StartMatchAsClientHandler StartMatchAsClient;
    public static event Action<string> ChallengeCancelled;
    public static event Action MatchNotFound;

    public static bool IsLookingForMatch { get; private set; }

    public static void Intialise(string externalIP)
    {
        localExternalIP = externalIP;
    }

    /// <summary>
    /// Tells the players matched with this host where to join it.
    /// </summary>
    public static void SendJoinHostMatchRequest(string hostExternalIP, string hostInternalIP, int port, string hostGUID)
    {
        Debug.LogFormat("MatchMaker: join host {0} ({1}) port {2}, guid {3}", hostExternalIP, hostInternalIP, port, hostGUID);
    }

    public static void CancelFindMatch()
    {
        IsLookingForMatch = false;
    }
}
