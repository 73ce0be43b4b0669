using System;
using System.Linq;
using Rewired;
using UnityEngine;

/// <summary>
/// The player's options, saved in PlayerPrefs. Current holds the options being edited; Apply makes
/// them take effect and saves them.
/// </summary>
public class GameOptions
{
    private const string PlayerInputSourceKey = "PlayerInputSource";

    /// <summary>
    /// One index into PlayerInputSource.AvailableSources per player slot.
    /// </summary>
    public int[] PlayersInputSourceIndices = new int[PlayerInputSource.PlayersCount];

    private static GameOptions applied;

    public static event Action GameOptionsChanged;

    public static GameOptions Current { get; private set; }

    /// <summary>
    /// Whether Current differs from the options last applied.
    /// </summary>
    public static bool WereModified
    {
        get { return !Current.PlayersInputSourceIndices.SequenceEqual(applied.PlayersInputSourceIndices); }
    }

    /// <summary>
    /// Reads the saved options, where player slot i defaults to source i, and applies them.
    /// </summary>
    public static void Load()
    {
        Current = new GameOptions();
        for (int i = 0; i < PlayerInputSource.PlayersCount; i++)
        {
            Current.PlayersInputSourceIndices[i] = PlayerPrefs.GetInt(PlayerInputSourceKey + i, i);
        }

        Apply();
    }

    /// <summary>
    /// Gives each Rewired player the controllers of its input source, saves the options and tells
    /// the listeners.
    /// </summary>
    public static void Apply()
    {
        for (int i = 0; i < PlayerInputSource.PlayersCount; i++)
        {
            int sourceIndex = Current.PlayersInputSourceIndices[i];
            PlayerInputSource.AvailableSources[sourceIndex].AssignTo(ReInput.players.GetPlayer(i));
            PlayerPrefs.SetInt(PlayerInputSourceKey + i, sourceIndex);
        }

        PlayerPrefs.Save();
        // A copy, since Current is edited in place.
        applied = new GameOptions {PlayersInputSourceIndices = (int[]) Current.PlayersInputSourceIndices.Clone()};

        if (GameOptionsChanged != null)
        {
            GameOptionsChanged();
        }
    }
}
