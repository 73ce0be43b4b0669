/*
 * Builds in code the data the game would load from asset files, and stores it in static properties
 * that stay null until Register runs. Register sets layer names and input actions, reads the
 * language file next to the app, registers audio, fills the skin and arena databases, and creates
 * the arena selector and network prefabs. ArenaScenes supplies the arena names and scene paths.
 * SetBank points a component field at a bank that AudioAssets registered under the same bank name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using AudioTool;
using Rewired;
using UnityEngine;
using UnityEngine.Networking;
using static Build;

/// <summary>
/// The game's assets, made in code where Unity would load asset files: layers, input actions,
/// language data, databases of skins and arenas, prefabs, and the audio resources. Art is blank
/// placeholders.
/// </summary>
public static class Assets
{
    public static CharacterSkinDatabase SkinDatabase { get; private set; }
    public static PlayableArenaDatabase ArenaDatabase { get; private set; }
    public static UIArenaSelector ArenaSelectorPrefab { get; private set; }
    public static PlayerInputSender PlayerInputSenderPrefab { get; private set; }
    public static NetworkClock NetworkClockPrefab { get; private set; }
    public static NetworkGameManager NetworkGameManagerPrefab { get; private set; }

    public static void Register()
    {
        LayerMask.SetLayerName(0, "Default");
        LayerMask.SetLayerName(8, "Arena Triggers");
        // Each public static field of InputActions becomes an action, with its value as the id and
        // its name as the action name. The value is unboxed to int, so a field of any other type
        // throws InvalidCastException.
        foreach (FieldInfo action in typeof(InputActions).GetFields(BindingFlags.Public | BindingFlags.Static))
        {
            ReInput.mapping.AddAction((int) action.GetValue(null), action.Name);
        }

        // ReadAllText throws if Resources/I2Languages.txt is missing under the app's base
        // directory.
        string languages = Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.txt");
        Resources.Register("I2Languages", new TextAsset(File.ReadAllText(languages)) { name = "I2Languages" });
        AudioAssets.Register();

        SkinDatabase = ScriptableObject.CreateInstance<CharacterSkinDatabase>();
        SkinDatabase.CharacterSkins = new List<CharacterSkin>
        {
            Skin("Yokozuna"),
            Skin("Heavy", s => { s.OverrideMass = true; s.Mass = 2; s.OverrideColliderRadius = true; s.ColliderRadius = 0.7f; }),
            Skin("Swift", s => { s.OverrideMovementForce = true; s.MovementForce = 30; s.OverrideChargeForce = true; s.ChargeForce = AnimationCurve.Linear(0, 5, 1, 25); }),
            Skin("Golden", s => s.IsLocked = true),
        };

        ArenaDatabase = ScriptableObject.CreateInstance<PlayableArenaDatabase>();
        ArenaDatabase.PlayableArenas = new List<PlayableArena>();
        foreach (string arena in ArenaScenes.Names)
        {
            // The four scene arenas are unlocked, each with the same path that its scene builder
            // was registered under.
            ArenaDatabase.PlayableArenas.Add(Arena(arena, ArenaScenes.Path(arena), false));
        }

        // Volcano is locked and has a null scene path, so it has no scene.
        ArenaDatabase.PlayableArenas.Add(Arena("Volcano", null, true));

        var selector = Prefab("ArenaSelector");
        var interactive = Button(selector.transform, "ArenaTile", null, 0, 0, 300, 200);
        var preview = Image(interactive.transform, "ArenaPreview", 0, 20, 200, 120);
        var name = Label(interactive.transform, "NameText", string.Empty, 0, -70);
        ArenaSelectorPrefab = interactive.gameObject.AddComponent<UIArenaSelector>()
            .Set("interactiveObject", interactive).Set("previewImage", preview).Set("nameText", name);

        // The input sender and the game manager get local player authority; the clock does not.
        PlayerInputSenderPrefab = NetworkPrefab("PlayerInputSender", true).AddComponent<PlayerInputSender>();
        NetworkClockPrefab = NetworkPrefab("NetworkClock", false).AddComponent<NetworkClock>();
        NetworkGameManagerPrefab = NetworkPrefab("NetworkGameManager", true).AddComponent<NetworkGameManager>();
    }

    public static GameObject Prefab(string name)
    {
        return GameObject.CreatePrefab(name);
    }

    /// <summary>A networked prefab; a client-driven one has local player authority.</summary>
    public static GameObject NetworkPrefab(string name, bool localPlayerAuthority)
    {
        GameObject prefab = Prefab(name);
        prefab.AddComponent<NetworkIdentity>().localPlayerAuthority = localPlayerAuthority;
        return prefab;
    }

    public static Sprite Placeholder(string name, int width = 100, int height = 100)
    {
        // The sprite uses a blank texture with its pivot at the centre.
        var sprite = Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    /// <summary>Points an audio bank field of a component at a bank and its default event.</summary>
    public static void SetBank(object owner, string field, string bank, string audioEvent)
    {
        var bankField = new AudioBankField();
        // The bank is loaded from AudioBanksFolder plus the bank name, the same path that
        // AudioAssets.Bank registers it under.
        bankField.Set("audioBankAsset", Resources.Load<ScriptableObject>(AudioManager.AudioBanksFolder + "/" + bank))
            .Set("defaultAudioEventName", audioEvent);
        owner.Set(field, bankField);
    }

    /// <summary>The UI sound that a cursor button plays on submit.</summary>
    public static void AddSubmitSound(UIInteractiveObject interactive)
    {
        var emitter = interactive.gameObject.AddComponent<UIInteractiveObjectAudioEmitter>()
            .Set("interactiveObject", interactive).Set("eventToPlayOn", UIInteractiveObjectEvent.Submit);
        SetBank(emitter, "AudioBankField", "UI", "Submit");
    }

    private static CharacterSkin Skin(string name, Action<CharacterSkin> configure = null)
    {
        var skin = ScriptableObject.CreateInstance<CharacterSkin>();
        // The name is used for both the object name and SkinName. The configure callback is
        // optional and runs last, so it can override the default portraits.
        skin.name = skin.SkinName = name;
        skin.UnlockedPortrait = Placeholder(name + "Portrait");
        skin.LockedPortrait = Placeholder("LockedPortrait");
        configure?.Invoke(skin);
        return skin;
    }

    private static PlayableArena Arena(string name, string path, bool locked)
    {
        var arena = ScriptableObject.CreateInstance<PlayableArena>();
        arena.name = arena.ArenaName = name;
        arena.Scene = new UnityScene { Path = path };
        arena.IsLocked = locked;
        arena.UnlockedPreview = Placeholder(name + "Preview");
        arena.LockedPreview = Placeholder("LockedPreview");
        return arena;
    }
}
