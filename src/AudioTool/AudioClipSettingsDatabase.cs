/*
 * Maps AudioClips to their AudioClipSettings through an asset loaded from Resources in play mode.
 * Entries are edited as a serialized list only outside play mode. At play time, Initialise copies
 * them once into a dictionary that TryGetSettings reads, so Initialise must run before any lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AudioTool
{
	public class AudioClipSettingsDatabase : ScriptableObject
	{
		[Serializable] 
		class Entry
		{
			public AudioClip		AudioClip;
			public AudioClipSettings	Settings;
		}

		[SerializeField, HideInInspector] List<Entry>	entries = new List<Entry>();

		Dictionary<AudioClip, AudioClipSettings>		settings;
		
		static AudioClipSettingsDatabase				instance;
		public static AudioClipSettingsDatabase Instance 
		{ 
			get 
			{ 
				// Outside play mode this returns null unless an instance was already loaded.
				if (instance == null && Application.isPlaying)
				{
					instance = Resources.Load<AudioClipSettingsDatabase>("AudioToolProResources/AudioClipSettingsDatabase");
				}
				return instance; 
			}
		}

		public static void Initialise()
		{
			AudioClipSettingsDatabase instance = Instance;
			if (instance == null) return;
			
			// The dictionary is built only once per run. Entries with a null clip are skipped, and
			// AddSettings keeps clips unique so Add never meets a duplicate.
			if (Application.isPlaying && instance.settings == null)
			{
				instance.settings = new Dictionary<AudioClip, AudioClipSettings>();
				foreach (var entry in instance.entries)
				{
					if (entry.AudioClip != null) instance.settings.Add(entry.AudioClip, entry.Settings);
					else Debug.LogWarning("Null AudioClip detected. Skipping");
				}
				Debug.Log("AudioClipSettingsDatabase initialised.");
			}
		}

		public bool AddSettings(AudioClip audioClip, AudioClipSettings settings)
		{
			if (Application.isPlaying)
			{
				Debug.LogWarning("Cannot add entries to the AudioClipSettingsDatabase while the Application is playing!");
				return false;
			}
			
			// A clip that is already listed is rejected, and its existing settings stay.
			if (entries.Find(x => x.AudioClip == audioClip) == null)
			{
				entries.Add(new Entry { AudioClip = audioClip, Settings = settings });
				return true;
			}
			else
			{
				Debug.LogWarning("Cannot add the new entry as the AudioClip '" + audioClip.name + "' already exists inside the AudioClipSettingsDatabase");
			}
			
			return false;
		}

		public bool RemoveSettings(AudioClip audioClip)
		{
			if (Application.isPlaying)
			{
				Debug.LogWarning("Cannot remove entries from the AudioClipSettingsDatabase while the Application is playing!");
				return false;
			}
			var entry = entries.Find(x => x.AudioClip == audioClip);
			if (entry == null)
			{
				Debug.LogWarning("Cannot remove the entry as the AudioClip '" + audioClip.name + "' does not exist inside the AudioClipSettingsDatabase");
			}
			// If the clip is not listed, this still returns false after the warning.
			return entries.Remove(entry);
		}

		public bool	TryGetSettings(AudioClip audioClip, out AudioClipSettings settings)
		{
			// Reads only the dictionary built by Initialise, not the serialized list.
			return this.settings.TryGetValue(audioClip, out settings);
		}
	}
}
