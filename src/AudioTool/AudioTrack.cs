using UnityEngine;

namespace AudioTool
{
    /// <summary>
    /// One clip played through an AudioClipPlayer prefab from the pool. Stop and Pause reach the
    /// latest instance, through the track's handler; StopAllEmittedInstances reaches every
    /// instance of the clip.
    /// </summary>
    [System.Serializable]
    public class AudioTrack : IAudioTrack
    {
        public AudioClipPlayer Prefab;
        public AudioClip AudioClip;

        [System.NonSerialized]
        private AudioManager.AudioHandler handler;

        public AudioTrack()
        {
        }

        /// <summary>
        /// The track is plain data inside an asset, so its handler is owned by the persistent pool
        /// object, which outlives every scene. A handler whose owner is gone is replaced.
        /// </summary>
        private AudioManager.AudioHandler Handler
        {
            get
            {
                if (handler == null || handler.Owner == null)
                {
                    handler = AudioManager.AudioHandler.Get(AudioPool.PersistentInstance);
                }
                return handler;
            }
        }

        public void Play()
        {
            Play((Transform)null);
        }

        public void Play(Transform parent)
        {
            Play(parent, Prefab.AudioSourceSettings.Volume);
        }

        public void Play(Vector3 position)
        {
            Play(position, Prefab.AudioSourceSettings.Volume);
        }

        public void Play(Transform parent, float volume)
        {
            var prefabVolume = SetPrefabVolume(volume);
            Handler.Play(Prefab, AudioClip, parent);
            SetPrefabVolume(prefabVolume);
        }

        public void Play(Vector3 position, float volume)
        {
            var prefabVolume = SetPrefabVolume(volume);
            Handler.Play(Prefab, AudioClip, position);
            SetPrefabVolume(prefabVolume);
        }

        /// <summary>
        /// The pool copies the prefab's settings onto the player it spawns, so the play volume
        /// goes through the prefab for that one spawn; a fade-in then also ends at this volume.
        /// Returns the volume it replaced.
        /// </summary>
        private float SetPrefabVolume(float volume)
        {
            var previous = Prefab.AudioSourceSettings.Volume;
            Prefab.AudioSourceSettings.Volume = volume;
            return previous;
        }

        /// <summary>
        /// Nothing to do once the latest instance has ended: the handler is then no longer valid.
        /// </summary>
        public virtual void Stop(bool stopLoopWithFadeOut)
        {
            if (!IsPlaying()) { return; }

            if (stopLoopWithFadeOut)
            {
                handler.StopLoopWithFadeOut();
            }
            else
            {
                handler.Stop();
            }
        }

        /// <summary>
        /// Earlier instances are no longer reachable through the handler, so every player of the
        /// clip is stopped.
        /// </summary>
        public virtual void StopAllEmittedInstances()
        {
            AudioManager.StopAudio(AudioClip);
        }

        public void Pause(bool pause)
        {
            if (!IsPlaying()) { return; }

            if (pause)
            {
                handler.Pause();
            }
            else
            {
                handler.UnPause();
            }
        }

        /// <summary>
        /// Scales the prefab's volume, the base every play starts from.
        /// </summary>
        public void ScaleVolume(float volumeScaler)
        {
            if (!IsPlaying()) { return; }

            handler.AudioSourceSettings.Volume = Prefab.AudioSourceSettings.Volume * volumeScaler;
        }

        /// <summary>
        /// A single clip needs nothing per frame: the AudioManager updates its players.
        /// </summary>
        public void Update()
        {
        }

        /// <summary>
        /// True from Play until the latest instance has ended, including while it waits for its
        /// volume distribution to start it.
        /// </summary>
        public bool IsPlaying()
        {
            return handler != null && handler.IsValid;
        }

        public virtual void Copy(IAudioTrack source)
        {
            var src = source as AudioTrack;
            if (src != null)
            {
                Prefab = src.Prefab;
                AudioClip = src.AudioClip;
            }
        }
    }
}
