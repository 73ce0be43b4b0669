/*
 * Shared helpers for the audio code: approximate float comparisons, AudioSource setting copies,
 * Vector3 component pairs, two generic object pools, fade splitting across repeated clip plays,
 * and a stepped mixer snapshot blend. The pools hand items out from a free list and track them in
 * a set, so only items they issued can be returned. SnapshotTransition hooks its routine into
 * AudioManager.Update and advances one blend step per elapsed time slice until it unhooks itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

namespace AudioTool
{
	public static class AudioManagerUtilities
	{
		public static bool IsEqualTo( this float value, float other )
		{
			return Mathf.Approximately( value, other );
		}


		public static bool IsZero( this float value )
		{
			return Mathf.Approximately( value, 0f );
		}


		/// <summary>
		/// Copies settings from source onto audioSource; a null source leaves audioSource
		/// untouched. Playback state such as time or isPlaying is not part of the copy.
		/// </summary>
		public static void Copy( this AudioSource audioSource, AudioSource source )
		{
			if (source == null)
			{
				return;
			}
			audioSource.bypassEffects = source.bypassEffects;
			audioSource.bypassListenerEffects = source.bypassListenerEffects;
			audioSource.bypassReverbZones = source.bypassReverbZones;

			audioSource.dopplerLevel = source.dopplerLevel;
			audioSource.loop = source.loop;
			audioSource.maxDistance = source.maxDistance;
			audioSource.minDistance = source.minDistance;
			audioSource.outputAudioMixerGroup = source.outputAudioMixerGroup;
			audioSource.panStereo = source.panStereo;
			audioSource.pitch = source.pitch;
			audioSource.priority = source.priority;
			audioSource.reverbZoneMix = source.reverbZoneMix;
			audioSource.rolloffMode = source.rolloffMode;
			audioSource.spatialBlend = source.spatialBlend;
			audioSource.spread = source.spread;
			audioSource.volume = source.volume;

			audioSource.ignoreListenerPause = source.ignoreListenerPause;
			audioSource.ignoreListenerVolume = source.ignoreListenerVolume;
			audioSource.playOnAwake = source.playOnAwake;
			audioSource.clip = source.clip;
			audioSource.mute = source.mute;
			audioSource.outputAudioMixerGroup = source.outputAudioMixerGroup;
			audioSource.spatialize = source.spatialize;
		}


		/// <summary>
		/// Drops z; XZ and YZ below drop y and x the same way.
		/// </summary>
		public static Vector2 XY( this Vector3 vector3 )
		{
			return new Vector2( vector3.x, vector3.y );
		}


		public static Vector2 XZ( this Vector3 vector3 )
		{
			return new Vector2( vector3.x, vector3.z );
		}


		public static Vector2 YZ( this Vector3 vector3 )
		{
			return new Vector2( vector3.y, vector3.z );
		}


		/// <summary>
		/// Pool whose new items come from an allocator; preAllocationCount items are created up
		/// front and sit in the free list, not in the spawned set.
		/// </summary>
		public class Pool<Allocator, PoolItem>
			where Allocator : IAllocator<PoolItem>
			where PoolItem : class
		{
			private Allocator allocator;

			/// <summary>
			/// Free list used as a stack: Get takes from the end and Recycle appends, so the most
			/// recently returned item is reused first.
			/// </summary>
			protected readonly List<PoolItem> pool = new List<PoolItem>();
			/// <summary>
			/// Items handed out by Get and not yet recycled; Recycle checks membership here to
			/// reject items it did not issue or has already taken back.
			/// </summary>
			protected readonly HashSet<PoolItem> spawnedItems = new HashSet<PoolItem>();


			public Pool( Allocator allocator, uint preAllocationCount )
			{
				if (allocator == null)
				{
					throw new ArgumentNullException();
				}
				this.allocator = allocator;
				for (var i = 0; i < preAllocationCount; i++)
				{
					pool.Add( this.allocator.CreateInstance() );
				}
			}


			public int AvailableItemsCount { get { return pool.Count; } }
			public int ReleasedItemsCount { get { return spawnedItems.Count; } }
			public int TotalItemsCount { get { return pool.Count + spawnedItems.Count; } }


			public virtual PoolItem Get()
			{
				PoolItem instance = null;
				// Pops entries until a non-null one appears; null entries are dropped with a
				// warning, and if the list runs out a fresh item is created instead.
				while (pool.Count > 0 && instance == null)
				{
					instance = pool[pool.Count - 1];
					pool.RemoveAt( pool.Count - 1 );

					if (instance == null)
					{
						Debug.LogWarning( "AudioManagerUtilities.Pool: an instance inside the pool has been destroyed! Skipping." );
					}
				}

				if (instance == null)
				{
					instance = allocator.CreateInstance();
				}

				spawnedItems.Add( instance );
				return instance;
			}


			public virtual void Recycle( PoolItem instance )
			{
				if (instance != null)
				{
					// Returning the same item twice logs an error the second time, because the
					// first call removed it from spawnedItems.
					if (spawnedItems.Contains( instance ))
					{
						pool.Add( instance );

						spawnedItems.Remove( instance );
					}
					else
					{
						Debug.LogError( "AudioManagerUtilities.Pool: trying to recycle a recycled instance or an instance that belongs to a different pool" );
					}
				}
				else
				{
					Debug.LogWarning( "AudioManagerUtilities.Pool: cannot recycle a null instance!" );
				}
			}
		}

		/// <summary>
		/// Same pool logic as above, but new items come from the parameterless constructor instead
		/// of an allocator.
		/// </summary>
		public class Pool<T>
			where T : class, new()
		{
			protected readonly List<T> pool = new List<T>();
			protected readonly HashSet<T> spawnedItems = new HashSet<T>();


			public Pool()
			{ }

			public Pool( uint preAllocationCount )
			{
				// Preallocated items start as available, not spawned, so Recycle rejects them
				// until Get has handed them out.
				for (var i = 0; i < preAllocationCount; i++)
				{
					pool.Add( new T() );
				}
			}


			public int AvailableItemsCount { get { return pool.Count; } }
			public int ReleasedItemsCount { get { return spawnedItems.Count; } }
			public int TotalItemsCount { get { return pool.Count + spawnedItems.Count; } }


			public virtual T Get()
			{
				T instance = null;
				while (pool.Count > 0 && instance == null)
				{
					instance = pool[pool.Count - 1];
					pool.RemoveAt( pool.Count - 1 );

					if (instance == null)
					{
						Debug.LogWarning( "AudioManagerUtilities.Pool: an instance inside the pool has been destroyed! Skipping." );
					}
				}

				if (instance == null)
				{
					instance = new T();
				}

				spawnedItems.Add( instance );
				return instance;
			}


			public virtual void Recycle( T instance )
			{
				if (instance != null)
				{
					if (spawnedItems.Contains( instance ))
					{
						pool.Add( instance );

						spawnedItems.Remove( instance );
					}
					else
					{
						Debug.LogError( "AudioManagerUtilities.Pool: cannot recycle an instance that belongs to a different pool!" );
					}
				}
				else
				{
					Debug.LogWarning( "AudioManagerUtilities.Pool: cannot recycle a null instance!" );
				}
			}
		}

		public interface IAllocator<T>
		{
			T CreateInstance();
		}

		/// <summary>
		/// One volume ramp from StartVolume to EndVolume, with FadeTime filled by
		/// GetFadeDataAccrossTracks as a length in seconds.
		/// </summary>
		public struct FadeData
		{
			public float StartVolume;
			public float EndVolume;
			public float FadeTime;


			public override string ToString()
			{
				return "FadeData [from " + StartVolume + " to " + EndVolume + " at sample " + FadeTime + "]";
			}


			/// <summary>
			/// Splits one fade across numTracks back-to-back plays of clip, one entry per play.
			/// Example: clip 2s, fade 0 to 1 over 5s, three tracks: 0-0.4, 0.4-0.8, then 0.8 would
			/// reach 1.2, so it is clamped to 1 and the length becomes 2*0.2/0.4, 1s.
			/// fadeTime of zero divides by zero.
			/// </summary>
			public static List<FadeData> GetFadeDataAccrossTracks( AudioClip clip, float startVolume, float endVolume, float fadeTime, int numTracks, float lengthOverridedDelta = 0.0f )
			{
				var retVal = new List<FadeData>( numTracks );
				var currentTime = 0.0f;
				var isFadeIn = startVolume <= endVolume;

				for (var i = 0; i < numTracks; i++)
				{
					var newFadeData = new FadeData();

					// Start volume is the linear ramp value when this play begins; fading 1 to 0
					// over 4s with a 1s clip, the second entry starts at 1 - 1/4, 0.75.
					newFadeData.StartVolume = startVolume + (endVolume - startVolume) * (currentTime / fadeTime);
					currentTime += clip.length;

					// lengthOverridedDelta shifts this entry's end volume and length, but
					// currentTime advances by clip.length alone, so the next entry starts where an
					// unshifted play would end.
					var endVol = startVolume + (endVolume - startVolume) * ((currentTime + lengthOverridedDelta) / fadeTime);
					var length = clip.length + lengthOverridedDelta;
					// On overshoot the length is cut in proportion to the volume span actually
					// covered, and the end volume is pinned to the target.
					if ((isFadeIn && endVol > endVolume) || (isFadeIn == false && endVol < endVolume))
					{
						length = length * (endVolume - newFadeData.StartVolume) / (endVol - newFadeData.StartVolume);
						endVol = endVolume;
					}

					newFadeData.EndVolume = endVol;
					newFadeData.FadeTime = length;
					retVal.Add( newFadeData );
				}

				return retVal;
			}
		}

		/// <summary>
		/// Blends a mixer between two snapshots in 20 equal weight steps held transitionTime / 20
		/// unscaled seconds each; 2 s gives steps 0.1 s apart, target weight rising 0, 0.05, up to
		/// 0.95 before the final snap.
		/// </summary>
		public class SnapshotTransition
		{
			private const int steps = 20;

			private AudioMixer mixer;
			private AudioMixerSnapshot[] snapshots = new AudioMixerSnapshot[2];
			private float[] weights = new float[2];

			private float timeStep;
			private float timeStepTimer;
			private int stepCounter;
			private float transitionPercentage;


			public SnapshotTransition()
			{ }


			public bool IsTransitionStarted { get; private set; }
			public bool IsPaused { get; private set; }


			public void StartTransition( AudioMixer mixer, AudioMixerSnapshot fromSnapshot, AudioMixerSnapshot toSnapshot, float transitionTime )
			{
				// Without AudioManager.AudioPoolExists nothing is set up and the call only logs.
				if (AudioManager.AudioPoolExists == false)
				{
					Debug.LogWarning( "Cannot start an audio mixer snapshots transition if the AudioManager is not initialised" );
					return;
				}
				if (fromSnapshot == null && toSnapshot == null)
				{
					Debug.LogWarning( "Null audio mixer snapshots! Cannot perform the transition." );
					return;
				}

				// With one snapshot missing, both slots hold the other, so the blend stays on that
				// snapshot throughout.
				if (fromSnapshot == null)   // interpolate to final snapshot
				{
					fromSnapshot = toSnapshot;
				}
				else if (toSnapshot == null) // interpolate to initial snapshot
				{
					toSnapshot = fromSnapshot;
				}

				// A running transition is already subscribed, so a restart first snaps the mixer
				// to the old target and reuses the subscription instead of adding a second
				// handler.
				if (IsTransitionStarted)	// restart the transition
				{
					if (snapshots[1] != null)
					{
						// reset the transition to final snapshot only
						snapshots[1].TransitionTo( 0.0f );
					}
				}
				else	// start the transition
				{
					AudioManager.Update += TransitionSnapshotsRoutine;
				}

				IsTransitionStarted = true;
				IsPaused = false;

				this.mixer = mixer;
				snapshots[0] = fromSnapshot;
				snapshots[1] = toSnapshot;
				timeStep = transitionTime / steps;

				stepCounter = 0;
				transitionPercentage = 0.0f;
				timeStepTimer = 0.0f;

				// Runs the first step at once, applying weights 1 and 0 in this same call.
				TransitionSnapshotsRoutine();
			}


			public void PauseTransition()
			{
				// Marks paused only while a transition is running; the routine then returns early
				// each update, freezing the timer.
				IsPaused = IsTransitionStarted;
			}


			public void ResumeTransition()
			{
				IsPaused = false;
			}


			private void TransitionSnapshotsRoutine()
			{
				if (IsPaused)
				{
					return;
				}

				// Each update either spends unscaled time on the current hold or, once the timer
				// is no longer positive, applies the next step; steps 0 to 19 set weights, step 20
				// snaps to the target and unsubscribes.
				if (stepCounter <= steps)
				{
					if (timeStepTimer > 0.0f)
					{
						timeStepTimer -= Time.unscaledDeltaTime;
					}
					else
					{
						if (stepCounter < steps)
						{
							// interpolate snapshot weights
							transitionPercentage = (float)stepCounter / steps;
							// Example: stepCounter 5 gives weights 0.75 and 0.25.
							weights[0] = 1.0f - transitionPercentage;
							weights[1] = transitionPercentage;

							// update the mixer with new interpolation data
							mixer.TransitionToSnapshots( snapshots, weights, 0.0f );

							timeStepTimer = timeStep;
							++stepCounter;
						}
						else
						{
							snapshots[1].TransitionTo( 0.0f );
							IsTransitionStarted = false;
							IsPaused = false;

							// After unsubscribing, IsTransitionStarted is false, so the next
							// StartTransition subscribes again.
							AudioManager.Update -= TransitionSnapshotsRoutine;
						}
					}
				}
			}
		}
	}
}
