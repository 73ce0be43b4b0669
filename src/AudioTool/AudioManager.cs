using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace AudioTool
{
  public class AudioManager
  {
    public const string UnityPackageName = "AudioToolPro";
    public const string ResourcesSubFolder = "AudioToolProResources";
    public const string ResourcesSubFolderFullPath = "Assets/AudioToolPro/Resources/AudioToolProResources";
    public const string AudioPoolFolder = "AudioToolProResources/AudioPool";
    public const string AudioPoolFolderFullPath = "Assets/AudioToolPro/Resources/AudioToolProResources/AudioPool";
    public const string AudioPoolPrefabsFolder = "AudioToolProResources/AudioPool/Prefabs";
    public const string AudioPoolPrefabsFolderFullPath = "Assets/AudioToolPro/Resources/AudioToolProResources/AudioPool/Prefabs";
    public const string AudioBanksFolder = "AudioToolProResources/AudioBanks";
    public const string AudioBanksFolderFullPath = "Assets/AudioToolPro/Resources/AudioToolProResources/AudioBanks";
    public const string IconsFolderPath = "Assets/AudioToolPro/Editor/Icons";

    public static bool DistributeVolumeWithFade;

    #region APIs

    public delegate bool CanPlayOnDelayExpiredHandler();

    public static event Action Update;

    public static event Action LateUpdate;

    public static event Action LevelWillBeLoaded;

    public static event Action ApplicationQuit;

    public static event Action<int> LevelWasLoaded;

    public static bool ApplicationIsQuitting { get; private set; }

    public static bool AudioPoolExists
    {
      get { return AudioPool.PersistentInstance != null; }
    }

    public static void Initialise(int audioPoolPreloadCount = 10)
    {
      if (AudioPool.PersistentInstance != null)
      {
        return;
      }

      AudioPool.Initialise(audioPoolPreloadCount, OnUpdate, OnLateUpdate, OnApplicationQuit, OnApplicationPause,
        OnLevelWasLoaded, OnApplicationFocus);
      
      AudioClipSettingsDatabase.Initialise();
      AudioBank<AudioEvent>.Initalise();
    }

    /// <summary> Triggers the destruction of the AudioPool and all of its contents. </summary>
    public static void DestroyAudioPool()
    {
      if (!Application.isPlaying)
      {
        return;
      }

      if (AudioPool.PersistentInstance != null)
      {
        UnityEngine.Object.Destroy(AudioPool.PersistentInstance.gameObject);
      }
    }

    #endregion APIs


    #region Unity Callbacks

    private static void OnUpdate()
    {
      if (!Application.isPlaying)
      {
        return;
      }

      // Delayed requests are resolved first, so clips started this frame get volume distribution
      // and registration before the players are updated below.
      UpdatePlayDelayedRequests();
      
      var clipSettingsDatabase = AudioClipSettingsDatabase.Instance;

      // resolve volume distributions
      if (volumeDistributionClips.Count > 0)
      {
      foreach (var audioClip in volumeDistributionClips)
      {
        // The indexer throws if the clip was never registered. This holds because every clip added
        // to volumeDistributionClips is registered by RegisterPlayingClip later in the same
        // PlayAudio call.
        var currentPlayers = playingPlayersByClip[audioClip];

        if (currentPlayers.Count == 0)
        {
          // the clip is not playing or a fade is not done yet
          continue;
        }

        AudioClipSettings clipSettings;
        clipSettingsDatabase.TryGetSettings(audioClip, out clipSettings);
        DoDistributeVolumeAction(audioClip, clipSettings, currentPlayers);
      }

        volumeDistributionClips.Clear();
      }

      // handle actions scheduled for after player is done registering for playback 
      if (deferredPlayerActionsByPlayer.Count > 0)
      {
        // Players parked with DeferredPlayerAction.None by PlayAudio should by now have been
        // started by the volume distribution step above. Stop or Pause requested before that start
        // are applied here, after the player has registered for playback.
        foreach (var kvp in deferredPlayerActionsByPlayer)
        {
          switch (kvp.Value)
          {
            case DeferredPlayerAction.Stop:
              kvp.Key.Stop();
              break;
            case DeferredPlayerAction.Pause:
              kvp.Key.Pause();
              break;
          }
        }

        deferredPlayerActionsByPlayer.Clear();
      }

      // cache time in sec or frame values for data chunks with limited emissions 
      if (limitDataUpdatersByClip.Count > 0)
      {
        foreach (var kvp in limitDataUpdatersByClip)
        {
          kvp.Value.Update();
        }
      }

      // handle currently playing instances
      gameWasPaused = gameIsPaused;
      // Uses a zero check on Time.timeScale rather than ==, so a scale of nearly zero also counts
      // as paused.
      gameIsPaused = AudioManagerUtilities.IsZero(Time.timeScale);

      if (playingPlayersByClip.Count > 0)
      {
        foreach (var kvp in playingPlayersByClip)
        {
          if (kvp.Value.Count == 0)
          {
            continue;
          }

          foreach (var player in kvp.Value)
          {
            // The pause edge is found by comparing this frame's timeScale state with last frame's,
            // so OnGamePaused and OnGameUnPaused each fire once per transition, not on every
            // paused frame.
            if (gameIsPaused && !gameWasPaused)
            {
              player.OnGamePaused();
            }
            else if (!gameIsPaused && gameWasPaused)
            {
              player.OnGameUnPaused();
            }

            player.UpdatePlayback();

            HashSet<AudioClipPlayer> eachClipExpiredBag;
            // Only clips with an entry in expiredPlayersEachUpdate can collect expired players.
            // RegisterPlayingClip and RegisterAudioClipUsage always add both dictionaries' entries
            // together, so the lookup is expected to succeed.
            if (!player.IsActive && expiredPlayersEachUpdate.TryGetValue(kvp.Key, out eachClipExpiredBag))
            {
              eachClipExpiredBag.Add(player);
            }
          }
        }

        // unlike inactive instances, expired player instances are removed only at the end of
        // each update: the user may / will call API methods from PlaybackEnded observers;
        // the instance should not be recycled until after the current update iteration 
        if (expiredPlayersEachUpdate.Count > 0)
        {
          foreach (var kvp in expiredPlayersEachUpdate)
          {
            if (kvp.Value.Count == 0)
            {
              continue;
            }

            var activePlayersBag = playingPlayersByClip[kvp.Key];
            // The expired players leave the live bag here, after the loop over
            // playingPlayersByClip has ended, so neither dictionary changes while it is being
            // walked.
            activePlayersBag.ExceptWith(kvp.Value);

            // decrease emission counter for clips with active limits
            for (int i = 0; i < kvp.Value.Count; i++)
            {
              EmissionLimitDataUpdater updater;
              if (limitDataUpdatersByClip.TryGetValue(kvp.Key, out updater) && updater.IsActive)
              {
                // Each expired player takes one emission from the counter. When it reaches zero
                // the updater is turned off, which also resets its frame and time counters, so the
                // next play starts a new limit window.
                if (--updater.EmissionCounter == 0)
                {
                  updater.SetActive(false);
                }
              }
            }

            RefreshVolumeDistribution(kvp.Key, activePlayersBag);

            kvp.Value.Clear();
          }
        }
      }

      // notify time-based subscribers
      if (Update != null)
      {
        Update.Invoke();
      }
    }

    private static void OnLateUpdate()
    {
      if (LateUpdate != null)
      {
        LateUpdate.Invoke();
      }
    }

    /// <summary>
    /// Manages the queued workload for AudioManager.PlayAudioDelayed
    /// </summary>
    private static void UpdatePlayDelayedRequests()
    {
      for (int i = 0; i < playDelayedRequests.Count; i++)
      {
        var workloadData = playDelayedRequests[i];
        // The delay counts down with scaled or unscaled frame time, as the request asks. With
        // scaled time, a timeScale of zero holds the request.
        workloadData.DelayTimer -= workloadData.UseUnscaledDeltaTime ? Time.unscaledDeltaTime : Time.deltaTime;

        if (workloadData.DelayTimer <= 0f)
        {
          // A null predicate means play without condition. Either way the request is used up once
          // its timer runs out.
          bool canPlayOnDelayExpired =
            workloadData.CanPlayOnDelayExpired == null || workloadData.CanPlayOnDelayExpired.Invoke(); 

          if (canPlayOnDelayExpired)
          {
            // A parent that has been destroyed compares equal to null in Unity, so the request
            // then plays at its stored position.
            if (workloadData.Parent != null)
            {
              PlayAudio(workloadData.Prefab, workloadData.AudioClip, workloadData.Parent);
            }
            else
            {
              PlayAudio(workloadData.Prefab, workloadData.AudioClip, workloadData.Position);
            }
          }

          // expired time-based request entries are not removed in the same pool iteration,
          // in order to avoid modifying the collection repeatedly during iteration
          expiredPlayDelayedRequestsEachUpdate.Add(workloadData);
        }
      }

      // Recycling removes the entry from playDelayedRequests. Doing it after the loop keeps the
      // loop's indexes valid.
      for (int i = 0; i < expiredPlayDelayedRequestsEachUpdate.Count; i++)
      {
        RecyclePlayDelayedData(expiredPlayDelayedRequestsEachUpdate[i]);
      }

      if (expiredPlayDelayedRequestsEachUpdate.Count > 0)
      {
        expiredPlayDelayedRequestsEachUpdate.Clear();
      }
    }


    // These callbacks serve the sole purpose of:
    // -cache the level when the event notification occurs
    // -notify level change subsrcibers
    public static void OnLevelWillBeLoaded()
    {
      if (!AudioPoolExists)
      {
        // anomality
        return;
      }

      levelWillBeLoadedWasCalled = true;

      if (LevelWillBeLoaded != null)
      {
        LevelWillBeLoaded.Invoke();
      }
    }

    private static void OnLevelWasLoaded(int level)
    {
      if (LevelWasLoaded != null)
      {
        LevelWasLoaded.Invoke(level);
      }

      levelWillBeLoadedWasCalled = false;
    }

    private static void OnApplicationQuit()
    {
      // When quitting is not allowed, none of the state is cleared and no quit event fires.
      if (!IsApplicationQuitAllowed)
      {
        return;
      }

      playingPlayersByClip.Clear();
      expiredPlayersEachUpdate.Clear();
      volumeDistributionClips.Clear();
      limitDataUpdatersByClip.Clear();
      deferredPlayerActionsByPlayer.Clear();

      levelWillBeLoadedWasCalled = false;
      LevelWasLoaded = null;
      LevelWillBeLoaded = null;
      Update = null;
      LateUpdate = null;

      gameIsPaused = false;
      gameWasPaused = false;

      // This is set before ApplicationQuit observers run, so AudioHandler.OnOwnerDestroyed called
      // during quit returns early.
      ApplicationIsQuitting = true;
      IsPauseWithGameAllowed = true;

      if (ApplicationQuit != null)
      {
        ApplicationQuit.Invoke();
      }

      // The event is cleared after it is raised, so each subscriber is told once.
      ApplicationQuit = null;
    }

    private static void OnApplicationPause()
    {
    }

    private static void OnApplicationFocus(bool focus)
    {
    }

    #endregion Unity Callbacks


    #region AudioDictionary Public Methods

    public static void StopAllAudio()
    {
      foreach (var kvp in playingPlayersByClip)
      {
        foreach (var instance in kvp.Value)
        {
          instance.Stop();
        }
      }

      // Walks backwards so RemoveAt does not skip entries. Each request goes back to the data pool
      // as free.
      for (int i = playDelayedRequests.Count - 1; i >= 0; i--)
      {
        var pdData = playDelayedRequests[i];
        pdData.Reset();
        pdData.IsBusy = false;
        playDelayedRequests.RemoveAt(i);
      }

      // will be reset by next update call during expired player requests processing
      expiredPlayDelayedRequestsEachUpdate.Clear();
    }

    public static void StopAllAudio(params AudioClip[] clipsToExclude)
    {
      foreach (var kvp in playingPlayersByClip)
      {
        foreach (var instance in kvp.Value)
        {
          bool stopPlayback = true;

          if (clipsToExclude != null)
          {
            for (int i = 0; i < clipsToExclude.Length; i++)
            {
              var clipToExclude = clipsToExclude[i];
              if (clipToExclude != null && instance.AudioClip == clipToExclude)
              {
                stopPlayback = false;
                break;
              }
            }
          }

          if (stopPlayback)
          {
            instance.Stop();
          }
        }
      }

      for (int i = playDelayedRequests.Count - 1; i >= 0; i--)
      {
        var pdData = playDelayedRequests[i];
        pdData.Reset();
        pdData.IsBusy = false;
        playDelayedRequests.RemoveAt(i);
      }

      // will be reset by next update call during expired player requests processing
      expiredPlayDelayedRequestsEachUpdate.Clear();
    }

    public static bool ClipIsPlaying(AudioClip clip)
    {
      HashSet<AudioClipPlayer> players;
      return playingPlayersByClip.TryGetValue(clip, out players) && players.Count > 0;
    }

    public static bool ClipIsPlaying(AudioClip clip, out int numPlayers)
    {
      HashSet<AudioClipPlayer> players;
      if (playingPlayersByClip.TryGetValue(clip, out players) && players.Count > 0)
      {
        numPlayers = players.Count;
        return true;
      }

      numPlayers = 0;
      return false;
    }

    #endregion AudioDictionary Public Methods


    public static AudioClipPlayer PlayAudio(AudioClipPlayer prefab, AudioClip audioClip, Transform parent, float x,
      float y, float z, AudioClipPlayer.PlaybackHandler playbackCallback)
    {
      if (AudioPool.LogPlay)
      {
        Debug.LogFormat("Play {0}", audioClip.name);
      }

      bool chockAudio = false;
      bool distributeVolume = false;

      AudioClipSettings audioClipSettings = null;

      var clipSettingsDatabase = AudioClipSettingsDatabase.Instance;
      if (clipSettingsDatabase != null && clipSettingsDatabase.TryGetSettings(audioClip, out audioClipSettings))
      {
        chockAudio = audioClipSettings.Chocke;
        // Chocke and volume distribution exclude each other. When chocke is on, earlier copies are
        // stopped instead of having their volume shared.
        distributeVolume = audioClipSettings.DistributeVolume && !chockAudio;
      }

      // check if the instance is permitted to play
      if (audioClipSettings != null && audioClipSettings.EmissionLimit != AudioEmissionLimit.None)
      {
        if (audioClipSettings.EmissionLimit != AudioEmissionLimit.Unique)
        {
          // Per-clip rate limit. The first play creates an updater and activates it. Later plays
          // reactivate an idle one and reread its type from the current settings, since Type can
          // only change while the updater is inactive.
          var limitDataUpdater = default(EmissionLimitDataUpdater);

          if (!limitDataUpdatersByClip.TryGetValue(audioClip, out limitDataUpdater))
          {
            EmissionLimitDataUpdater.LimitType limitType;
            if (EmissionLimitDataUpdater.TryGetLimitFromSettings(audioClipSettings, out limitType))
            {
              limitDataUpdater = new EmissionLimitDataUpdater(audioClipSettings, limitType);
              limitDataUpdater.SetActive(true);
              limitDataUpdatersByClip.Add(audioClip, limitDataUpdater);
            }
          }
          else
          {
            if (!limitDataUpdater.IsActive)
            {
              EmissionLimitDataUpdater.LimitType limitType;
              // The return value is ignored here. If the settings no longer form a valid limit,
              // limitType falls back to TimeBased and the limit still applies.
              EmissionLimitDataUpdater.TryGetLimitFromSettings(audioClipSettings, out limitType);
              limitDataUpdater.Type = limitType;
              limitDataUpdater.SetActive(true);
            }
          }

          // This stays null when the settings have a zero rate or a zero interval, and in that
          // case the play is let through with no counting.
          if (limitDataUpdater != null)
          {
            // Example: with EmissionLimitRate 3, the first three plays within a window raise the
            // counter to 3. Any further play returns null until Update expires the window or
            // enough players end to bring the counter back down.
            if (limitDataUpdater.EmissionCounter < audioClipSettings.EmissionLimitRate)
            {
              limitDataUpdater.EmissionCounter++;
            }
            else
            {
              // max emissions reached
              return null;
            }
          }
        }
        else
        {
          // Unique limit: a second copy is refused while any player of this clip is registered.
          if (ClipIsPlaying(audioClip))
          {
            return null;
          }
        }
      }

      AudioClipPlayer player = null;

      // The pool may hand back a disabled component. That one is destroyed and the spawn is
      // retried until an enabled player is returned. A disabled prefab gives only disabled copies,
      // so then nothing plays.
      while (player == null)
      {
        player = AudioPool.SpawnAudioPlayer(prefab, parent);

        if (player.enabled == false)
        {
          Debug.LogWarning(
            "The AudioPool spawned an instance with a disabled audio clip player component. The instance will be destroyed.");
          UnityEngine.Object.Destroy(player.gameObject);
          player = null;

          if (prefab.enabled == false)
          {
            return null;
          }
        }
      }

      // position the player inside or outside the pool parent, depending on the user's will
      if (parent == null)
      {
        // Position is only set for unparented players. Parented players keep the placement the
        // pool gives them under the parent.
        player.transform.position = new Vector3(x, y, z);
      }

      player.name = audioClip.name;

      player.AudioClip = audioClip;

      if (playbackCallback != null)
      {
        player.Playback = playbackCallback;
      }

      // A player that shares volume is not started here. It starts muted and is left for OnUpdate,
      // where ApplyDistributedVolume calls Play and fades it to the shared level once all copies
      // of the clip for this frame are known.
      if (distributeVolume)
      {
        // manual FadeIn, volume distribution management
        // the volume for the stream will be set on after the data requirement is resolved
        player.FadeInScale = 0f;
        player.AudioSourceSettings.Volume = 0f;

        if (player.PitchValues != null)
        {
          player.PitchValues.MoveToNextPitch();
        }

        // for the clips marked as such, schedule volume distribution among all instances;
        // inactive players are automatically filtered; this will happen in the next update
        // to determine populated de/allocation distribution collection. 
        volumeDistributionClips.Add(audioClip);
        // Add throws if this player already has an entry. The entry only marks the player as
        // pending until the deferred actions are cleared at the next update.
        deferredPlayerActionsByPlayer.Add(player, DeferredPlayerAction.None);
      }
      else
      {
        // stop previously playing options if the user desires it
        HashSet<AudioClipPlayer> playingPlayers;
        // Chocke stops every copy that is already registered before the new copy starts. The new
        // player is not yet in the set, so it is not stopped.
        if (chockAudio && playingPlayersByClip.TryGetValue(audioClip, out playingPlayers))
        {
          foreach (var playingPlayer in playingPlayers)
          {
            playingPlayer.Stop();
          }
        }

        // perform preset pitch (if any) and normal playback start
        if (player.PitchValues != null)
        {
          player.PitchValues.MoveToNextPitch();
        }

        player.Play(0f, true);
      }

      // cache active playback instance
      RegisterPlayingClip(audioClip, player);

      return player;
    }

    private static void PlayAudioDelayed(float delaySeconds, bool useUnscaledDeltaTime, AudioClipPlayer prefab,
      AudioClip audioClip, Transform parent, float x, float y, float z,
      CanPlayOnDelayExpiredHandler canPlayOnDelayExpired)
    {
      if (audioClip != null)
      {
        var delayedWorkloadData = GetPlayDelayedRequest();
        delayedWorkloadData.AudioClip = audioClip;
        delayedWorkloadData.Prefab = prefab;
        delayedWorkloadData.Parent = parent;
        delayedWorkloadData.DelayTimer = delaySeconds;
        delayedWorkloadData.UseUnscaledDeltaTime = useUnscaledDeltaTime;
        delayedWorkloadData.Position.Set(x, y, z);
        delayedWorkloadData.CanPlayOnDelayExpired = canPlayOnDelayExpired;
      }
      else
      {
        Debug.LogError("AudioManager.PlayAudioDelayed was called with a null audioClip.");
      }
    }

   
    /// <summary>
    /// Call only from an AudioClipPlayer instance while its AudioClipPlayer.Active == true
    /// </summary>
    public static void AudioClipPlayerOnDestroyedWhilePlaying(AudioClipPlayer audioClipPlayer, AudioClip audioClip)
    {
      HashSet<AudioClipPlayer> playingPlayers;
      if (playingPlayersByClip.TryGetValue(audioClip, out playingPlayers))
      {
        playingPlayers.Remove(audioClipPlayer);
      }
    }

    /// <summary>
    /// Distributes the volume of the due (active) playing player instances associated
    /// with the clip argument, according to the current distribution mode.
    /// </summary>
    private static void DoDistributeVolumeAction(AudioClip audioClip, AudioClipSettings settings,
      HashSet<AudioClipPlayer> players)
    {
      if (players == null || players.Count == 0)
      {
        return;
      }

      switch (DistributeVolumeMode)
      {
        case DistributeVolumeMode.UpToMaxDb:
          DistributeVolumeUpToMaxVolume(audioClip, settings, players);
          break;
        case DistributeVolumeMode.UpToMaxDbEvaluation:
          DistributeVolumePredictiveEvaluation(audioClip, settings, players);
          break;
      }
    }

    private static void DistributeVolumeUpToClipPeak(AudioClip audioClip, AudioClipSettings settings,
      HashSet<AudioClipPlayer> players)
    {
      // the node responsible with volume distribution is the least loaded one
      for (int c = 0; c < audioClip.channels; c++)
      {
        // the legacy solution to volume distribution was cache channel sum for each instance played
        // for this clip but the optimisation brought to the table:
        // *not storing competing instances as a container + looking up when necessary
        // *managing the volume distribution in an only discrete update call, only
        // once for each step-function (i.e. instances lifecycle change in the bag)

        var channelValues = settings.VolumeAverageValuesByChannel[c];

        // calculate the average output of all instances competing in
        // generating the clip's volume over the duration of the playback period
        var competingSum = 0f;
        foreach (var instance in players)
        {
          var isLoop = instance.AudioSourceSettings.Loop;
          var sourceTime = instance.AudioSourceSettings.Time; 
          competingSum += channelValues.GetValueAtAudioPosition(sourceTime, isLoop, settings);
        }

        // the flop of the sum of each instance volume average will be cached
        // to determine which channel out of the entire clip is most loaded
        var volumeWeight = channelValues.PeakValue / competingSum;

        distributedVolumeByChannel.Add(volumeWeight);
      }

      // take the lowest weight from all channels: this is the ratio that will
      // denote how the volume of the clip -- globalised to all players -- should
      // be distributed, considering the requirement of each player to honour peak val
      var distributedVolume = 1f;
      for (int c = 0; c < distributedVolumeByChannel.Count; c++)
      {
        if (distributedVolumeByChannel[c] < distributedVolume)
        {
          distributedVolume = distributedVolumeByChannel[c];
        }
      }

      // apply the determined volume distribution to all competing players, depending on the fade flag
      foreach (var player in players)
      {
        if (!player.IsFadingToMute)
        {
          ApplyDistributedVolume(player, distributedVolume, DistributeVolumeWithFade);
        }
      }

      distributedVolumeByChannel.Clear();
    }

    private static void DistributeVolumeUpToMaxVolume(AudioClip audioClip, AudioClipSettings settings,
      HashSet<AudioClipPlayer> players)
    {
      // Turns MaxVolumeDb into linear gain: 10^(dB/20). Example: -6 dB gives about 0.501 and 0 dB
      // gives 1. Anything at or below -80 dB is treated as silence.
      float dbVolumeCeiling = settings.MaxVolumeDb <= -80f ? 0f : Mathf.Pow(10f, settings.MaxVolumeDb / 20f);

      // the node responsible with volume distribution is the least loaded one
      for (int c = 0; c < audioClip.channels; c++)
      {
        // the legacy solution to volume distribution was cache channel sum for each instance played
        // for this clip but the optimisation brought to the table:
        // *not storing competing instances as a container + looking up when necessary
        // *managing the volume distribution in an only discrete update call, only
        // once for each step-function (i.e. instances lifecycle change in the bag)
        var channelValues = settings.VolumeAverageValuesByChannel[c];

        // calculate the average output of all instances competing in
        // generating the clip's volume over the duration of the playback period
        var competingSum = 0f;
        foreach (var instance in players)
        {
          var isLoop = instance.AudioSourceSettings.Loop;
          var sourceTime = instance.AudioSourceSettings.Time; 
          competingSum += channelValues.GetValueAtAudioPosition(sourceTime, isLoop, settings);
        }

        // the flop of the sum of each instance volume average will be cached
        // to determine which channel out of the entire clip is most loaded
        var volumeWeight = dbVolumeCeiling / competingSum;

        distributedVolumeByChannel.Add(volumeWeight);
      }

      // take the lowest weight from all channels: this is the ratio that will
      // denote how the volume of the clip -- globalised to all players -- should
      // be distributed, considering the requirement of each player to honour peak val
      var distributedVolume = 1f;
      for (int c = 0; c < distributedVolumeByChannel.Count; c++)
      {
        if (distributedVolumeByChannel[c] < distributedVolume)
        {
          distributedVolume = distributedVolumeByChannel[c];
        }
      }
      
      // apply the determined volume distribution to all competing players, depending on the fade flag
      foreach (var player in players)
      {
        ApplyDistributedVolume(player, distributedVolume, DistributeVolumeWithFade);
      }

      distributedVolumeByChannel.Clear();
    }

    private static void DistributeVolumePredictiveEvaluation(AudioClip audioClip, AudioClipSettings settings,
      HashSet<AudioClipPlayer> players)
    {
      float dbVolumeCeiling = settings.MaxVolumeDb <= -80f ? 0f : Mathf.Pow(10f, settings.MaxVolumeDb / 20f);

      // the node responsible with volume distribution is the least loaded one
      for (int c = 0; c < audioClip.channels; c++)
      {
        var channelValues = settings.VolumeAverageValuesByChannel[c];

        // the flop of the sum of each instance volume average will be cached
        // to determine which channel out of the entire clip is most loaded
        var maxSum = 0f;

        // Samples ahead from each player's current time in steps of SamplesInterval across one
        // clip length, and keeps the loudest combined moment. Example: a 2 s clip with a 0.1 s
        // interval gives 20 sample points. The count relies on SamplesInterval being above zero.
        for (int i = 0; i < audioClip.length / settings.SamplesInterval; i++)
        {
          var sum = 0f;
          foreach (var instance in players)
          {
            var isLoop = instance.AudioSourceSettings.Loop;
            var sourceTime = instance.AudioSourceSettings.Time + settings.SamplesInterval * i;
            sum += channelValues.GetValueAtAudioPosition(sourceTime, isLoop, settings);
          }

          if (sum > maxSum)
          {
            maxSum = sum;
          }
        }

        // Dividing by the worst future sum keeps every copy together under the ceiling for the
        // whole clip, not only at the current moment.
        var volumeWeight = dbVolumeCeiling / maxSum;

        distributedVolumeByChannel.Add(volumeWeight);
      }

      // take the lowest weight from all channels: this is the ratio that will
      // denote how the volume of the clip -- globalised to all players -- should
      // be distributed, considering the requirement of each player to honour peak val
      var distributedVolume = 1f;
      for (int c = 0; c < distributedVolumeByChannel.Count; c++)
      {
        if (distributedVolumeByChannel[c] < distributedVolume)
        {
          distributedVolume = distributedVolumeByChannel[c];
        }
      }

      // apply the determined volume distribution to all competing players, depending on the fade flag
      foreach (var player in players)
      {
        ApplyDistributedVolume(player, distributedVolume, DistributeVolumeWithFade);
      }

      distributedVolumeByChannel.Clear();
    }

    private static void ApplyDistributedVolume(AudioClipPlayer player, float volume, bool doFade)
    {
      // A player fading out keeps its fade, so distribution does not bring it back up.
      if (player.IsFadingToMute)
      {
        return;
      }

      if (player.IsPlaybackStarted)
      {
        if (doFade)
        {
          player.FadeToVolume(fadeToVolumeTime, volume, null);
        }
        else
        {
          player.AudioSourceSettings.Volume = volume;
        }
      }
      else
      {
        // This is the deferred start for players that PlayAudio left muted. A player already
        // waiting to be recycled is not started again.
        if (player.IsWaitingRecycle)
        {
          return;
        }

        player.Play(0f, true);

        // A new copy always fades in over fadeToVolumeTime, whatever DistributeVolumeWithFade
        // says, so its first samples do not jump from zero.
        player.FadeToVolume(fadeToVolumeTime, volume, null);
      }
    }

    /// <summary>
    /// The condition for this method to execute is that one or more instances
    /// exit the bag. It will be an entry point to volume distribution changes
    /// </summary>
    private static void RefreshVolumeDistribution(AudioClip audioClip, HashSet<AudioClipPlayer> playingPlayers)
    {
      if (playingPlayers.Count > 0)
      {
        AudioClipSettingsDatabase clipSettingsDatabase = AudioClipSettingsDatabase.Instance;
        AudioClipSettings clipSettings;
        if (clipSettingsDatabase != null && clipSettingsDatabase.TryGetSettings(audioClip, out clipSettings))
        {
          if (clipSettings.DistributeVolume)
          {
            DoDistributeVolumeAction(audioClip, clipSettings, playingPlayers);
          }
        }
      }
    }

    private static void RegisterPlayingClip(AudioClip audioClip, AudioClipPlayer audioClipPlayer)
    {
      HashSet<AudioClipPlayer> playingPlayers;
      if (playingPlayersByClip.TryGetValue(audioClip, out playingPlayers))
      {
        // A duplicate is only logged. The set keeps one entry, so emission counting and volume
        // sharing count the player once.
        if (!playingPlayers.Add(audioClipPlayer))
        {
          Debug.LogError("The AudioClipPlayer instance has been already registered!");
        }
      }
      else
      {
        playingPlayers = new HashSet<AudioClipPlayer> {audioClipPlayer};
        playingPlayersByClip.Add(audioClip, playingPlayers);
        // Every clip key in playingPlayersByClip needs a matching expired bag. OnUpdate depends on
        // these two dictionaries being kept in step.
        expiredPlayersEachUpdate.Add(audioClip, new HashSet<AudioClipPlayer>());
      }
    }

    private static bool CheckAudioPoolInScene()
    {
      if (AudioPool.PersistentInstance == null)
      {
        Debug.LogWarning(
          "The AudioPool reference in scene is missing! Cannot perform audio operations, returning null. Don't forget to call AudioManager.CreatePool on scene initialisation!");
        return false;
      }

      return true;
    }

    public static void RegisterAudioClipUsage(AudioClip audioClip)
    {
      if (Application.isPlaying && audioClip != null && !playingPlayersByClip.ContainsKey(audioClip))
      {
        playingPlayersByClip.Add(audioClip, new HashSet<AudioClipPlayer>());
        expiredPlayersEachUpdate.Add(audioClip, new HashSet<AudioClipPlayer>());
      }
    }

    #region AudioClip

    /// <summary>
    /// Plays the sound associated with the clip, outside any given transform.
    /// </summary>
    /// <param name="prefab"> The AudioClipPlayer component prefab that will represent the audio entity.
    /// Set up the pool's Prefab Collection asset with the prefabs you intend to use.</param>
    /// <param name="audioClip">The clip that has be played.</param>
    /// <param name="parent">The enclosing instance that will nest the audio emitter.
    /// The triggering audio entity will be destroyed once the source is destroyed. If null, it will spawn outside the
    /// AudioPool, back to the ceiling of the scene.</param>
    public static void PlayAudio(AudioClipPlayer prefab, AudioClip audioClip, Transform parent = null)
    {
      if (!CheckAudioPoolInScene())
      {
        return;
      }

      if (audioClip != null)
      {
        PlayAudio(prefab, audioClip, parent, 0f, 0f, 0f, null);
      }
    }

    /// <summary>
    /// Plays the sound associated with the clip.
    /// </summary>
    /// <param name="prefab"> The AudioClipPlayer component prefab that will represent the audio entity.
    /// Set up the pool's Prefab Collection asset with the prefabs you intend to use.</param>
    /// <param name="audioClip">The clip that has be played.</param>
    /// <param name="position">The coordinates in world space that will be set to the internal instance.</param>
    public static void PlayAudio(AudioClipPlayer prefab, AudioClip audioClip, Vector3 position)
    {
      if (!CheckAudioPoolInScene())
      {
        return;
      }

      if (audioClip != null)
      {
        PlayAudio(prefab, audioClip, null, position.x, position.y, position.z, null);
      }
    }

    /// <summary>
    /// Plays the sound associated with the clip, outside any given transform, respecting the settings defined before a certain amount of time has passed.
    /// </summary>
    /// <param name="delaySeconds">The amount of seconds that will elapse before the clip actually plays.</param>
    /// <param name="useUnscaledDeltaTime"> Determine if the required delay timer will use the unscaled delta time, instead of the standard delta time.</param>
    /// <param name="prefab">The AudioClipPlayer component prefab that will represent the audio entity.
    /// Set up the pool's Prefab Collection asset with the prefabs you intend to use.</param>
    /// <param name="audioClip">The clip that will be played.</param>
    /// <param name="parent">The enclosing parent instance of which scene transform will spawn.
    /// The audio entity will be destroyed once the triggering source is destroyed.
    /// If <c>null</c> the emitter will spawn outside the AudioPool, at the ceiling of the scene. </param>
    public static void PlayAudioDelayed(float delaySeconds, bool useUnscaledDeltaTime, AudioClipPlayer prefab,
      AudioClip audioClip, Transform parent, CanPlayOnDelayExpiredHandler canPlayOnDelayExpired)
    {
      if (delaySeconds <= 0f)
      {
        PlayAudio(prefab, audioClip, parent);
        return;
      }

      PlayAudioDelayed(delaySeconds, useUnscaledDeltaTime, prefab, audioClip, parent, 0f, 0f, 0f,canPlayOnDelayExpired);
    }

    /// <summary>
    /// Plays the sound associated with the clip, before a certain amount of time has passed.
    /// </summary>
 
    public static void PlayAudioDelayed(float delaySeconds, bool useUnscaledDeltaTime, AudioClipPlayer prefab,
      AudioClip audioClip, Vector3 position, CanPlayOnDelayExpiredHandler canPlayOnDelayExpired)
    {
      if (delaySeconds <= 0f)
      {
        PlayAudio(prefab, audioClip, position);
        return;
      }

      PlayAudioDelayed(delaySeconds, useUnscaledDeltaTime, prefab, audioClip, null, position.x, position.y, position.z, canPlayOnDelayExpired);
    }

    /// <summary>
    /// Stops the player that is playing the sound associated with the clip.
    /// </summary>
    /// <param name="audioClip">The clip which you want to stop.</param>
    /// <param name="stopLoopWithFadeOut">Applies graceful fading to silence approach.</param>
    public static void StopAudio(AudioClip audioClip, bool stopLoopWithFadeOut = false)
    {
      // Error handling.
      if (audioClip == null)
      {
        Debug.LogError("AudioManager.StopAudio was called with a null audioClip.");
        return;
      }

      // Get all players that are playing the dictionary key, stop them all.
      HashSet<AudioClipPlayer> audioClipPlayers;
      if (playingPlayersByClip.TryGetValue(audioClip, out audioClipPlayers) && audioClipPlayers.Count > 0)
      {
        foreach (var player in audioClipPlayers)
        {
          if (player.IsPlaybackStarted == false)
          {
            deferredPlayerActionsByPlayer[player] = DeferredPlayerAction.Stop;
          }
          else if (stopLoopWithFadeOut)
          {
            player.StopLoopWithFadeOut();
          }
          else
          {
            player.Stop();
          }
        }
      }
    }

    /// <summary>
    /// Pauses the player that is playing the sound associated with the clip.
    /// </summary>
    /// <param name="audioClip">The clip whose player you want to pause.</param>
    public static void PauseAudio(AudioClip audioClip)
    {
      // Error handling.
      if (audioClip == null)
      {
        Debug.LogError("AudioManager.PauseAudio was called with a null audioClip.");
        return;
      }

      // Get all players that are playing the dictionary key, pause them all.
      HashSet<AudioClipPlayer> audioClipPlayers;
      if (playingPlayersByClip.TryGetValue(audioClip, out audioClipPlayers) && audioClipPlayers.Count > 0)
      {
        foreach (var player in audioClipPlayers)
        {
          if (player.IsPlaybackStarted == false)
          {
            deferredPlayerActionsByPlayer[player] = DeferredPlayerAction.Pause;
          }
          else
          {
            player.Pause();
          }
        }
      }
    }

    #endregion AudioDictionary

    private static PlayDelayedData GetPlayDelayedRequest()
    {
      for (int i = 0; i < playDelayedDataPool.Count; i++)
      {
        var data = playDelayedDataPool[i];
        if (!data.IsBusy)
        {
          data.IsBusy = true;
          playDelayedRequests.Add(data);
          return data;
        }
      }

      PlayDelayedData newDelayedData = new PlayDelayedData();
      playDelayedDataPool.Add(newDelayedData);
      playDelayedRequests.Add(newDelayedData);

      return newDelayedData;
    }

    private static void RecyclePlayDelayedData(PlayDelayedData data)
    {
      data.Reset();
      playDelayedRequests.Remove(data);
      data.IsBusy = false;
    }

    /// <summary>Property to determine if the user desires to keep all sound effects active on quit.</summary>
    public static bool IsApplicationQuitAllowed = true;

    /// <summary>Property to determine if the user wants to take app pause to determine emitters to pause. Some games don't want to, for example!</summary>
    public static bool IsPauseWithGameAllowed = true;

    /// <summary>
    /// The method applied by the system to distribute volume requirements of several active emitters of the same clip.
    /// </summary>
    public static DistributeVolumeMode DistributeVolumeMode = DistributeVolumeMode.UpToMaxDbEvaluation;

    private enum DeferredPlayerAction
    {
      None,
      Stop,
      Pause
    }

    private static Dictionary<AudioClip, HashSet<AudioClipPlayer>> playingPlayersByClip =
      new Dictionary<AudioClip, HashSet<AudioClipPlayer>>(200);

    private static Dictionary<AudioClip, HashSet<AudioClipPlayer>> expiredPlayersEachUpdate =
      new Dictionary<AudioClip, HashSet<AudioClipPlayer>>(200);

    private static HashSet<AudioClip> volumeDistributionClips = new HashSet<AudioClip>();

    private static List<PlayDelayedData> playDelayedDataPool = new List<PlayDelayedData>(20);
    private static List<PlayDelayedData> playDelayedRequests = new List<PlayDelayedData>(20);
    private static List<PlayDelayedData> expiredPlayDelayedRequestsEachUpdate = new List<PlayDelayedData>(20);

    private static Dictionary<AudioClip, EmissionLimitDataUpdater> limitDataUpdatersByClip
      = new Dictionary<AudioClip, EmissionLimitDataUpdater>(200);

    private static Dictionary<AudioClipPlayer, DeferredPlayerAction> deferredPlayerActionsByPlayer =
      new Dictionary<AudioClipPlayer, DeferredPlayerAction>(200);

    private static bool gameIsPaused;
    private static bool gameWasPaused;
    private static bool levelWillBeLoadedWasCalled;

    private static float fadeToVolumeTime = 0.01f;
    private static List<float> distributedVolumeByChannel = new List<float>(5);

    #region Deferred Audio Handling

    /// <summary>
    /// Pooled record for one pending delayed play. IsBusy marks it as taken from
    /// playDelayedDataPool; a newly built one starts busy because GetPlayDelayedRequest hands it
    /// out at once.
    /// </summary>
    private class PlayDelayedData
    {
      public bool IsBusy;
      public AudioClipPlayer Prefab;
      public AudioClip AudioClip;
      public float DelayTimer;
      public bool UseUnscaledDeltaTime;
      public Transform Parent;
      public Vector3 Position;
      public CanPlayOnDelayExpiredHandler CanPlayOnDelayExpired;

      public PlayDelayedData()
      {
        IsBusy = true;
      }

      public void Reset()
      {
        DelayTimer = 0f;
        UseUnscaledDeltaTime = false;
        Prefab = null;
        AudioClip = null;
        Parent = null;
        Position = Vector3.zero;
        CanPlayOnDelayExpired = null;
      }
    }

    #endregion DeferredAudioHandling

    #region AudioHandling External Wrapper

    public class AudioHandler
    {
      public delegate void PlaybackHandler(AudioHandler handler, float audioSourceTime, bool restarted);

      public PlaybackHandler Playback;
      public Action<AudioHandler> PlaybackEnded;

      private Transform parent;

      private static readonly InstanceAllocator allocator = new InstanceAllocator();

      private static readonly Pool pool = new Pool(allocator, 0U);

      private List<AudioClipPlayer> eligibleForReleaseInstances = new List<AudioClipPlayer>(100);

      private bool isBeingRecycled;

      private Action<AudioHandler> userFadeEndedHandler;

      private AudioClipPlayer lastAudioClipPlayer;

      private AudioHandler()
      {
      }

      public string AudioClipName { get; private set; }

      public MonoBehaviour Owner { get; private set; }

      public static AudioHandler Get(MonoBehaviour owner)
      {
        if (!Application.isPlaying)
        {
          return null;
        }

        var instance = pool.Get();

        // A pooled handler whose owner is still alive was never released. It is skipped, and a
        // fresh one is taken so that two owners never share a handler.
        while (instance.Owner != null)
        {
          Debug.LogWarning("The audio handlers pool detected an invalid instance. Its owner still exists! Skipping. (don't forget to call OnOwnerDestroyed in owner's OnDestroy)");
          instance = pool.Get();
        }

        instance.Owner = owner;
        instance.isBeingRecycled = false;

        // Each Get subscribes once. OnOwnerDestroyed removes both subscriptions before the handler
        // goes back to the pool.
        AudioManager.LevelWillBeLoaded += instance.AudioManagerOnLevelWillBeLoaded;
        AudioManager.LevelWasLoaded += instance.AudioManagerOnLevelWasLoaded;

        return instance;
      }

      /// <summary>
      /// Must be called from the owner's OnDestroy. It detaches this handler's players and returns
      /// the handler to the pool. Nothing happens during application quit.
      /// </summary>
      public void OnOwnerDestroyed()
      {
        if (ApplicationIsQuitting)
        {
          return;
        }

        // During a level change the current player is kept for release too, so it is stopped below
        // instead of being left playing into the next level.
        if (levelWillBeLoadedWasCalled)
        {
          // if there's any entity playing for this handler, keep it for release
          if (lastAudioClipPlayer != null)
          {
            eligibleForReleaseInstances.Add(lastAudioClipPlayer);
          }
        }

        isBeingRecycled = true;
 
        var managedInstance = lastAudioClipPlayer;
        lastAudioClipPlayer = null;

        // Outside a level change the current player plays on, so it stops reporting to this
        // handler before the handler is reused.
        if (!levelWillBeLoadedWasCalled && managedInstance != null)
        {
          managedInstance.PlaybackEnded = null;
          managedInstance.Playback = null;
        }

        for (int i = eligibleForReleaseInstances.Count - 1; i >= 0; i--)
        {
          var instance = eligibleForReleaseInstances[i];

          if (levelWillBeLoadedWasCalled)
          {
            instance.PlaybackEnded = null;
            instance.Despawned = null;

            if (instance == managedInstance)
            {
              instance.Playback = null;

              // A player not yet started cannot be stopped at once, so the stop is deferred to the
              // next update.
              if (!managedInstance.IsPlaybackStarted)
              {
                deferredPlayerActionsByPlayer[managedInstance] = DeferredPlayerAction.Stop;
              }
              else
              {
                managedInstance.Stop();
              }

              if (PlaybackEnded != null)
              {
                PlaybackEnded(this);
              }
            }
          }
          else
          {
            // Outside a level change, players that ended but have not despawned are moved under
            // the pool so they outlive the owner's hierarchy.
            instance.transform.SetParent(AudioPool.PersistentInstance.transform);
            instance.Despawned = null;
          }
        }

        userFadeEndedHandler = null;
        Playback = null;
        PlaybackEnded = null;
        lastAudioClipPlayer = null;
        AudioClipName = null;
        parent = null;
        eligibleForReleaseInstances.Clear();

        AudioManager.LevelWillBeLoaded -= AudioManagerOnLevelWillBeLoaded;
        AudioManager.LevelWasLoaded -= AudioManagerOnLevelWasLoaded;

        pool.Recycle(this);
      }

      private void AudioManagerOnLevelWillBeLoaded()
      {
        if (IsValid)
        {
          // level may not be loaded yet, so the previous parent transform could become null
          // cache for future transient re-parenting
          parent = lastAudioClipPlayer.transform.parent;

          // apply clean-up on next OnLevelLoaded
          lastAudioClipPlayer.transform.SetParent(AudioPool.PersistentInstance.transform);
        }
      }

      private void AudioManagerOnLevelWasLoaded(int level)
      {
        if (IsValid)
        {
          lastAudioClipPlayer.transform.SetParent(parent);
        }

        parent = null;
      }

      private void AudioClipPlayerOnPlaybackEnded(AudioClipPlayer audioClipPlayer, bool disabledWhilePlaying)
      {
        // do not notify local event upon handler release
        audioClipPlayer.PlaybackEnded = null;

        if (lastAudioClipPlayer == audioClipPlayer)
        {
          audioClipPlayer.Playback = null;
          lastAudioClipPlayer = null;
          AudioClipName = null;
        }

        // Ended players are tracked until they despawn or are destroyed, so OnOwnerDestroyed can
        // still reach them.
        eligibleForReleaseInstances.Add(audioClipPlayer);

        audioClipPlayer.Despawned = AudioClipPlayerOnDespawned;

        if (disabledWhilePlaying)
        {
          audioClipPlayer.DestroyedWhilePlaying = AudioClipPlayerOnDestroyedWhilePlaying;
        }

        if (PlaybackEnded != null)
        {
          PlaybackEnded(this);
        }
      }

      private void AudioClipPlayerOnDestroyedWhilePlaying(AudioClipPlayer audioClipPlayer, AudioClip audioClip)
      {
        if (eligibleForReleaseInstances.Remove(audioClipPlayer))
        {
          audioClipPlayer.DestroyedWhilePlaying = null;
          audioClipPlayer.Despawned = null;
        }
      }

      private void AudioClipPlayerOnDespawned(AudioClipPlayer audioClipPlayer)
      {
        if (eligibleForReleaseInstances.Remove(audioClipPlayer))
        {
          audioClipPlayer.Despawned = null;
          audioClipPlayer.DestroyedWhilePlaying = null;
        }
      }

      /// <summary>
      /// Only the latest player feeds Playback. An earlier player loses its progress callback but
      /// still reports its end.
      /// </summary>
      private void AssingNewPlayingPlayer(AudioClipPlayer clipPlayer)
      {
        // the replaced player no longer notifies local state
        if (lastAudioClipPlayer != null)
        {
          lastAudioClipPlayer.Playback = null;
        }

        lastAudioClipPlayer = clipPlayer;

        lastAudioClipPlayer.PlaybackEnded = AudioClipPlayerOnPlaybackEnded;

        AudioClipName = lastAudioClipPlayer.AudioClip.name;
      }

      private void PlaybackCallback(float audioSourceTime, bool restarted)
      {
        if (Playback != null)
        {
          Playback(this, audioSourceTime, restarted);
        }
      }

      private void NotifyFadeEnded(AudioClipPlayer audioClipPlayer)
      {
        // Cleared before the call, so a fade that the handler starts keeps its own handler.
        var fadeEndedHandler = userFadeEndedHandler;
        userFadeEndedHandler = null;

        if (fadeEndedHandler != null)
        {
          fadeEndedHandler(this);
        }
      }

      private bool EnsureValidity(string callerMethod)
      {
        if (!IsValid)
        {
          if (isBeingRecycled)
          {
            Debug.LogErrorFormat("Cannot call {0}! The handler is being recycled, you need to get a new one.", callerMethod);
          }
          else
          {
            Debug.LogErrorFormat("The handler is invalid! Cannot call {0}", callerMethod);
          }
        }

        return IsValid;
      }

      private string GetPlayErrorMessage()
      {
        var reason = isBeingRecycled ? "The handler is being recycled" : "The handler's owner is null. Don't forget to call OnOwnerDestroyed";
        return string.Format("Cannot call Play! {0}. Make sure the instance is not referenced by other objects and get a new one.", reason); 
      }

      private class InstanceAllocator : AudioManagerUtilities.IAllocator<AudioHandler>
      {
        public AudioHandler CreateInstance()
        {
          return new AudioHandler();
        }
      }

      private class Pool : AudioManagerUtilities.Pool<InstanceAllocator, AudioHandler>
      {
        public Pool(InstanceAllocator instanceAllocator, uint preAllocationCount) : base(instanceAllocator,
          preAllocationCount)
        {
        }
      }

      public bool IsValid
      {
        // Valid only while not recycled, the owner is alive, and a player is assigned. The handler
        // is invalid before the first Play and after playback ends.
        get { return !isBeingRecycled && Owner != null && lastAudioClipPlayer != null;}
      }

      public void SetParent(Transform parent)
      {
        if (!EnsureValidity("SetParent"))
        {
          return;
        }

        lastAudioClipPlayer.transform.SetParent(parent);
      }

      public void SetPosition(Vector3 position)
      {
        if (!EnsureValidity("SetPosition"))
        {
          return;
        }

        lastAudioClipPlayer.transform.position = position;
      }

      public void SetLocalPosition(Vector3 localPosition)
      {
        if (!EnsureValidity("SetLocalPosition"))
        {
          return;
        }

        lastAudioClipPlayer.transform.localPosition = localPosition;
      }

      public bool IsPlaybackStarted 
      {
        get
        {
          if (!EnsureValidity("IsPlaybackStarted"))
          {
            return false;
          }

          return lastAudioClipPlayer.IsPlaybackStarted;
        }
      }
      
      public bool IsPaused
      {
        get
        {
          if (!EnsureValidity("IsPaused"))
          {
            return false;
          }

          return lastAudioClipPlayer.IsPaused;
        }
      }


      public bool IsPausedWithGame
      {
        get
        {
          if (!EnsureValidity("IsPausedWithGame"))
          {
            return false;
          }

          return lastAudioClipPlayer.IsPausedWithGame;
        }
      }

      public bool IsFadingToMute
      {
        get
        {
          if (!EnsureValidity("IsFadingToMute"))
          {
            return false;
          }

          return lastAudioClipPlayer.IsFadingToMute;
        }
      }
      
      public bool IsPlayingLoop
      {
        get
        {
          if (!EnsureValidity("IsPlayingLoop"))
          {
            return false;
          }

          return lastAudioClipPlayer.IsPlayingLoop;
        }
      }

      public AudioClipPlayer.AudioSourceProps AudioSourceSettings
      {
        get
        {
          if (!EnsureValidity("AudioSourceSettings"))
          {
            return null;
          }

          return lastAudioClipPlayer.AudioSourceSettings;
        }
      }

      public bool TryGetPlayerInstanceID(out int id)
      {
        // This skips EnsureValidity on purpose in effect: it reports no id instead of logging an
        // error.
        if (lastAudioClipPlayer == null)
        {
          id = 0;
          return false;
        }

        id = lastAudioClipPlayer.GetInstanceID();
        return true;
      }
      
      public bool CanDoFade
      {
        get
        {
          if (!EnsureValidity("CanDoFade"))
          {
            return false;
          }

          return lastAudioClipPlayer.CanDoFade;
        }
      }

      public void Play(AudioClipPlayer prefab, AudioClip audioClip, Transform parent = null)
      {
        if (!CheckAudioPoolInScene())
        {
          return;
        }

        if (audioClip == null)
        {
          Debug.LogError("Null audio clip!");
          return;
        }

        if (isBeingRecycled || Owner == null)
        {
          Debug.LogError(GetPlayErrorMessage());
          return;
        }

        var audioClipPlayer = AudioManager.PlayAudio(prefab, audioClip, parent, 0f, 0f, 0f, PlaybackCallback);

        if (audioClipPlayer != null)
        {
          AssingNewPlayingPlayer(audioClipPlayer);
        }
      }

      public void Play(AudioClipPlayer prefab, AudioClip audioClip, Vector3 position)
      {
        if (!CheckAudioPoolInScene())
        {
          return;
        }

        if (audioClip == null)
        {
          Debug.LogError("Null audio clip!");
          return;
        }

        if (isBeingRecycled || Owner == null)
        {
          Debug.LogError(GetPlayErrorMessage());
          return;
        }

        if (!CheckAudioPoolInScene())
        {
          return;
        }

        var audioClipPlayer = AudioManager.PlayAudio(prefab, audioClip, null, position.x, position.y, position.z,
          PlaybackCallback);

        if (audioClipPlayer != null)
        {
          AssingNewPlayingPlayer(audioClipPlayer);
        }
      }
      
      public void Stop()
      {
        if (!EnsureValidity("Stop"))
        {
          return;
        }

        // An unstarted player cannot stop at once. The stop is deferred, and the handler is
        // released from the player at once, so IsValid turns false now.
        if (!lastAudioClipPlayer.IsPlaybackStarted)
        {
          deferredPlayerActionsByPlayer[lastAudioClipPlayer] = DeferredPlayerAction.Stop;
          AudioClipPlayerOnPlaybackEnded(lastAudioClipPlayer, false);
        }
        else
        {
          lastAudioClipPlayer.Stop();   
        }
      }

      public void StopLoopWithFadeOut()
      {
        if (!EnsureValidity("StopLoopWithFadeOut"))
        {
          return;
        }

        if (!lastAudioClipPlayer.IsPlaybackStarted)
        {
          deferredPlayerActionsByPlayer[lastAudioClipPlayer] = DeferredPlayerAction.Stop;
        }
        else
        {
          lastAudioClipPlayer.StopLoopWithFadeOut();
        }
      }

      public void Pause()
      {
        if (!EnsureValidity("Pause"))
        {
          return;
        }

        if (!lastAudioClipPlayer.IsPlaybackStarted)
        {
          deferredPlayerActionsByPlayer[lastAudioClipPlayer] = DeferredPlayerAction.Pause;
        }
        else
        {
          lastAudioClipPlayer.Pause();
        }
      }

      public void UnPause()
      {
        if (!EnsureValidity("UnPause"))
        {
          return;
        }

        lastAudioClipPlayer.UnPause();
      }

      public void FadeOut(float fadeTime, Action<AudioHandler> fadeEndedCallback = null)
      {
        if (!EnsureValidity("FadeOut"))
        {
          return;
        }

        userFadeEndedHandler = fadeEndedCallback;

        lastAudioClipPlayer.FadeOut(fadeTime, NotifyFadeEnded);
      }

      public void FadeIn(float fadeTime, Action<AudioHandler> fadeEndedCallback = null)
      {
        if (!EnsureValidity("FadeIn"))
        {
          return;
        }

        userFadeEndedHandler = fadeEndedCallback;

        lastAudioClipPlayer.FadeIn(fadeTime, NotifyFadeEnded);
      }
      
      public void FadeIn(float fadeTime, float endVolume, Action<AudioHandler> fadeEndedCallback = null)
      {
        if (!EnsureValidity("FadeIn"))
        {
          return;
        }

        userFadeEndedHandler = fadeEndedCallback;

        lastAudioClipPlayer.FadeIn(fadeTime, endVolume, NotifyFadeEnded);
      }
      
      public void FadeToVolume(float fadeTime, float endVolume, Action<AudioHandler> fadeEndedCallback = null)
      {
        if (!EnsureValidity("FadeToVolume"))
        {
          return;
        }

        userFadeEndedHandler = fadeEndedCallback;

        lastAudioClipPlayer.FadeToVolume(fadeTime, endVolume, NotifyFadeEnded);
      }

      public void FadeVolume(float fadeTime, float startVolume, float endVolume, Action<AudioHandler> fadeEndedCallback = null)
      {
        if (!EnsureValidity("FadeToVolume"))
        {
          return;
        }

        userFadeEndedHandler = fadeEndedCallback;

        lastAudioClipPlayer.FadeVolume(fadeTime, startVolume, endVolume, NotifyFadeEnded);
      }
      
      public override string ToString()
      {
        var sb = new StringBuilder();
        sb.Append("AudioHandler ");
        sb.Append("(");
        sb.Append(AudioClipName);
        sb.Append(") [");
        if (IsValid)
        {
          sb.Append("| PlaybackStarted: ");
          sb.Append(IsPlaybackStarted);
          sb.Append("| Loop: ");
          sb.Append(AudioSourceSettings.Loop);
          sb.Append("| Paused: ");
          sb.Append(IsPaused);
          sb.Append("| Paused With Game: ");
          sb.Append(IsPausedWithGame);
        }
        else
        {
          sb.Append("Invalid!");
        }

        sb.Append(" ]");
        return sb.ToString();
      }
    }

    #endregion AudioHandlingExternalWrapper

    #region EmissionLimitationHandling

    /// <summary>
    /// Tracks one clip's emission window. EmissionCounter counts plays in the window, and Update
    /// advances frames or seconds until the interval passes and resets everything.
    /// </summary>
    private class EmissionLimitDataUpdater
    {
      public int EmissionCounter;

      private LimitType type;
      private AudioClipSettings settings;
      private int framesCounter;
      private float timer;
      private int activationFrame;

      public enum LimitType
      {
        TimeBased,
        FrameBased,
      }

      public EmissionLimitDataUpdater(AudioClipSettings settings, LimitType type)
      {
        this.settings = settings;
        this.type = type;
      }

      public bool IsActive { get; private set; }

      public LimitType Type
      {
        get { return type; }
        set
        {
          if (!IsActive)
          {
            type = value;
          }
          else
          {
            Debug.LogWarning("Cannot change the emission limit type while updating");
          }
        }
      }

      public void SetActive(bool active)
      {
        if (active)
        {
          IsActive = true;
          activationFrame = Time.frameCount; 
        }
        else
        {
          IsActive = false;
          EmissionCounter = 0;
          framesCounter = 0;
          timer = 0f;
          activationFrame = 0;
        }
      }

      public void Update()
      {
        // The activation frame itself is not counted, so a window of N frames covers the N frames
        // after the first play.
        if (!IsActive || Time.frameCount == activationFrame)
        {
          return;
        }

        // cache time in sec or frame values for data chunks with limited emissions
        switch (Type)
        {
          case LimitType.FrameBased:
            if (framesCounter < settings.EmissionLimitFramesInterval)
            {
              framesCounter++;
            }
            break;

          case LimitType.TimeBased:
            var interval = settings.EmissionLimitSecondsInterval;
            var scaledTime = settings.EmissionTimerUsesScaledDeltaTime;

            if (timer < interval)
            {
              // Note the flag: true uses scaled delta time, so a paused game stops time-based
              // windows.
              timer += scaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
            }

            break;
        }

        if (HasLimitExpired())
        {
          SetActive(false);
        }
      }

      private bool HasLimitExpired()
      {
        return 
          Type == LimitType.FrameBased ?
            framesCounter >= settings.EmissionLimitFramesInterval : timer >= settings.EmissionLimitSecondsInterval;
      }

      /// <summary>
      /// A limit is only valid with a positive rate and a positive interval. Otherwise it returns
      /// false with TimeBased as the default output.
      /// </summary>
      public static bool TryGetLimitFromSettings(AudioClipSettings settings, out LimitType limitType)
      {
        var applyFramesLimit = settings.EmissionLimit == AudioEmissionLimit.PerFrames
          && settings.EmissionLimitRate > 0
          && settings.EmissionLimitFramesInterval > 0;

        var applySecondsLimit = settings.EmissionLimit == AudioEmissionLimit.PerSeconds
         && settings.EmissionLimitRate > 0
         && settings.EmissionLimitSecondsInterval > 0f;

        if (applyFramesLimit || applySecondsLimit)
        {
          limitType = applyFramesLimit ? LimitType.FrameBased : LimitType.TimeBased;
          return true;
        }

        limitType = LimitType.TimeBased;
        return false;
      }
    }

    #endregion EmissionLimitationHandling
  }
}
