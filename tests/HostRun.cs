using System;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.IO;
using Xunit;

// In-process tests share the engine's and the game's static state, so they never run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the start (host/) in a child process on a script, the way a user runs it, and returns
/// what it printed. Each run gets its own PlayerPrefs file and seed 1 (so that its random draws
/// repeat, and the arenas drawn for the empty slots let StartMatch begin on the plain ring) unless
/// the caller names them.
/// </summary>
public static class HostRun
{
    // Script openings the tests share: close the connection panel and pass the logo; open the
    // player selection; from the main screen, join players 1 and 2 (on gamepad 1) and confirm; then
    // both pick the plain ring and start (on the plain ring, with seed 1).
    public const string ToMainMenu = "point 0 Cancel\npress 0 Submit\npoint 0 Logo\npress 0 Submit\nwait 0.5\n";
    public const string ToPlayerSelection = ToMainMenu + "point 0 Play\npress 0 Submit\nwait 0.5\n";
    public const string JoinTwoPlayers = "connect 1\npoint 0 Play\npress 0 Submit\nwait 0.5\npoint 0 Skin1\npress 0 Submit\n"
        + "point 1 Skin2\npress 1 Submit\npoint 0 ConfirmPlayers\npress 0 Submit\nwait 0.5\n";
    public const string StartMatch = ToMainMenu + JoinTwoPlayers
        + "point 0 Dohyo\npress 0 Submit\npoint 1 Dohyo\npress 1 Submit\npoint 0 ConfirmArenas\npress 0 Submit\n";

    /// <summary>A script of host/scripts, found from this source file.</summary>
    public static string Script(string name, [CallerFilePath] string testFile = "")
    {
        return File.ReadAllText(Path.Combine(Path.GetDirectoryName(testFile), "..", "host", "scripts", name));
    }

    public static string Run(string script, params (string Name, string Value)[] environment)
    {
        string hostDll = Path.Combine(AppContext.BaseDirectory, "Host.dll");
        var info = new ProcessStartInfo("dotnet", "exec \"" + hostDll + "\"")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        info.Environment["SUMO_PREFS"] = Path.Combine(Path.GetTempPath(), "sumo-" + Guid.NewGuid().ToString("N") + ".prefs");
        info.Environment["SUMO_SEED"] = "1";
        foreach (var (name, value) in environment)
        {
            info.Environment[name] = value;
        }

        using (var process = Process.Start(info))
        {
            var error = process.StandardError.ReadToEndAsync();
            process.StandardInput.Write(script);
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            Assert.True(process.WaitForExit(180000), "host did not end");
            return output + error.Result;
        }
    }
}
