/*
 * Asset describing one arena: its display name, its scene and two preview sprites, with Preview
 * choosing the locked or unlocked sprite from IsLocked.
 */
using FullInspector;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "Circle of Sumo/Arenas/Playable Arena")]
public class PlayableArena : ScriptableObject
{
    public string ArenaName;
    public UnityScene Scene;
    [FormerlySerializedAs("Preview")]
    public Sprite UnlockedPreview;
    public Sprite LockedPreview;
    public bool IsLocked;

    public Sprite Preview
    {
        get { return IsLocked ? LockedPreview : UnlockedPreview; }
    }
}
