using AudioTool;
using UnityEngine;

/// <summary>
/// Plays the menu music: an audio bank event played through the audio pool.
/// </summary>
public class GameMusic : Singleton<GameMusic>
{
    /// <summary>
    /// The "Music" bank with its default event "MenuMusic", a looping track.
    /// </summary>
    [SerializeField] private AudioBankField menuMusic = new AudioBankField();

    private AudioEvent playingMusic;

    /// <summary>
    /// Starts the menu music unless it is already playing.
    /// </summary>
    public static void PlayBackgroundMusic()
    {
        GameMusic instance = Instance;
        if (instance.playingMusic == null || !instance.playingMusic.Track.IsPlaying())
        {
            instance.playingMusic = instance.menuMusic.PlayDefaultEvent();
        }
    }

    public static void StopBackgroundMusic()
    {
        GameMusic instance = Instance;
        if (instance.playingMusic != null)
        {
            instance.playingMusic.Stop();
            instance.playingMusic = null;
        }
    }
}
