using System.Collections.Generic;
using MovementEffects;
using SignIn;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 13 (going online) through the start, then the sign-in rules: a wrong password fails, a
/// cancelled attempt never connects, a refused connection fails, empty login fields do nothing.
/// </summary>
[Collection("Engine")]
public class OnlineTests
{
    [Fact]
    public void GoingOnlineRegistersAndLogsP1InAndClosesThePanel()
    {
        string[] screens = HostRun.Run(HostRun.Script("online.txt")).Split("--- screen");
        Assert.Contains("LoginP1 [button]", screens[2]);
        Assert.Contains("Authentication: logged in as P1", screens[2]);
        Assert.DoesNotContain("Cancel", screens[3]);
    }

    [Fact]
    public void AWrongPasswordFails()
    {
        Connect();
        var failures = new List<bool>();
        Authentication.Register("ann@test.example", "Ann", "secret", false, failures.Add);
        Engine.RunSeconds(1);
        Authentication.LogIn("Ann", "wrong", failures.Add);
        Engine.RunSeconds(1);
        Authentication.LogIn("Ann", "secret", failures.Add);
        Engine.RunSeconds(1);
        Assert.Equal(new[] { false, true, false }, failures);
        Assert.Equal("Ann", Authentication.LocalPlayerUserID);
        Authentication.LogOut();
    }

    [Fact]
    public void ACancelledAttemptNeverConnects()
    {
        Connect();
        SignInService.Disconnect();
        new GameObject("NetworkManager").AddComponent<SumoNetworkManager>();
        bool called = false;
        Authentication.AttemptConnectionToServer(failed => called = true);
        Engine.RunFrame();
        Authentication.CancelAttemptConnectionToServer();
        Engine.RunSeconds(2);
        Assert.False(Authentication.IsOnline);
        Assert.False(called);
    }

    [Fact]
    public void ARefusedConnectionFailsAfterTheTimeout()
    {
        string output = HostRun.Run("press system Submit\nwait 9\nscreen\nwait 2\nscreen\n", ("SUMO_SIGNIN_REFUSE", "1"));
        string[] screens = output.Split("--- screen");
        Assert.Contains("CONNECTING...", screens[1]);
        Assert.Contains("timed out connecting to the sign-in service", output);
        Assert.Contains("Cancel [button]", screens[2]);
        Assert.DoesNotContain("LoginP1", screens[2]);
    }

    [Fact]
    public void EmptyLoginFieldsDoNothing()
    {
        string output = HostRun.Run("type UsernameInputField P1\npoint 0 LoginButton\npress 0 Submit\nwait 1\nscreen\n"
            + "type PasswordInputField p1\npress 0 Submit\nwait 1\n");
        string[] screens = output.Split("--- screen");
        Assert.DoesNotContain("Error logging in!", screens[0]);
        Assert.Contains("Error logging in!", screens[1]);
    }

    /// <summary>A fresh engine with the sign-in service connected.</summary>
    private static void Connect()
    {
        Engine.Reset();
        SignInService.Connect();
        Engine.RunSeconds(1);
    }
}
