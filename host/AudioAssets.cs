using System;
using System.Collections.Generic;
using AudioTool;
using UnityEngine;

/// <summary>
/// The audio library's Resources, as its asset files would hold them: the pool with its player
/// prefabs, the clip settings database, the audio layers and the banks, with blank clips.
/// SUMO_LOG_AUDIO=1 turns on AudioPool.LogPlay, which logs every play as "Play CLIP".
/// </summary>
public static class AudioAssets
{
    public static void Register()
    {
        AudioPool.LogPlay = Environment.GetEnvironmentVariable("SUMO_LOG_AUDIO") == "1";

        AudioClipPlayer oneShot = Player("AudioClipPlayer", false);
        AudioClipPlayer loop = Player("AudioClipPlayerLoop", true);
        var pool = GameObject.CreatePrefab("AudioPool").AddComponent<AudioPool>();
        pool.Set("pools", new List<AudioPoolData> { new AudioPoolData { Prefab = oneShot, PreloadCount = 10 }, new AudioPoolData { Prefab = loop, PreloadCount = 2 } });
        Resources.Register(AudioManager.AudioPoolFolder + "/AudioPool", pool);

        Resources.Register(AudioManager.ResourcesSubFolder + "/AudioClipSettingsDatabase", ScriptableObject.CreateInstance<AudioClipSettingsDatabase>());
        var layers = ScriptableObject.CreateInstance<AudioLayers>();
        layers.SetLayerAt(1, "Fighter");
        Resources.Register(AudioManager.ResourcesSubFolder + "/AudioLayers", layers);

        Bank("Music", Event("MenuMusic", loop, 60));
        Bank("UI", Event("Submit", oneShot, 0.3f));
        Bank("Footsteps", Event("Step", oneShot, 0.15f));
        Bank("Railway", Event("PlatformRotation", loop, 1), Event("TrainWhistle", oneShot, 1.5f), Event("TrainMovement", oneShot, 4));
        Bank("Collision", Event("Bump", oneShot, 0.25f));
    }

    /// <summary>
    /// A player prefab: Awake never runs on a prefab, so its cached AudioSource and settings
    /// wrapper are set as the editor serializes them. A looping one fades out over a quarter of
    /// its clip when stopped with fade; a one-shot one pauses with the game.
    /// </summary>
    private static AudioClipPlayer Player(string name, bool loop)
    {
        GameObject prefab = GameObject.CreatePrefab(name);
        var source = prefab.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.loop = loop;
        var player = prefab.AddComponent<AudioClipPlayer>().Set("audioSource", source).Set("pauseWithGame", !loop);
        player.Set("audioSourceSettings", new AudioClipPlayer.AudioSourceProps(player));
        player.FadeOutScale = loop ? 0.25f : 0f;
        Resources.Register(AudioManager.AudioPoolPrefabsFolder + "/" + name, player);
        return player;
    }

    private static AudioEvent Event(string name, AudioClipPlayer prefab, float seconds)
    {
        var audioEvent = new SimpleAudioEvent { EventName = name };
        audioEvent.AudioTrack.Prefab = prefab;
        audioEvent.AudioTrack.AudioClip = AudioClip.Create(name, Mathf.RoundToInt(seconds * 44100), 1, 44100, false);
        return audioEvent;
    }

    private static void Bank(string name, params AudioEvent[] events)
    {
        var bank = ScriptableObject.CreateInstance<AudioBank<AudioEvent>>();
        bank.name = name;
        bank.AudioEvents.AddRange(events);
        Resources.Register(AudioManager.AudioBanksFolder + "/" + name, bank);
    }
}
