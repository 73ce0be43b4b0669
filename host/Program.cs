using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: plays the part of the Unity player. It registers the game's assets and scene
/// builders, loads the boot scene and then the main menu, and runs frames while it reads the
/// script (a file named on the command line, or standard input).
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string prefs = Environment.GetEnvironmentVariable("SUMO_PREFS");
        if (!string.IsNullOrEmpty(prefs))
        {
            PlayerPrefs.FilePath = prefs;
        }

        TextReader script = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
        Start();
        new ScriptRunner(Console.Out).Run(script);
        return 0;
    }

    /// <summary>Registers the assets and scenes, then loads the boot scene and the main menu.</summary>
    public static void Start()
    {
        Assets.Register();
        Scenes.Register();
        SceneManager.LoadScene(Scenes.Boot);
        Engine.RunFrame();
        SceneManager.LoadScene(Scenes.MainMenu);
        Engine.RunFrame();
    }
}
