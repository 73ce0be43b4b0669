using System.Collections.Generic;
using AudioTool;
using UnityEngine;

/// <summary>
/// Serializable pool data for this asset. This class handles a specific AudioClipPlayer prefab.
/// </summary>
[System.Serializable]
public class AudioPoolData
{
	public AudioClipPlayer Prefab;
	public int PreloadCount = 5;

	private List<AudioClipPlayer> audioClipPlayersPool;


	/// <summary>
	/// Creates or removes AudioClipPlayer instances so that the pool holds PreloadCount of them, ready to be requested using SpawnAudioPlayer.
	/// </summary>
	public void PopulatePool()
	{
		// A negative PreloadCount from the inspector is treated as zero.
		if (PreloadCount < 0)
		{
			PreloadCount = 0;
		}

		bool poolCreated = audioClipPlayersPool == null;
		if (poolCreated)
		{
			audioClipPlayersPool = new List<AudioClipPlayer>( PreloadCount );
		}

		// Can be called again to grow or shrink the idle pool to PreloadCount.
		if (audioClipPlayersPool.Count != PreloadCount)
		{
			var difference = audioClipPlayersPool.Count - PreloadCount;

			if (difference > 0) // We have too many unused AudioClipPlayers
			{
				for (var i = audioClipPlayersPool.Count - 1; i >= PreloadCount; i--)
				{
					AudioClipPlayer player = audioClipPlayersPool[i];

					if (player == null)
					{
						Debug.LogWarning( "AudioPool: an instance inside the pool has been destroyed!" );
					}
					else
					{
						GameObject.Destroy( player.gameObject );
					}

					audioClipPlayersPool.RemoveAt( i );
				}
			}
			else if (difference < 0) // We want more unused AudioClipPlayers
			{
				for (var i = 0; i < -difference; i++)
				{
					var newPlayer = GameObject.Instantiate( Prefab );

					// Despawn parents the new instance to the persistent AudioPool, deactivates it
					// and adds it to the idle list.
					Despawn( newPlayer );
				}
			}
		}
	}


	/// <summary>
	/// Gets an AudioClipPlayer from the pool. If the pool is empty, it will instantiate a new one and return it. The parent of the instance can be specified
	/// and by default it will use the persistent AudioPool transform. 
	/// </summary>
	public AudioClipPlayer SpawnAudioPlayer( Transform parent = null )
	{
		AudioClipPlayer instance = null;
		var pool = audioClipPlayersPool;

		// Takes the most recently despawned instance and skips entries whose objects were
		// destroyed while pooled.
		while (pool.Count > 0 && instance == null)
		{
			instance = pool[pool.Count - 1];
			pool.RemoveAt( pool.Count - 1 );

			if (instance == null)
			{
				Debug.LogWarning( "AudioPool: an instance inside the pool has been destroyed! Skipping." );
			}
		}

		if (instance == null)
		{
			instance = GameObject.Instantiate( Prefab );
		}
		else
		{
			instance.gameObject.SetActive( true );
		}

		if (parent != null)
		{
			instance.transform.SetParent( parent );
			// Puts the player at its new parent's position.
			instance.transform.localPosition = Vector3.zero;
		}
		else
		{
			instance.transform.SetParent( AudioTool.AudioPool.PersistentInstance.transform );
		}

		instance.Pool = this;
		// Resets the AudioSource settings to the prefab's, so changes made on an earlier use do
		// not carry over.
		instance.Copy( Prefab );

		return instance;
	}


	/// <summary>
	/// Despawns the AudioClipPlayer. The instance is placed inside the pool again, and will be available when this pool is requested.
	/// Sets the GameObject in an inactive state, parents it to the AudioPool persistent transform.
	/// </summary>
	public void Despawn( AudioClipPlayer instance )
	{
		if (instance != null)
		{
			// Passing the prefab itself is ignored, so the asset is never deactivated or
			// reparented.
			if (instance == Prefab)
			{
				// don't despawn the prefab
			}
			else
			{
				instance.Copy( Prefab );

				instance.transform.SetParent( AudioTool.AudioPool.PersistentInstance.transform );
				instance.gameObject.SetActive( false );
				instance.transform.position = Vector3.zero;
				instance.transform.localPosition = Vector3.zero;

				if (AudioTool.AudioPool.KeepAudioClipNameOnDespawn == false)
				{
					instance.name = Prefab.name;
				}

				audioClipPlayersPool.Add( instance );
				instance.Pool = null;
			}
		}
	}
}
