using System;
using System.Collections.Generic;
using System.Reflection;
using AudioTool;
using UnityEngine;

/// <summary>
/// The audio library's Resources, as its asset files would hold them: the pool with its player
/// prefabs (the footsteps' one with pitch values), the clip settings database (an emission limit on
/// the collision bump), the audio layers and the banks, with blank clips.
/// SUMO_LOG_AUDIO=1 turns on AudioPool.LogPlay, which logs every play as "Play CLIP".
/// </summary>
public static class AudioAssets
{
    public static void Register()
    {
        AudioPool.LogPlay = Environment.GetEnvironmentVariable("SUMO_LOG_AUDIO") == "1";

        AudioClipPlayer oneShot = Player("AudioClipPlayer", false);
        AudioClipPlayer loop = Player("AudioClipPlayerLoop", true);
        AudioClipPlayer footstep = Player("AudioClipPlayerFootstep", false);
        footstep.PitchValues = footstep.gameObject.AddComponent<PitchValues>().Set("pitchValues", new List<float> { 0.95f, 1.05f });
        footstep.PitchValues.Mode = PitchValues.PitchMode.Values;
        var pool = GameObject.CreatePrefab("AudioPool").AddComponent<AudioPool>();
        pool.Set("pools", new List<AudioPoolData>
        {
            new AudioPoolData { Prefab = oneShot, PreloadCount = 10 },
            new AudioPoolData { Prefab = loop, PreloadCount = 2 },
            new AudioPoolData { Prefab = footstep, PreloadCount = 4 },
        });
        Resources.Register(AudioManager.AudioPoolFolder + "/AudioPool", pool);

        var database = ScriptableObject.CreateInstance<AudioClipSettingsDatabase>();
        Resources.Register(AudioManager.ResourcesSubFolder + "/AudioClipSettingsDatabase", database);
        var layers = ScriptableObject.CreateInstance<AudioLayers>();
        layers.SetLayerAt(1, "Fighter");
        Resources.Register(AudioManager.ResourcesSubFolder + "/AudioLayers", layers);

        SimpleAudioEvent bump = Event("Bump", oneShot, 0.25f);
        // Both fighters of a collision play it; once a tenth of a second is enough.
        AddSettings(database, bump.AudioTrack.AudioClip, new AudioClipSettings { EmissionLimit = AudioEmissionLimit.PerSeconds, EmissionLimitSecondsInterval = 0.1f });
        Bank("Music", Event("MenuMusic", loop, 60));
        Bank("UI", Event("Submit", oneShot, 0.3f));
        Bank("Footsteps", Event("Step", footstep, 0.15f));
        Bank("Railway", Event("PlatformRotation", loop, 1), Event("TrainWhistle", oneShot, 1.5f), Event("TrainMovement", oneShot, 4));
        Bank("Collision", bump);
    }

    /// <summary>
    /// An entry of the clip settings database, as the editor writes it (AddSettings refuses in
    /// play mode).
    /// </summary>
    public static void AddSettings(AudioClipSettingsDatabase database, AudioClip clip, AudioClipSettings settings)
    {
        var entries = (System.Collections.IList) typeof(AudioClipSettingsDatabase).GetField("entries", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(database);
        object entry = Activator.CreateInstance(typeof(AudioClipSettingsDatabase).GetNestedType("Entry", BindingFlags.NonPublic));
        entries.Add(entry.Set("AudioClip", clip).Set("Settings", settings));
    }

    /// <summary>
    /// A player prefab: Awake never runs on a prefab, so its cached AudioSource and settings
    /// wrapper are set as the editor serializes them. A looping one fades out over a quarter of
    /// its clip when stopped with fade; every one pauses with the game.
    /// </summary>
    private static AudioClipPlayer Player(string name, bool loop)
    {
        GameObject prefab = GameObject.CreatePrefab(name);
        var source = prefab.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.loop = loop;
        var player = prefab.AddComponent<AudioClipPlayer>().Set("audioSource", source).Set("pauseWithGame", true);
        player.Set("audioSourceSettings", new AudioClipPlayer.AudioSourceProps(player));
        player.FadeOutScale = loop ? 0.25f : 0f;
        Resources.Register(AudioManager.AudioPoolPrefabsFolder + "/" + name, player);
        return player;
    }

    private static SimpleAudioEvent Event(string name, AudioClipPlayer prefab, float seconds)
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
