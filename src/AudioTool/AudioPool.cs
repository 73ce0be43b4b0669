using System;
using System.Collections.Generic;
using AudioTool;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;

namespace AudioTool
{
	/// <summary>
	/// MonoBehaviour implementation of an audio player pool. This class will keep a certain number of pre-instantiated prefabs ready to be requested (SpawnAudioPlayer method).
	/// The way this class works is similar to a Singleton. Right before requesting an instance for the first time (SpawnAudioPlayer method), you should call the
	/// Initialise method, which will create the persistent object (an instance of the pool prefab loaded from AudioToolProResources/AudioPool) and keep it alive across
	/// scene loads. The persistent object forwards its Update, LateUpdate, scene loaded, application quit, pause and focus callbacks to the actions passed to Initialise.
	/// </summary>
	public class AudioPool : MonoBehaviour
	{
		// Subscribe to this event if you wish to receive a callback when the AudioPool instance is destroyed.
		public event Action Destroyed;

		public static bool KeepAudioClipNameOnDespawn = false;	
		public static bool LogPlay = false;

		/// <summary>
		/// The AudioPool instance that will live throughout the whole game
		/// </summary>
		public static AudioPool PersistentInstance { get; private set; }

		private AudioClipPlayer defaultAudioClipPlayerPrefab;

		public AudioClipPlayer DefaultAudioClipPlayerPrefab
		{
			get
			{
				if (defaultAudioClipPlayerPrefab == null)
				{
					defaultAudioClipPlayerPrefab = Resources.Load<AudioClipPlayer>( "AudioToolProResources/AudioPool/Prefabs/AudioClipPlayer" );
					if (defaultAudioClipPlayerPrefab == null)
					{
						throw new MissingReferenceException( "Couldn't load the default audio clip player prefab. Make sure it exists at AudioToolProResources/AudioPool/Prefabs/AudioClipPlayer.prefab" );
					}
				}
				return defaultAudioClipPlayerPrefab;
			}
		}

		[SerializeField]
		private List<AudioPoolData> pools; // a list of pools

		private static Action updateCallback;
		private static Action lateUpdateCallback;
		private static Action onApplicationQuitCallback;
		private static Action onApplicationPauseCallback;
		private static Action<int> onLevelWasLoadedCallback;
		private static Action<bool> onApplicationFocusCallback;


		/// <summary>
		/// Call this method if you wish to control when the pool object is created. This method might create a GameObject (if it doesn't already exist) with this script attached which will
		/// populate the pool based on the initial size value inside the inspector. 
		/// </summary>
		public static void Initialise( int clipPlayerPoolCount,
										Action updateCallback,
										Action lateUpdateCallback,
										Action onApplicationQuitCallback,
										Action onApplicationPauseCallback,
										Action<int> onLevelWasLoadedCallback,
										Action<bool> onApplicationFocusCallback )
		{
			if (PersistentInstance == null)
			{
				PersistentInstance = Resources.Load<AudioPool>( "AudioToolProResources/AudioPool/AudioPool" );
				PersistentInstance = Instantiate( PersistentInstance );

				DontDestroyOnLoad( PersistentInstance.gameObject );

				AudioPool.updateCallback = updateCallback;
				AudioPool.lateUpdateCallback = lateUpdateCallback;
				AudioPool.onApplicationQuitCallback = onApplicationQuitCallback;
				AudioPool.onApplicationPauseCallback = onApplicationPauseCallback;
				AudioPool.onLevelWasLoadedCallback = onLevelWasLoadedCallback;
				AudioPool.onApplicationFocusCallback = onApplicationFocusCallback;

				for (int i = PersistentInstance.pools.Count - 1; i >= 0; --i)
				{
					if (PersistentInstance.pools[i].Prefab == null)
					{
						PersistentInstance.pools.RemoveAt( i );
						Debug.LogWarning( "AudioPool: pool with null prefab reference removed." );
					}
				}

				for (var i = 0; i < PersistentInstance.pools.Count; ++i)
				{
					PersistentInstance.pools[i].PopulatePool();
				}
				SceneManager.sceneLoaded += PersistentInstance.OnSceneLoaded;
			}
		}


		private void Update()
		{
			if (updateCallback != null)
			{
				updateCallback();
			}
		}


		private void LateUpdate()
		{
			if (lateUpdateCallback != null)
			{
				lateUpdateCallback();
			}
		}


		private void OnSceneLoaded( Scene scene, LoadSceneMode loadSceneMode )
		{
			if (onLevelWasLoadedCallback != null)
			{
				onLevelWasLoadedCallback( scene.buildIndex );
			}
		}


		private void OnDestroy()
		{
			if (Destroyed != null)
			{
				Destroyed();
			}
		}


		private void OnApplicationQuit()
		{
			if (onApplicationQuitCallback != null)
			{
				onApplicationQuitCallback();
			}
		}


		private void OnApplicationPause()
		{
			if (onApplicationPauseCallback != null)
			{
				onApplicationPauseCallback();
			}
		}


		private void OnApplicationFocus( bool focus )
		{
			if (onApplicationFocusCallback != null)
			{
				onApplicationFocusCallback( focus );
			}
		}


		/// <summary>
		/// Requests an AudioClipPlayer instance from the pool of the given prefab. A previously instantiated prefab will be provided. The pool will take care of creating
		/// a new instance if it is empty. The instance's parent will be set to the AudioPool persistent GameObject unless you specify a specific parent
		/// (for example, if you wish to link the AudioClipPlayer to an enemy unit).
		/// </summary>
		public static AudioClipPlayer SpawnAudioPlayer( AudioClipPlayer prefab, Transform parent = null )
		{
			AudioPoolData pool = PersistentInstance.pools.Find( x => x.Prefab == prefab );
#if DEVELOPMENT_BUILD
			if (LogPlay && parent != null && parent.gameObject != null)
			{
				Debug.LogFormat( "Play {0} on {1}", prefab.name, parent.gameObject.name );
			}
#endif
			return pool.SpawnAudioPlayer( parent );
		}


		/// <summary>
		/// Despawns the specified AudioClipPlayer instance. The instance will go back into the passed pool object and the GameObject will be
		/// moved back to the AudioPool persistent transform. Sets the GameObject in an inactive state.
		/// This should not usually be called directly. For example, despawning AudioClipPlayerCollection as a whole would leave out inner AudioClipPlayers.
		/// The proper way of despawning an AudioClipPlayerCollection instance is to call its Despawn() method.
		/// When dealing with an AudioClipPlayer, you should not need to despawn it. You should use Play() and Stop() instead.
		/// </summary>
		public static void Despawn( AudioPoolData pool, AudioClipPlayer instance )
		{
			if (PersistentInstance == null)
			{
				Debug.LogWarning( "The AudioPool has been destroyed! This should never happen unless no audio is being used. Creating a new one." );
				return;
			}
			pool.Despawn( instance );
		}
	}
}
