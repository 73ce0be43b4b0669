/*
 * Holds a serialized list of audio events of type T as an asset, and builds a name lookup for them
 * at initialisation. The static Initalise loads every ScriptableObject in
 * AudioManager.AudioBanksFolder through Resources and calls each bank's explicit Initalise. That
 * call hooks the bank to AudioManager.Update, so every event gets its Update each tick, and fills
 * the name dictionary. PlayEvent and SetEventVolumeScaler rely on that dictionary, so they do
 * nothing useful before initialisation.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AudioTool
{
    public class AudioBank<T> : ScriptableObject, IAudioBank where T : AudioEvent
    {
        [System.NonSerialized]
        private bool isInitialised;
        public List<T> AudioEvents = new List<T>();
        /// <summary>
        /// Filled only by Initalise, so an empty dictionary is what PlayEvent and
        /// SetEventVolumeScaler read as "not initialised".
        /// </summary>
        private Dictionary<string, T> audioEventsByName = new Dictionary<string, T>();

        public static void Initalise()
        {
            // The cast runs lazily inside the foreach, so any asset in that folder that does not
            // implement IAudioBank throws InvalidCastException.
            var audioBanks = Resources.LoadAll<ScriptableObject>(AudioManager.AudioBanksFolder).Select(x => (IAudioBank)x);
            foreach (var bank in audioBanks)
            {
                bank.Initalise();
            }
        }

        /// <summary>
        /// Run it once per bank: a second call subscribes the handlers again, and every name then
        /// fails the ContainsKey check and logs an error.
        /// </summary>
        void IAudioBank.Initalise()
        {
            AudioManager.Update += OnAudioManagerUpdate;
            AudioPool.PersistentInstance.Destroyed += AudioPoolOnDestroyed;

            foreach (var audioEvent in AudioEvents)
            {
                // The first event with a given name wins. If two events are named "Hit", the
                // second logs an error and is reachable only by index, though it still gets
                // updated.
                if (!string.IsNullOrEmpty(audioEvent.EventName) && !audioEventsByName.ContainsKey(audioEvent.EventName))
                {
                    audioEventsByName.Add(audioEvent.EventName, audioEvent);
                }
                else
                {
                    Debug.LogError("Invalid or existing audio event name! Skipping");
                }
            }

            isInitialised = true;
        }

        private void AudioPoolOnDestroyed()
        {
        }

        private void OnAudioManagerUpdate()
        {
            for (int i = 0; i < AudioEvents.Count; i++)
            {
                AudioEvents[i].Update();
            }
        }

        public T GetEvent(int eventIndex)
        {
            // With three events, an index of 3 or -1 returns null rather than throwing.
            if (eventIndex >= 0 && eventIndex < AudioEvents.Count)
            {
                return AudioEvents[eventIndex];
            }
            return null;
        }

        public AudioEvent PlayEvent(string eventName)
        {
            // This is also true for an initialised bank whose event names were all empty or
            // duplicated.
            if (audioEventsByName.Count == 0)
            {
                Debug.LogWarning("There are no audio events or the audio bank is not initialised. If no built-in scripts are being used don't forget to call AudioManager.Initialise()");
                return null;
            }

            T audioEvent;
            if (audioEventsByName.TryGetValue(eventName, out audioEvent))
            {
                // Name-based playback always plays at the world origin.
                audioEvent.Play(Vector3.zero);
            }
            else
            {
                Debug.LogWarningFormat("The audio event with name {0} does not exist", eventName);
            }

            // When the lookup fails, audioEvent is null, so the caller gets null.
            return audioEvent;
        }

        public bool ContainsEvent(string eventName)
        {
            // Outside play mode, or before initialisation, a linear scan of the list answers
            // instead. That lets the editor validate names early.
            if (Application.isPlaying && isInitialised)
            {
                return audioEventsByName.ContainsKey(eventName);
            }

            for (int i = 0; i < AudioEvents.Count; i++)
            {
                if (AudioEvents[i].EventName == eventName)
                {
                    return true;
                }
            }

            return false;
        }

        public void SetEventVolumeScaler(string eventName, float volume)
        {
            if (audioEventsByName.Count == 0)
            {
                Debug.LogWarning("There are no audio events or the audio bank is not initialised. If no built-in scripts are being used don't forget to call AudioManager.Initialise()");
                return;
            }

            T audioEvent;
            // An unknown name is ignored without a warning. The value is not clamped here; Play
            // clamps it to the 0–1 range.
            if (audioEventsByName.TryGetValue(eventName, out audioEvent))
            {
                audioEvent.VolumeScaler = volume;
            }
        }

        public string AssetName { get { return name; } }
    }
}
