/*
 * Wraps one AudioSource as a pooled player whose playback moves forward only when its owner calls
 * UpdatePlayback each frame. Each call runs the playback, mute and fade routines in that order and
 * then reports the play time. Play prepares PlaybackData and runs the first playback tick at once,
 * which starts the source and may fade it in. Later ticks find the end of a non-looping clip and
 * start its fade-out. Pausing, stopping and user fades all drive the one shared Fader, so a mute
 * and a user fade never run together. A finished stop marks the player for recycling, and the next
 * UpdatePlayback hands it back to its pool.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

namespace AudioTool
{
	[ExecuteInEditMode]
	[RequireComponent(typeof(AudioSource))]
	public class AudioClipPlayer : MonoBehaviour
	{
		/// <summary>
		/// Fade length in seconds used by Stop, by pausing, and by StopLoopWithFadeOut when no
		/// fade-out scale applies. It is static, so one value serves every player.
		/// </summary>
		public static float MuteFadeTime = 0.1f;

		public PlaybackEndedHandler PlaybackEnded;
		/// <summary>
		/// Receives the source time on each tick, and whether that time went back since the
		/// previous tick.
		/// </summary>
		public PlaybackHandler Playback;
		public Action<AudioClipPlayer> Despawned;
		public Action<AudioClipPlayer, AudioClip> DestroyedWhilePlaying;
		/// <summary>
		/// Fractions of the clip length, and zero turns either off. FadeInScale sets how long the
		/// start fades in. FadeOutScale sets how long before the end a non-looping clip fades out,
		/// or how long StopLoopWithFadeOut fades a loop.
		/// </summary>
		[Range(0,1)] public float FadeInScale;
		[Range(0,1)] public float FadeOutScale;

		/// <summary>
		/// Despawn calls into this, so it must be set before a player can finish any playback.
		/// </summary>
		[NonSerialized, HideInInspector] public AudioPoolData Pool;

		public PitchValues PitchValues;

		[SerializeField] bool pauseWithGame;

		/// <summary>
		/// The serialized flag only takes effect while AudioManager allows pausing with the game.
		/// </summary>
		public bool PauseWithGame { get { return pauseWithGame && AudioManager.IsPauseWithGameAllowed; } set { pauseWithGame = value; } }

		/// <summary>
		/// Changes are ignored once playback has started, so the clip stays the one PlaybackData
		/// was prepared for.
		/// </summary>
		public AudioClip AudioClip { get { return audioSource.clip; } set { if (!IsPlaybackStarted) audioSource.clip = value; } }

		public AudioSourceProps AudioSourceSettings { get { return audioSourceSettings; }}

		[SerializeField, HideInInspector] AudioSource	audioSource;

		public delegate	void	PlaybackEndedHandler(AudioClipPlayer audioClipPlayer, bool disabledWhilePlaying);
		public delegate	void	PlaybackHandler(float time, bool restarted);

		public bool	IsWaitingRecycle { get; private set; }
		public bool	IsPaused { get; private set; }
		public bool	IsActive { get { return gameObject.activeInHierarchy; } }
		public bool	IsPlaybackStarted { get; private set; }
		/// <summary>
		/// True only for a started, non-stopping player that follows game pause while the time
		/// scale is effectively zero.
		/// </summary>
		public bool	IsPausedWithGame { get { return IsPlaybackStarted && !isMutingToStop && (PauseWithGame && Mathf.Approximately(Time.timeScale, 0)); }}
		public bool IsPlayingLoop { get { return !isMutingToStop && IsPlaybackStarted && audioSource.loop; } }
		
		/// <summary>
		/// Fades are refused while a pause or stop mute runs, which keeps the shared Fader on one
		/// routine at a time. Once a clip's own fade-out has begun, no other fade may replace it.
		/// </summary>
		public bool CanDoFade { get { return IsActive && IsPlaybackStarted && !IsWaitingRecycle && muteRoutineHandler == null && !playbackData.FadeOutStarted; } }
		public bool IsFadingToMute { get { return IsPlaybackStarted && muteRoutineHandler != null; }}
		
		/// <summary>
		/// Set by DoStopRoutine and cleared in OnMutedToStop. While it is set, unpausing and a
		/// second stop do nothing.
		/// </summary>
		bool	isMutingToStop;

		/// <summary>
		/// Per-tick steps run by UpdatePlayback, where null means idle. The mute and fade handlers
		/// both point at volumeFader.FadeRoutine.
		/// </summary>
		Action	muteRoutineHandler;
		Action	fadeRoutineHandler;
		Action	playbackRoutineHandler;

		Fader	volumeFader = new Fader();
		
		Action<AudioClipPlayer>	fadeEndedUserCallback;
		/// <summary>
		/// Set in OnDisable and cleared in Despawn. Only whether it is null is read.
		/// </summary>
		AudioClip				playingClipBeforeDisable;

		PlaybackData			playbackData = new PlaybackData();

		[SerializeField, HideInInspector] AudioSourceProps  audioSourceSettings;

		/// <summary>
		/// Runs in edit mode as well. The props object is created only once and serialized
		/// afterwards, so later loads keep the same instance.
		/// </summary>
		void Awake()
		{
			if (audioSource == null)
			{
				audioSource = GetComponent<AudioSource>();
				if (Application.isPlaying) Debug.Log("AudioSource was null");
			}
			if (audioSourceSettings == null) audioSourceSettings = new AudioSourceProps(this);
		}

		/// <summary>
		/// A mute already in progress, for a pause or a stop, is left to finish on its own.
		/// </summary>
		public void	OnGamePaused()
		{
			if (PauseWithGame)
			{
				if (muteRoutineHandler == null)
				{
					if (IsPlaybackStarted) DoPauseRoutine();
				}
			}
		}

		/// <summary>
		/// The source does not resume if the user paused it or it is stopping. Cancelling a mute
		/// midway first puts back the volume it had before the mute began.
		/// </summary>
		public void	OnGameUnPaused()
		{
			if (!IsPaused && !isMutingToStop)
			{
				StopMuteRoutine();
				audioSource.UnPause();
			}
		}

		/// <summary>
		/// The playback step runs first, so a fade it starts gets its first step in the same call.
		/// A player waiting for recycling only despawns.
		/// </summary>
		public void UpdatePlayback()
		{
			if (!IsWaitingRecycle)
			{
				if (playbackRoutineHandler != null) playbackRoutineHandler.Invoke();
				if (muteRoutineHandler != null) muteRoutineHandler.Invoke();
				if (fadeRoutineHandler != null) fadeRoutineHandler.Invoke();
				// For example, a previous time of 3.9 and a current time of 0.1 give a negative
				// difference, so restarted is true.
				if (Playback != null) Playback.Invoke(audioSource.time, audioSource.time - playbackData.PreviousTime < 0);
				playbackData.PreviousTime = audioSource.time;
			}
			else
			{
				Despawn();
			}
		}

		void OnDisable()
		{
			// Disabling mid-playback stops at once with no fade. The remembered clip makes
			// PlaybackEnded report disabledWhilePlaying as true until the pool takes the player
			// back.
			if (IsPlaybackStarted && !AudioManager.ApplicationIsQuitting)
			{
				playingClipBeforeDisable = AudioClip;
				DoStopRoutine(0);
			}
			else
			{
				// A player that is disabled after its playback ended loses its recycle mark, so
				// UpdatePlayback will not despawn it.
				IsWaitingRecycle = false;
			}
		}

		void	Despawn()
		{
			// The pool is told first, then listeners, and only then are the flags cleared.
			Pool.Despawn(this);
			if (Despawned != null) Despawned(this);
			IsWaitingRecycle = false;
			playingClipBeforeDisable = null;
		}
	
		public void Copy(AudioClipPlayer source)
		{
			AudioManagerUtilities.Copy(audioSource, source.audioSource);
			pauseWithGame = source.pauseWithGame;
			FadeInScale = source.FadeInScale;
			FadeOutScale = source.FadeOutScale;
		}

		/// <summary>
		/// If the player is paused, it resumes instead of restarting. If no clip is set, only the
		/// mute state is cleared.
		/// </summary>
		public void	Play(float delaySeconds = 0, bool useScaledDeltaTimeForDelay = true)
		{
			if (!audioSource.enabled)
			{
				Debug.LogErrorFormat("Play clip '{0}' failed! Something went wrong. The audio source attached to the audio clip player is disabled.", AudioClip != null ? AudioClip.name : "null");
				return;
			}

			if (!Application.isPlaying) return;
			if (CheckAngLogMethodCallWhenInactive("Play")) return;
			if (IsWaitingRecycle) return;

			// Ending a mute and clearing the stopping flag lets DoStopRoutine below fully end a
			// playback that was mid-stop.
			StopMuteRoutine();
			isMutingToStop = false;

			if (IsPaused)
			{
				UnPause();
			}
			else if (audioSource.clip != null)
			{
				// Any previous playback is ended immediately, with no fade, before the new one
				// starts. The stop marks the player for recycling, which the new playback undoes.
				DoStopRoutine(0);
				IsWaitingRecycle = false;
				playbackData.Initialise(this);

				// Running the first tick now starts the source during this call, not on the next
				// UpdatePlayback.
				playbackRoutineHandler = PlaybackRoutine;

				if (PitchValues != null) audioSource.pitch = PitchValues.Pitch;
				playbackRoutineHandler();
			}
		}

		public void	Stop()
		{
			if (!Application.isPlaying) return;
			if (CheckAngLogMethodCallWhenInactive("Stop")) return;
			if (IsWaitingRecycle) return;
			if (!IsPlaybackStarted) return;
			DoStopRoutine(MuteFadeTime);
		}

		public void StopLoopWithFadeOut()
		{
			if (!Application.isPlaying) return;
			if (CheckAngLogMethodCallWhenInactive("StopLoopWithFadeOut")) return;
			if (IsWaitingRecycle) return;
			if (IsFadingToMute) return;
			if (!IsPlaybackStarted) return;
			// For example, a 4 s looping clip with FadeOutScale 0.25 fades to silence over 1 s
			// before it stops.
			if (audioSource.loop && FadeOutScale > 0) DoStopRoutine(audioSource.clip.length * FadeOutScale);
			else DoStopRoutine(MuteFadeTime);
		}

		/// <summary>
		/// Pausing before playback starts only records the flag, and a later Play then just clears
		/// it.
		/// </summary>
		public void	Pause()
		{
			if (!Application.isPlaying) return;
			if (CheckAngLogMethodCallWhenInactive("Pause")) return;
			if (IsWaitingRecycle) return;
			if (IsPaused) return;
			IsPaused = true;
			// If the game pause already holds the source muted and paused, only the flag is
			// recorded.
			if (IsPlaybackStarted && !IsPausedWithGame) DoPauseRoutine();
		}
			
		public void UnPause()
		{
			if (!Application.isPlaying) return;
			if (CheckAngLogMethodCallWhenInactive("UnPause")) return;
			if (IsWaitingRecycle) return;
			// While the game pause still applies, only IsPaused clears here, and the source
			// resumes in OnGameUnPaused.
			if (!IsPausedWithGame && !isMutingToStop)
			{
				StopMuteRoutine();
				audioSource.UnPause();
			}
			IsPaused = false;
		}

		/// <summary>
		/// Called by the Fader when a user fade finishes, not when it is cancelled.
		/// </summary>
		void	OnFadeEnded(AudioClipPlayer audioClipPlayer)
		{
			fadeRoutineHandler = null;
			volumeFader.Reset();
			// Cleared before the call, so a fade that the callback starts keeps its own callback.
			var userCallback = fadeEndedUserCallback;
			fadeEndedUserCallback = null;
			if (userCallback != null) userCallback(audioClipPlayer);
		}

		/// <summary>
		/// Caps a fade at the clip time left. For example, at 3.5 s into a 4 s clip, a request for
		/// 1 s becomes 0.5 s. A clip must be set.
		/// </summary>
		float ClampFadeTime(float fadeTime)
		{
			float t = audioSource.clip.length - audioSource.time;
			if (fadeTime > t) fadeTime = t;
			return fadeTime;
		}

		/// <summary>
		/// Every fade method replaces any running fade and drops its callback. They differ only in
		/// the start and end volumes handed to the Fader.
		/// </summary>
		public void FadeOut(float fadeTime, Action<AudioClipPlayer> fadeEndedCallback = null)
		{
			if (!Application.isPlaying || !CanDoFade)
			{
				Debug.LogWarning("Cannot do FadeOut! (AudioClip: " + (AudioClip == null ? "null" : AudioClip.name) + ")");
				return;
			}

			StopFadeRoutine();
			fadeEndedUserCallback = fadeEndedCallback;
			volumeFader.Initialise(this, ClampFadeTime(fadeTime), audioSource.volume, 0, OnFadeEnded);
			fadeRoutineHandler = volumeFader.FadeRoutine;
		}

		public void FadeIn(float fadeTime, Action<AudioClipPlayer> fadeEndedCallback = null)
		{
			FadeIn(fadeTime, 1, fadeEndedCallback);
		}

		/// <summary>
		/// Starts from silence. The source volume is pulled to 0 on the Fader's first step.
		/// </summary>
		public void FadeIn(float fadeTime, float endVolume, Action<AudioClipPlayer> fadeEndedCallback = null)
		{
			if (!Application.isPlaying || !CanDoFade)
			{
				Debug.LogWarning("Cannot do FadeIn! (AudioClip: " + (AudioClip == null ? "null" : AudioClip.name) + ")");
				return;
			}

			StopFadeRoutine();
			fadeEndedUserCallback = fadeEndedCallback;
			volumeFader.Initialise(this, ClampFadeTime(fadeTime), 0, endVolume, OnFadeEnded);
			fadeRoutineHandler = volumeFader.FadeRoutine;
		}

		public void FadeToVolume(float fadeTime, float endVolume, Action<AudioClipPlayer> fadeEndedCallback = null)
		{
			if (!Application.isPlaying || !CanDoFade) 
			{
				Debug.LogWarning("Cannot do FadeToVolume (AudioClip: " + (AudioClip == null ? "null" : AudioClip.name) + ")");
				return;
			}
			
			StopFadeRoutine();
			fadeEndedUserCallback = fadeEndedCallback;
			volumeFader.Initialise(this, ClampFadeTime(fadeTime), audioSource.volume, endVolume, OnFadeEnded);
			fadeRoutineHandler = volumeFader.FadeRoutine;
		}

		public void FadeVolume(float fadeTime, float startVolume, float endVolume, Action<AudioClipPlayer> fadeEndedCallback = null)
		{
			if (!Application.isPlaying || !CanDoFade) 
			{
				Debug.LogWarning("Cannot do FadeVolume (AudioClip: " + (AudioClip == null ? "null" : AudioClip.name) + ")");
				return;
			}
			
			StopFadeRoutine();
			fadeEndedUserCallback = fadeEndedCallback;
			volumeFader.Initialise(this, ClampFadeTime(fadeTime), startVolume, endVolume, OnFadeEnded);
			fadeRoutineHandler = volumeFader.FadeRoutine;
		}

		/// <summary>
		/// PreFadeVolume stays null until the Fader has stepped once, and then the volume is left
		/// as it is.
		/// </summary>
		void	RestorePreMuteVolume(Fader fadeToMuteHandler)
		{
			if (fadeToMuteHandler.PreFadeVolume != null) audioSource.volume = fadeToMuteHandler.PreFadeVolume.Value;
		}

		void	StopMuteRoutine()
		{
			if (muteRoutineHandler != null)
			{
				RestorePreMuteVolume(volumeFader);
				volumeFader.Reset();
				muteRoutineHandler = null;
			}
		}

		/// <summary>
		/// Ending playback also ends any user fade.
		/// </summary>
		void	StopPlayRoutine()
		{
			if (playbackRoutineHandler != null)
			{
				playbackData.Reset();
				playbackRoutineHandler = null;
			}
			StopFadeRoutine();
		}

		void	StopFadeRoutine()
		{
			if (fadeRoutineHandler != null)
			{
				volumeFader.Reset();
				fadeRoutineHandler = null;
				fadeEndedUserCallback = null;
			}
		}

		/// <summary>
		/// Ending playback also ends any user fade. Repeat calls during a stop, or calls before
		/// playback started, do nothing. A zero time ends playback at once. Otherwise the volume
		/// fades to 0 and OnMutedToStop runs when the Fader expires.
		/// </summary>
		void	DoStopRoutine(float muteFadeTime)
		{
			if (isMutingToStop || !IsPlaybackStarted) return;
			isMutingToStop = true;
			IsPaused = false;
			StopMuteRoutine();
			StopPlayRoutine();
			if (AudioManagerUtilities.IsZero(muteFadeTime)) OnMutedToStop(this);
			else
			{
				volumeFader.Initialise(this, muteFadeTime, audioSource.volume, 0, OnMutedToStop);
				muteRoutineHandler = volumeFader.FadeRoutine;
			}
		}

		/// <summary>
		/// The volume is restored before PlaybackEnded fires, then set to 1 so a recycled player
		/// starts at full volume.
		/// </summary>
		void	OnMutedToStop(AudioClipPlayer audioClipPlayer)
		{
			isMutingToStop = false;
			audioSource.Stop();
			RestorePreMuteVolume(volumeFader);
			volumeFader.Reset();
			IsPlaybackStarted = false;
			IsPaused = false;
			IsWaitingRecycle = true;
			RaisePlaybackEnded();
			audioSource.volume = 1;
		}

		void	RaisePlaybackEnded()
		{
			if (PlaybackEnded != null) PlaybackEnded(this, playingClipBeforeDisable != null);
		}

		/// <summary>
		/// Does nothing if a mute is already running or the source sits at the clip's last sample.
		/// </summary>
		void	DoPauseRoutine()
		{
			if (muteRoutineHandler != null || audioSource.timeSamples == AudioClip.samples) return;
			StopFadeRoutine();
			volumeFader.Initialise(this, MuteFadeTime, audioSource.volume, 0, OnMutedToPause);
			muteRoutineHandler = volumeFader.FadeRoutine;
		}

		void	OnMutedToPause(AudioClipPlayer audioClipPlayer)
		{
			audioSource.Pause();
			RestorePreMuteVolume(volumeFader);
			volumeFader.Reset();
			muteRoutineHandler = null;
		}

		bool	CheckAngLogMethodCallWhenInactive(string methodName)
		{
			if (!IsActive)
			{
				Debug.LogWarning("Cannot call '" + methodName + "' when the AudioClipPlayer is inactive! Skipping.");
				return true;
			}
			return false;
		}

		/// <summary>
		/// The first tick starts the source and returns. Later ticks watch a non-looping clip for
		/// its end and for the sample where its fade-out begins.
		/// </summary>
		void	PlaybackRoutine()
		{
			bool	stopped = false;

			if (!IsPlaybackStarted)
			{
				IsPlaybackStarted = true;

				if (!audioSource.enabled)
				{
					Debug.LogError("The audio source is disabled!");
					stopped = true;
					audioSource.loop = false;
				}
				else
				{
					// A value of -1 means FadeInScale was zero. For example, a 4 s clip at 44100
					// Hz with FadeInScale 0.25 ends its fade-in at sample 44100, about 1 s in,
					// rising to the volume set before play.
					bool fadeIn = playbackData.FadeInEndSample >= 0;
					if (fadeIn)
					{
						float targetVolume = audioSource.volume;
						audioSource.volume = 0;
						audioSource.Play();
						FadeToVolume(playbackData.SampleToTime(playbackData.FadeInEndSample), targetVolume);
					}
					else
					{
						audioSource.Play();
					}
					return;
				}
			}

			int sample = audioSource.timeSamples;
			bool performFadeOut = false;

			if (!audioSource.loop)
			{
				// A non-looping clip ends when it reaches its last sample, or when the sample
				// position falls below the previous tick's position.
				if (sample == AudioClip.samples || sample - playbackData.PreviousSamplePosition < 0) stopped = true;
				if (!stopped)
				{
					bool canFadeOut = playbackData.FadeOutStartSample >= 0;
					if (!playbackData.FadeOutStarted && canFadeOut)
					{
						if (sample >= playbackData.FadeOutStartSample) performFadeOut = true;
					}
				}
			}

			if (stopped)
			{
				DoStopRoutine(audioSource.loop ? MuteFadeTime : 0);
			}
			else if (performFadeOut)
			{
				float t = AudioClip.length - playbackData.SampleToTime(sample);
				FadeOut(t, OnClipFadeOutEnded);
				// This is set after FadeOut because CanDoFade rejects a fade once the flag is set.
				playbackData.FadeOutStarted = true;
			}
			playbackData.PreviousSamplePosition = sample;
		}

		void	OnClipFadeOutEnded(AudioClipPlayer audioClipPlayer)
		{
			DoStopRoutine(0);
		}

		/// <summary>
		/// Unity's overloaded == also treats a destroyed player as null.
		/// </summary>
		public static bool	IsNullOrInactive(AudioClipPlayer audioClipPlayer)
		{
			return audioClipPlayer == null || !audioClipPlayer.IsActive;
		}

		/// <summary>
		/// Mirrors the source's settings. Setters are ignored while the player waits for recycling,
		/// so changes made between the end of playback and despawn are dropped.
		/// </summary>
		[Serializable]
		public class	AudioSourceProps
		{
			public bool		BypassEffects 
			{ 
				get { return audioSource.bypassEffects; }
				set { if (!audioClipPlayer.IsWaitingRecycle) audioSource.bypassEffects = value; }
			}
			
			public bool		BypassListenerEffects 
			{ 
				get { return audioSource.bypassListenerEffects; }
				set { if (!audioClipPlayer.IsWaitingRecycle) audioSource.bypassListenerEffects = value; }
			}
			
			public bool		BypassReverbZones 
			{ 
				get { return audioSource.bypassReverbZones; }
				set { if (!audioClipPlayer.IsWaitingRecycle) audioSource.bypassReverbZones = value; }
			}

			public float	DopplerLevel 
			{ 
				get { return audioSource.dopplerLevel; }
				set { if (!audioClipPlayer.IsWaitingRecycle) audioSource.dopplerLevel = value; }
			}

			public float	MaxDistance 
			{ 
				get { return audioSource.maxDistance; }
				set { if (!audioClipPlayer.IsWaitingRecycle) audioSource.maxDistance = value; }
			}

			public float	MinDistance 
			{ 
				get { return audioSource.minDistance; }
				set { if (!audioClipPlayer.IsWaitingRecycle) audioSource.minDistance = value; }
			}

			public AudioMixerGroup	Output 
			{ 
				get { return audioSource.outputAudioMixerGroup; }
				set { if (!audioClipPlayer.IsWaitingRecycle) audioSource.outputAudioMixerGroup = value; }
			}

			public float	PanStereo 
			{ 
				get { return audioSource.panStereo; }
				set { if (!audioClipPlayer.IsWaitingRecycle) audioSource.panStereo = value; }
			}

			public float	Pitch 
			{ 
				get { return audioSource.pitch; }
				set { if (!audioClipPlayer.IsWaitingRecycle) audioSource.pitch = value; }
			}

			public int		Priority 
			{ 
				get { return audioSource.priority; }
				set { if (!audioClipPlayer.IsWaitingRecycle) audioSource.priority = value; }
			}

			public float	ReverbZoneMix 
			{ 
				get { return audioSource.reverbZoneMix; }
				set { if (!audioClipPlayer.IsWaitingRecycle) audioSource.reverbZoneMix = value; }
			}

			public AudioRolloffMode RollOffMode
			{ 
				get { return audioSource.rolloffMode; }
				set { if (!audioClipPlayer.IsWaitingRecycle) audioSource.rolloffMode = value; }
			}

			public float	SpatialBlend 
			{ 
				get { return audioSource.spatialBlend; }
				set { if (!audioClipPlayer.IsWaitingRecycle) audioSource.spatialBlend = value; }
			}

			public float	Spread 
			{ 
				get { return audioSource.spread; }
				set { if (!audioClipPlayer.IsWaitingRecycle) audioSource.spread = value; }
			}

			public float	Volume 
			{ 
				get { return audioSource.volume; }
				set { if (!audioClipPlayer.IsWaitingRecycle) audioSource.volume = value; }
			}

			public bool		Loop 
			{ 
				get { return audioSource.loop; }
				set { if (!audioClipPlayer.IsWaitingRecycle) audioSource.loop = value; }
			}

			public bool		Mute
			{ 
				get { return audioSource.mute; }
				set { if (!audioClipPlayer.IsWaitingRecycle) audioSource.mute = value; }
			}
			public float	Time { get { return audioSource.time; } }

			[SerializeField] AudioSource audioSource;
			[SerializeField] AudioClipPlayer audioClipPlayer;

			/// <summary>
			/// Reads the player's audioSource, so Awake must assign it before this runs.
			/// </summary>
			public AudioSourceProps(AudioClipPlayer audioClipPlayer)
			{
				this.audioClipPlayer = audioClipPlayer;
				this.audioSource = audioClipPlayer.audioSource;
			}
		}

		/// <summary>
		/// Sample bookkeeping for one playback. A fade sample of -1 means that fade is off.
		/// </summary>
		class PlaybackData
		{
			public int		FadeInEndSample;
			public int		FadeOutStartSample;
			public bool		FadeOutStarted;
			public int		PreviousSamplePosition;
			public float	PreviousTime;

			float			sampleInterval;
			AudioClip		clip;

			public PlaybackData() {}

			/// <summary>
			/// For example, a 4 s clip at 44100 Hz with FadeOutScale 0.25 starts fading at 3 s,
			/// which is sample 132300.
			/// </summary>
			public void Initialise(AudioClipPlayer audioClipPlayer)
			{
				clip = audioClipPlayer.AudioClip;
				float frequency = audioClipPlayer.AudioClip.frequency;
				sampleInterval = 1.0f / frequency;
				PreviousSamplePosition = 0;
				PreviousTime = 0;
				FadeInEndSample = -1;
				FadeOutStartSample = -1;

				if (audioClipPlayer.FadeInScale > 0)
				{
					float time = audioClipPlayer.AudioClip.length * audioClipPlayer.FadeInScale;
					FadeInEndSample = TimeToSample(time, false);
				}
				if (audioClipPlayer.FadeOutScale > 0)
				{
					float time = audioClipPlayer.AudioClip.length * audioClipPlayer.FadeOutScale;
					time = audioClipPlayer.AudioClip.length - time;
					FadeOutStartSample = TimeToSample(time, false);
				}
			}

			public void Reset()
			{
				sampleInterval = 0;
				PreviousSamplePosition = 0;
				PreviousTime = 0;
				FadeInEndSample = -1;
				FadeOutStartSample = -1;
				FadeOutStarted = false;
				clip = null;
			}

			/// <summary>
			/// Times past the clip length clamp to the sample count, and times at or below 0 give
			/// 0. For example, 0.5 s at 44100 Hz gives 22050.
			/// </summary>
			public int TimeToSample(float time, bool roundToNext)
			{
				if (time > clip.length) return clip.samples;
				if (time <= 0) return 0;
				if (roundToNext)
				{
					int sample = Mathf.CeilToInt(clip.frequency * time);
					if (sample > clip.samples) return clip.samples;
					return sample;
				}
				else
				{
					return Mathf.FloorToInt(clip.frequency * time);	
				}
			}

			public float SampleToTime(int sample)
			{
				if (sample >= clip.samples) return clip.length;
				if (sample <= 0) return 0;
				return sample * sampleInterval;
			}
		}

		/// <summary>
		/// One linear volume ramp stepped by UpdatePlayback. It uses unscaled time, so it keeps
		/// running while the time scale is zero. For example, a fade time of 0.1 s and steps of
		/// 0.02 s give step 10, adding 0.2 per tick. The ramp reaches 1 after five ticks and
		/// expires on the next one.
		/// </summary>
		class Fader
		{
			/// <summary>
			/// Captured on the first step, not in Initialise, so a restore reflects the volume when
			/// the fade actually began.
			/// </summary>
			public float? PreFadeVolume {get; private set;}

			float lerpFactor;
			float step;
			float startVolume;
			float endVolume;
			Action<AudioClipPlayer> fadeEndedCallback;
			AudioClipPlayer audioClipPlayer;

			bool isExpired;
			bool isInitialised;

			public Fader()
			{
				Reset();
			}

			public void	Initialise(AudioClipPlayer audioClipPlayer, float fadeTime, float startVolume, float endVolume, Action<AudioClipPlayer> fadeEndedCallback)
			{
				lerpFactor = 0;
				this.startVolume = startVolume;
				this.endVolume = endVolume;
				this.step = 1.0f / fadeTime;
				this.fadeEndedCallback = fadeEndedCallback;
				this.audioClipPlayer = audioClipPlayer;
				PreFadeVolume = null;
				isExpired = false;
				isInitialised = true;
			}

			public void FadeRoutine()
			{
				if (isInitialised && !isExpired)
				{
					if (PreFadeVolume == null) PreFadeVolume = audioClipPlayer.audioSource.volume;

					if (lerpFactor <= 1)
					{
						lerpFactor += step * Time.unscaledDeltaTime;
						audioClipPlayer.audioSource.volume = Mathf.Lerp(startVolume, endVolume, lerpFactor);
					} 
					else
					{
						// The callback fires on the tick after lerpFactor passes 1, and only once. It
						// may start a new fade, so this one expires before it runs.
						isExpired = true;
						if (fadeEndedCallback != null) fadeEndedCallback(audioClipPlayer);
					}
				}
			}

			public void Reset()
			{
				lerpFactor = 0;
				step = 0;
				startVolume = 0;
				endVolume = 0;
				isExpired = false;
				isInitialised = false;
				fadeEndedCallback = null;
				audioClipPlayer = null;
				PreFadeVolume = null;
			}
		}
	}
}
