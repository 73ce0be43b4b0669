/*
 * Abstract base for a named audio event that forwards play, stop and pause to a track supplied by
 * a subclass. Every operation does nothing outside play mode or when Track is null. The 0–1
 * VolumeScaler is multiplied into the subclass's base volume at play time. Changes made later are
 * pushed to the track by Update, and previousVolumeScaler records the last value that was applied.
 */
using UnityEngine;

namespace AudioTool
{
    public abstract class AudioEvent
    {
        public string EventName;

        [Range(0, 1)]
        public float VolumeScaler = 1;
        /// <summary>
        /// The last scaler sent to the track; Update compares it with VolumeScaler to detect
        /// changes.
        /// </summary>
        private float previousVolumeScaler = 1;

        public abstract IAudioTrack Track { get; }

        protected AudioEvent()
        {
        }

        public virtual void Play(Transform parent)
        {
            if (!Application.isPlaying || Track == null) { return; }

            ClampVolumeScaler();

            // For example, a base volume of 0.8 with a scaler of 0.5 plays at 0.4.
            var playVolume = GetPlayVolume() * VolumeScaler;
            // The scaler is already in the play volume, so the next Update does not rescale.
            previousVolumeScaler = VolumeScaler;
            Track.Play(parent, playVolume);
        }

        public virtual void Play(Vector3 position)
        {
            if (!Application.isPlaying || Track == null) { return; }

            ClampVolumeScaler();

            var playVolume = GetPlayVolume() * VolumeScaler;
            previousVolumeScaler = VolumeScaler;
            // Same as the Transform overload, but plays at a world position.
            Track.Play(position, playVolume);
        }

        public virtual void Stop(bool stopLoopWithFadeOut = false)
        {
            if (Application.isPlaying && Track != null)
            {
                Track.Stop(stopLoopWithFadeOut);
            }
        }

        public virtual void StopAllEmittedInstances()
        {
            if (Application.isPlaying && Track != null)
            {
                Track.StopAllEmittedInstances();
            }
        }

        public virtual void Pause(bool pause)
        {
            if (Application.isPlaying && Track != null)
            {
                Track.Pause(pause);
            }
        }

		/// <summary>
		/// The unscaled volume for a new playback; Play applies VolumeScaler on top of it.
		/// </summary>
		protected abstract float GetPlayVolume ();

		public virtual void Update()
        {
            if (!Application.isPlaying || Track == null) { return; }

            // The track receives the scaler itself, not base times scaler, and only when it
            // changed. Unlike Play, this path does not clamp it.
            if (!VolumeScaler.IsEqualTo(previousVolumeScaler))
            {
                previousVolumeScaler = VolumeScaler;
                Track.ScaleVolume(VolumeScaler);
            }

            // The track is updated every tick, whether or not the scaler changed.
            Track.Update();
        }

        public virtual void Reset()
        {
            // previousVolumeScaler is left unchanged, so the next Update sees 1 as a change if the
            // last applied value differed.
            EventName = string.Empty;
            VolumeScaler = 1;
        }

        private void ClampVolumeScaler()
        {
            // Writes the clamped value back to the field, so 1.5 becomes 1 and -0.2 becomes 0.
            VolumeScaler = Mathf.Clamp01(VolumeScaler);
        }
    }
}
