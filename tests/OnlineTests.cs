/*
 * Drives the built game through HostRun with input scripts (point, press, type, wait, screen) and
 * splits the output on each "--- screen" marker. Index 0 holds everything before the first screen
 * dump, and index k holds dump k plus whatever follows it. An optional name–value pair is passed
 * to the run, such as SUMO_SIGNIN_REFUSE to make sign-in refuse.
 */
using Xunit;

/// <summary>
/// Job 13 (going online) through the start, then the sign-in rules: a refused connection fails, a
/// cancelled attempt is aborted, empty login fields do nothing.
/// </summary>
public class OnlineTests
{
    [Fact]
    public void AGamepadPlayerGoesOnlineAndLogsP1InAndThePanelCloses()
    {
        string[] screens = HostRun.Run(HostRun.Script("online.txt")).Split("--- screen");
        Assert.Contains("UsernameInputField [button] [selected]", screens[1]);
        Assert.Contains("Cancel [button] [selected]", screens[2]);
        Assert.Contains("PasswordInputFieldText \"**\"", screens[3]);
        Assert.Contains("PasswordInputFieldText \"p2\"", screens[4]);
        Assert.Contains("LoginP1 [button] [selected]", screens[5]);
        Assert.Contains("Authentication: logged in as P1", screens[5]);
        Assert.DoesNotContain("Cancel", screens[6]);
    }

    [Fact]
    public void ARefusedConnectionFailsAfterTheTimeout()
    {
        // The first dump after 9 waits still shows CONNECTING; by 11 the timeout has been logged,
        // and the panel stays open without a login.
        string output = HostRun.Run("point 0 GoOnline\npress 0 Submit\nwait 9\nscreen\nwait 2\nscreen\n", ("SUMO_SIGNIN_REFUSE", "1"));
        string[] screens = output.Split("--- screen");
        Assert.Contains("CONNECTING...", screens[1]);
        Assert.Contains("timed out connecting to the sign-in service", output);
        Assert.Contains("Cancel [button]", screens[2]);
        Assert.DoesNotContain("LoginP1", screens[2]);
    }

    [Fact]
    public void CancellingClosesThePanelAndAbortsTheAttempt()
    {
        // The second Submit lands on the selected Cancel, and waiting 11 still logs no timeout.
        string output = HostRun.Run("point 0 GoOnline\npress 0 Submit\npress 0 Submit\nwait 11\nscreen\n", ("SUMO_SIGNIN_REFUSE", "1"));
        Assert.DoesNotContain("Cancel", output.Split("--- screen")[1]);
        Assert.DoesNotContain("timed out", output);
    }

    [Fact]
    public void EmptyLoginFieldsDoNothing()
    {
        string output = HostRun.Run("type UsernameInputField P1\npoint 0 LoginButton\npress 0 Submit\nwait 1\nscreen\n"
            + "type PasswordInputField p1\npress 0 Submit\nwait 1\n");
        // Dump 0 covers the username-only attempt, so only the later attempt, made after the
        // password is typed, can show the error.
        string[] screens = output.Split("--- screen");
        Assert.DoesNotContain("Error logging in!", screens[0]);
        Assert.Contains("Error logging in!", screens[1]);
    }
}
