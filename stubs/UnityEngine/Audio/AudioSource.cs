// Stand-in for Unity's UnityEngine.AudioSource and AudioRolloffMode: the source's settings, and
// playback whose position runs with unscaled frame time times the pitch, ending at the clip's end
// unless looping (a loop wraps). Nothing is heard.
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public int priority = 128;
        public float panStereo;
        public float spatialBlend;
        public float reverbZoneMix = 1f;
        public float dopplerLevel = 1f;
        public float spread;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public bool bypassEffects;
        public bool bypassListenerEffects;
        public bool bypassReverbZones;
        public bool ignoreListenerPause;
        public bool ignoreListenerVolume;
        public bool spatialize;
        public bool playOnAwake = true;
        public AudioMixerGroup outputAudioMixerGroup;

        [NonSerialized] private bool playing, paused;
        [NonSerialized] private float position;

        /// <summary>
        /// Read-only in this stub, where Unity's AudioSource.time can also be set to seek within
        /// the clip.
        /// </summary>
        public float time { get { return position; } }

        public int timeSamples { get { return clip != null ? Mathf.Min(Mathf.FloorToInt(position * clip.frequency), clip.samples) : 0; } }

        public void Play()
        {
            if (clip == null) return;
            playing = true;
            paused = false;
            position = 0f;
        }

        public void Stop()
        {
            playing = paused = false;
            position = 0f;
        }

        public void Pause() { paused = playing; }

        public void UnPause() { paused = false; }

        private void Step()
        {
            if (!playing || paused) return;
            position += Time.unscaledDeltaTime * pitch;
            if (position < clip.length) return;
            if (loop) position %= clip.length;
            else Stop();
        }

        public static void StepAllInternal()
        {
            foreach (var source in FindObjectsOfType<AudioSource>())
            {
                if (source.isActiveAndEnabled) source.Step();
            }
        }

        // Sources keep no static state; Engine.Reset destroys them with their objects.
        public static void ResetInternal()
        {
        }
    }
}
