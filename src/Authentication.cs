using System;
using System.Collections.Generic;
using MovementEffects;
using SignIn;
using UnityEngine;

/// <summary>
/// The connection to the sign-in service and the local player's log-in.
/// </summary>
public static class Authentication
{
    /// <summary>
    /// Gives the local player's public address and port, or false while they are not known yet.
    /// </summary>
    public delegate bool NetworkInfoHandler(out string externalIP, out int networkPort);

    private static NetworkInfoHandler networkInfoHandler;
    private static CoroutineHandle connectionAttempt;
    private static CoroutineHandle networkInfoRequest;

    public static bool IsOnline
    {
        get { return SignInService.IsConnected; }
    }

    public static bool IsAuthenticated
    {
        get { return LocalPlayerUserID != null; }
    }

    public static string LocalPlayerUserID { get; private set; }

    public static void Initialise(NetworkInfoHandler handler)
    {
        networkInfoHandler = handler;
    }

    /// <summary>
    /// The callback is told whether the attempt failed: no connection within the network
    /// manager's GamesparksConnectionTimeout seconds.
    /// </summary>
    public static void AttemptConnectionToServer(Action<bool> callback)
    {
        connectionAttempt = Timing.RunCoroutine(ConnectToServer(callback));
    }

    public static void CancelAttemptConnectionToServer()
    {
        Timing.KillCoroutines(connectionAttempt);
        // Drops the service's pending answer; a connection already made stays.
        if (!IsOnline)
        {
            SignInService.Disconnect();
        }
    }

    public static void LogIn(string userName, string password, Action<bool> callback)
    {
        SignInService.LogIn(userName, password, userID => OnAccountResponse(userID, true, callback));
    }

    /// <summary>
    /// With logIn set, the player ends up logged in with the new account.
    /// </summary>
    public static void Register(string email, string userName, string password, bool logIn, Action<bool> callback)
    {
        SignInService.Register(email, userName, password, userID => OnAccountResponse(userID, logIn, callback));
    }

    public static void LogOut()
    {
        Timing.KillCoroutines(networkInfoRequest);
        LocalPlayerUserID = null;
    }

    private static IEnumerator<float> ConnectToServer(Action<bool> callback)
    {
        float timeout = SumoNetworkManager.Instance.GamesparksConnectionTimeout;
        float startTime = Time.unscaledTime;
        SignInService.Connect();
        while (!IsOnline && Time.unscaledTime - startTime < timeout)
        {
            yield return Timing.WaitForOneFrame;
        }

        if (!IsOnline)
        {
            SignInService.Disconnect();
            Debug.LogWarning("Authentication: timed out connecting to the sign-in service");
        }

        if (callback != null)
        {
            callback(!IsOnline);
        }
    }

    private static void OnAccountResponse(string userID, bool logIn, Action<bool> callback)
    {
        if (userID != null && logIn)
        {
            LocalPlayerUserID = userID;
            Debug.Log("Authentication: logged in as " + userID);

            Timing.KillCoroutines(networkInfoRequest);
            networkInfoRequest = Timing.RunCoroutine(RequestNetworkInfo());
        }

        if (callback != null)
        {
            callback(userID == null);
        }
    }

    /// <summary>
    /// Asks the handler once a second until it knows the player's address; the handler fetches it.
    /// </summary>
    private static IEnumerator<float> RequestNetworkInfo()
    {
        string externalIP;
        int networkPort;
        while (!networkInfoHandler(out externalIP, out networkPort))
        {
            yield return Timing.WaitForSeconds(1.0f);
        }

        Debug.LogFormat("Authentication: {0} plays from {1}:{2}", LocalPlayerUserID, externalIP, networkPort);
    }
}
