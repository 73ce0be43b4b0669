/*
 * Asset that holds the list of arenas and picks a random playable one.
 */
using System.Collections.Generic;
using FullInspector;
using UnityEngine;

[CreateAssetMenu(menuName = "Circle of Sumo/Arenas/Playable Arena Database", fileName = "PlayableArenaDatabase")]
public class PlayableArenaDatabase : BaseScriptableObject
{
    public List<PlayableArena> PlayableArenas;

    public string FolderPath
    {
        get { return "/Resources/PlayableArenas/"; }
    }

    public PlayableArena GetRandomArena()
    {
        PlayableArena arena = null;

        // Draws again until the pick is non-null, unlocked and has a scene, so the list must hold
        // at least one such arena.
        while (arena == null || arena.IsLocked || !arena.Scene.HasValue)
        {
            arena = PlayableArenas[Random.Range(0, PlayableArenas.Count)];
        }

        return arena;
    }
}
