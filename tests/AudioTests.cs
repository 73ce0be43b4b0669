/*
 * Runs the game's start once in a host process to check the submit sound, then drives the audio
 * library in-process. Each other test first calls Start, which resets the engine and the
 * AudioManager's static state and registers the start's audio assets. The test then builds blank
 * clips, events and pool prefabs with the helpers at the end, advances time with Engine.RunSeconds
 * or RunFrame, and asserts on the AudioSource and AudioClipPlayer objects found in the scene. The
 * helpers find sources by clip, and Clip makes a new clip on each call. So a test that must tell
 * plays apart gives each play its own clip.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AudioTool;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 14 (audio) through the start, then the audio library's rules in-process, on the pool,
/// player prefabs, banks and clip settings that the start registers (AudioAssets) and blank clips.
/// </summary>
[Collection("Engine")]
public class AudioTests
{
    [Fact]
    public void NavigationAndCursorButtonsPlayTheSubmitSound()
    {
        // The asserts rely on the run's output holding a "Play Submit" line after each press, with
        // the pair SUMO_LOG_AUDIO=1 passed to the run.
        string output = HostRun.Run("wait 1\npoint 0 Cancel\npress 0 Submit\nwait 1\npoint 0 Logo\npress 0 Submit\nwait 1\n", ("SUMO_LOG_AUDIO", "1"));
        int cancel = output.IndexOf("point 0 Cancel"), logo = output.IndexOf("point 0 Logo");
        // IndexOf gives -1 when no line is found, and -1 falls outside the range. So the first
        // "Play Submit" after the Cancel pointing must lie before the Logo pointing, which shows
        // the Cancel press played its own sound.
        Assert.InRange(output.IndexOf("Play Submit", cancel), cancel, logo);
        Assert.True(output.IndexOf("Play Submit", logo) > logo, output);
    }

    [Fact]
    public void LoopStopsAfterTheMuteFadeOrFadesOutOverItsFadeOutScale()
    {
        Start();
        SimpleAudioEvent cut = Event(Clip(1), true), faded = Event(Clip(1), true);
        cut.Play(Vector3.zero);
        faded.Play(Vector3.zero);
        Engine.RunSeconds(0.5f);
        // Plain Stop must end the loop within the next 0.15 s. Stop(true) must still be playing
        // then, at a volume between 0.2 and 0.6, and silent by 0.35 s.
        cut.Stop();
        faded.Stop(true);
        Engine.RunSeconds(0.15f);
        Assert.False(cut.Track.IsPlaying());
        Assert.True(faded.Track.IsPlaying());
        Assert.InRange(Source(faded).volume, 0.2f, 0.6f);
        Engine.RunSeconds(0.2f);
        Assert.False(faded.Track.IsPlaying());
    }

    [Fact]
    public void PlayersHoldWhileTheGameIsPausedAndGoOnAfter()
    {
        Start();
        SimpleAudioEvent sound = Event(Clip(2), false), loop = BankEvent("Railway", "PlatformRotation");
        sound.Play(Vector3.zero);
        loop.Play(Vector3.zero);
        Engine.RunSeconds(0.5f);
        Time.timeScale = 0;
        // Times are read only after 0.2 s of pause, so the equality checks cover just the paused
        // stretch that follows.
        Engine.RunSeconds(0.2f);
        float soundTime = Source(sound).time, loopTime = Source(loop).time;
        Engine.RunSeconds(0.5f);
        Assert.Equal(soundTime, Source(sound).time);
        Assert.Equal(loopTime, Source(loop).time);
        Time.timeScale = 1;
        Engine.RunSeconds(0.1f);
        Assert.True(Source(sound).time > soundTime);
        Assert.True(Source(loop).time > loopTime);
    }

    [Fact]
    public void TheCollisionBumpPlaysOnceATenthOfASecond()
    {
        Start();
        SimpleAudioEvent bump = BankEvent("Collision", "Bump");
        bump.Play(Vector3.zero);
        bump.Play(Vector3.zero);
        // Two plays in the same frame must yield one source for the bump clip. After 0.15 s, more
        // than a tenth of a second, a third play must add a second source.
        Assert.Single(Sources(bump.AudioTrack.AudioClip));
        Engine.RunSeconds(0.15f);
        bump.Play(Vector3.zero);
        Assert.Equal(2, Sources(bump.AudioTrack.AudioClip).Length);
    }

    [Fact]
    public void InstancesOfOneClipShareTheVolumeUpToTheCeiling()
    {
        var averages = new AudioClipSettings.VolumeAverageValues();
        // One entry in VolumeAverageValuesByChannel matches the one-channel clips that Clip makes.
        // Its two averages of 1 go with the 1 s clip and the 0.5 s SamplesInterval.
        averages.AllocateArray(2);
        averages.SetValue(0, 1);
        averages.SetValue(1, 1);
        AudioClip clip = Start(new AudioClipSettings { DistributeVolume = true, SamplesInterval = 0.5f, VolumeAverageValuesByChannel = new[] { averages } });
        SimpleAudioEvent first = Event(clip, false), second = Event(clip, false);
        first.Play(Vector3.zero);
        second.Play(Vector3.zero);
        Engine.RunSeconds(0.1f);
        // With DistributeVolume on, two instances of a clip averaging 1 are expected at 0.5 each.
        // After one stops, the survivor must be back at 1 within 0.25 s.
        Assert.All(Sources(clip), s => Assert.Equal(0.5f, s.volume, 3));
        first.Stop();
        Engine.RunSeconds(0.25f);
        Assert.Equal(1f, Sources(clip).Single().volume, 3);
    }

    [Fact]
    public void FootstepPitchesGoRoundInOrder()
    {
        Start();
        SimpleAudioEvent step = BankEvent("Footsteps", "Step");
        var pitches = new List<float>();
        for (int i = 0; i < 3; i++)
        {
            step.Play(Vector3.zero);
            // Source demands exactly one source with the step clip at each read. So by 0.3 s after
            // a play, that play must have released or reused its source.
            pitches.Add(Source(step).pitch);
            Engine.RunSeconds(0.3f);
        }

        // Three plays wrapping back to 0.95 show the pitches cycling in a fixed order, not picked
        // at random.
        Assert.Equal(new[] { 0.95f, 1.05f, 0.95f }, pitches);
    }

    [Fact]
    public void DelayedPlayCountsDownOnItsClockAndAsksBeforePlaying()
    {
        AudioClip scaled = Start(), unscaled = Clip(2), refused = Clip(2);
        AudioClipPlayer prefab = Prefab(false);
        // The second argument marks which delays count on unscaled time. With timeScale at 0 for 1
        // s, only the unscaled clip may start. The refused clip's callback returns false, so it
        // never plays. The scaled 0.5 s delay must then still be pending after 0.4 s of normal
        // time and done by 0.6 s.
        AudioManager.PlayAudioDelayed(0.5f, false, prefab, scaled, Vector3.zero, null);
        AudioManager.PlayAudioDelayed(0.5f, true, prefab, unscaled, Vector3.zero, null);
        AudioManager.PlayAudioDelayed(0.5f, true, prefab, refused, Vector3.zero, () => false);
        Time.timeScale = 0;
        Engine.RunSeconds(1);
        Assert.Empty(Sources(scaled));
        Assert.Single(Sources(unscaled));
        Assert.Empty(Sources(refused));
        Time.timeScale = 1;
        Engine.RunSeconds(0.4f);
        Assert.Empty(Sources(scaled));
        Engine.RunSeconds(0.2f);
        Assert.Single(Sources(scaled));
    }

    [Fact]
    public void ARestartedPlayerPlaysOnAndADisabledOneReportsItOnlyForThatPlayback()
    {
        Start();
        SimpleAudioEvent sound = Event(Clip(1), false);
        sound.Play(Vector3.zero);
        Engine.RunSeconds(0.1f);
        AudioClipPlayer player = Player(sound);
        player.Play();
        Engine.RunSeconds(0.1f);
        // Calling Play on a player that is already playing must leave it active and started.
        Assert.True(player.IsActive && player.IsPlaybackStarted);
        player.gameObject.SetActive(false);
        Engine.RunSeconds(0.1f);
        sound.Play(Vector3.zero);
        Assert.Same(player, Player(sound));
        bool? disabledWhilePlaying = null;
        player.PlaybackEnded += (p, disabled) => disabledWhilePlaying = disabled;
        Engine.RunSeconds(1.2f);
        // xUnit's Assert.False on a bool? also fails on null, so PlaybackEnded must fire within
        // the 1.2 s, longer than the 1 s clip. For that new playback, it must report disabled as
        // false even though the player was disabled during the earlier one.
        Assert.False(disabledWhilePlaying);
    }

    [Fact]
    public void AFadeStartedWhenAnotherEndsRunsAndAFadeSplitAcrossTracksEndsOnTime()
    {
        AudioClip clip = Start();
        var handler = AudioManager.AudioHandler.Get(new GameObject("Owner").AddComponent<Owner>());
        handler.Play(Prefab(false), clip, Vector3.zero);
        Engine.RunSeconds(0.1f);
        bool fadedIn = false;
        // A FadeIn started from the FadeOut's completion callback must run to its end within 0.5 s
        // and leave the one source at full volume.
        handler.FadeOut(0.1f, h => h.FadeIn(0.1f, ended => fadedIn = true));
        Engine.RunSeconds(0.5f);
        Assert.True(fadedIn);
        Assert.Equal(1f, Sources(clip).Single().volume, 3);
        // Index 2 is the last of three pieces. It must end at volume 1 and last 1 s, which is what
        // remains of a 5 s fade after two 2 s clip lengths.
        var last = AudioManagerUtilities.FadeData.GetFadeDataAccrossTracks(Clip(2), 0, 1, 5, 3)[2];
        Assert.Equal(1f, last.EndVolume, 3);
        Assert.Equal(1f, last.FadeTime, 3);
    }

    [Fact]
    public void AGoneOwnersPlayerStopsReportingAndNullTracksOrDisabledPrefabsPlayNothing()
    {
        Start();
        AudioClip shortClip = Clip(0.5f), longClip = Clip(2);
        var owner = new GameObject("Owner").AddComponent<Owner>();
        var handler = AudioManager.AudioHandler.Get(owner);
        handler.Play(Prefab(false), shortClip, Vector3.zero);
        Object.Destroy(owner.gameObject);
        // The frame lets the Destroy take effect before OnOwnerDestroyed is called by hand. The
        // handler is then expected to be handed out again to the next owner.
        Engine.RunFrame();
        handler.OnOwnerDestroyed();
        Assert.Same(handler, AudioManager.AudioHandler.Get(new GameObject("Next").AddComponent<Owner>()));
        int ended = 0;
        handler.PlaybackEnded += h => ended++;
        handler.Play(Prefab(false), longClip, Vector3.zero);
        Engine.RunSeconds(1);
        Assert.Empty(Sources(shortClip));
        // The 0.5 s clip would have finished inside the 1 s run, and the 2 s clip cannot have. So
        // ended staying at 0 and no source keeping the short clip show that nothing from the old
        // owner's playback reached the new subscriber.
        Assert.Equal(0, ended);

        // Passes only if Update on an event without a track throws nothing.
        new SimpleAudioEvent { AudioTrack = null }.Update();

        // The loop pool preloads two players; with both in use, a disabled prefab gives a third.
        SimpleAudioEvent first = Event(Clip(1), true), second = Event(Clip(1), true), third = Event(Clip(1), true);
        first.Play(Vector3.zero);
        second.Play(Vector3.zero);
        Prefab(true).enabled = false;
        try
        {
            // Wait returns false after 5 s, so a play that never returns fails the test instead of
            // hanging it.
            Assert.True(System.Threading.Tasks.Task.Run(() => third.Play(Vector3.zero)).Wait(5000), "play did not return");
            Assert.Empty(Sources(third.AudioTrack.AudioClip));
        }
        finally
        {
            // The loaded prefab is used again by later calls, so it is re-enabled even when an
            // assert above fails.
            Prefab(true).enabled = true;
        }
    }

    private class Owner : MonoBehaviour
    {
    }

    /// <summary>
    /// A fresh engine, the start's audio assets and an initialised AudioManager, whose static
    /// state is cleared as a new process would have it. Returns a 1 s clip with the given
    /// settings in the clip settings database.
    /// </summary>
    private static AudioClip Start(AudioClipSettings settings = null)
    {
        Engine.Reset();
        // The private quit handler is invoked to clear the manager's static state.
        // ApplicationIsQuitting is then set back to false so later plays run as in a live game.
        typeof(AudioManager).GetMethod("OnApplicationQuit", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        typeof(AudioManager).GetProperty("ApplicationIsQuitting").SetValue(null, false);
        AudioManager.StopAllAudio();
        // Clearing the cached database instance makes later lookups find the database that
        // Register sets up, not one left by an earlier test.
        typeof(AudioClipSettingsDatabase).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        AudioAssets.Register();
        AudioClip clip = Clip(1);
        if (settings != null)
        {
            AudioAssets.AddSettings(Resources.Load<AudioClipSettingsDatabase>("AudioToolProResources/AudioClipSettingsDatabase"), clip, settings);
        }

        AudioManager.Initialise();
        return clip;
    }

    /// <summary>An event of one of the start's banks.</summary>
    private static SimpleAudioEvent BankEvent(string bank, string name)
    {
        // Find gives null when no event has the name, which the cast keeps as null. An event of
        // another AudioEvent subclass makes the cast throw.
        return (SimpleAudioEvent) Resources.Load<AudioBank<AudioEvent>>(AudioManager.AudioBanksFolder + "/" + bank).AudioEvents.Find(e => e.EventName == name);
    }

    private static AudioClip Clip(float seconds)
    {
        // One channel at 1000 samples a second, so 0.5 s gives 500 samples. The clip is never
        // filled, so it stays silent.
        return AudioClip.Create("Clip", Mathf.RoundToInt(seconds * 1000), 1, 1000, false);
    }

    private static AudioClipPlayer Prefab(bool loop)
    {
        return Resources.Load<AudioClipPlayer>("AudioToolProResources/AudioPool/Prefabs/" + (loop ? "AudioClipPlayerLoop" : "AudioClipPlayer"));
    }

    private static SimpleAudioEvent Event(AudioClip clip, bool loop)
    {
        var audioEvent = new SimpleAudioEvent();
        audioEvent.AudioTrack.Prefab = Prefab(loop);
        audioEvent.AudioTrack.AudioClip = clip;
        return audioEvent;
    }

    private static AudioSource[] Sources(AudioClip clip)
    {
        return Object.FindObjectsOfType<AudioSource>().Where(s => s.clip == clip).ToArray();
    }

    private static AudioClipPlayer Player(SimpleAudioEvent audioEvent)
    {
        // Single throws unless exactly one player in the scene holds the event's clip.
        return Object.FindObjectsOfType<AudioClipPlayer>().Single(p => p.AudioClip == audioEvent.AudioTrack.AudioClip);
    }

    private static AudioSource Source(SimpleAudioEvent audioEvent)
    {
        return Sources(audioEvent.AudioTrack.AudioClip).Single();
    }
}
