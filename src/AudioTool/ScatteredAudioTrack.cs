/*
 * A track that replays its prefab as one-shots at random intervals once a start time has passed.
 * The owner calls Update with its own elapsed time and a parent transform. Three fields form the
 * state machine: wait for StartTime, play, count down a random interval, then play again. Both
 * stop methods reset that state, so playback waits for StartTime anew. WillPlay lets a subscriber
 * adjust the volume of each play.
 */
using UnityEngine;

namespace AudioTool
{
    [System.Serializable]
    public class ScatteredAudioTrack : AudioTrack
    {
        public float StartTime;
        public float MinInterval;
        public float MaxInterval;

        /// <summary>
        /// Seconds left before the next play; it counts down by Time.deltaTime.
        /// </summary>
        private float intervalTimer;
        private bool newPlaybackStarted;
        /// <summary>
        /// Set after the first interval ends, so later plays no longer wait on trackElapsedTime.
        /// </summary>
        private bool startTimeElapsed;

        /// <summary>
        /// The volume is passed by ref so a handler can change it for a single play.
        /// </summary>
        public delegate void PlayEventHandler(ref float volume);

        public PlayEventHandler WillPlay;

        public ScatteredAudioTrack()
        {
        }

        public void Update(float trackElapsedTime, Transform parent)
        {
            if (!newPlaybackStarted)
            {
                // With StartTime 2 and intervals 1 to 3, the first play happens once elapsed time
                // reaches 2. If the pick is 1.7, the next play comes about 1.7 seconds of frames
                // later.
                if (startTimeElapsed || trackElapsedTime >= StartTime)
                {
                    // If both bounds are 0 or less, the timer never counts down, so the track
                    // plays once and then waits until a stop resets it.
                    intervalTimer = Random.Range(MinInterval, MaxInterval);

                    // Playback must be one-shot because the interval, not looping, controls
                    // repetition.
                    Prefab.AudioSourceSettings.Loop = false; // Force looping off
                    // A local float copy, so WillPlay changes only this play's volume and leaves
                    // the prefab setting alone.
                    var volume = Prefab.AudioSourceSettings.Volume;
                    if (WillPlay != null)
                    {
                        WillPlay(ref volume);
                    }
                    Play(parent, volume);
                    
                    newPlaybackStarted = true;
                }
            }
            else if (intervalTimer > 0f)
            {
                // Timing follows frame time, so Update must be called once per frame for the
                // intervals to hold.
                intervalTimer -= Time.deltaTime;
                if (intervalTimer <= 0f)
                {
                    newPlaybackStarted = false;
                    startTimeElapsed = true;
                }
            }
        }

        public override void Stop(bool stopLoopWithFadeOut)
        {
            base.Stop(stopLoopWithFadeOut);
            // Clearing all three flags sends the next Update back to waiting for StartTime.
            intervalTimer = 0f;
            newPlaybackStarted = false;
            startTimeElapsed = false;
        }

        public override void StopAllEmittedInstances()
        {
            base.StopAllEmittedInstances();
            intervalTimer = 0f;
            newPlaybackStarted = false;
            startTimeElapsed = false;
        }

        /// <summary>
        /// Timing settings are copied only when the source is also a ScatteredAudioTrack. Runtime
        /// state and WillPlay are never copied.
        /// </summary>
        public override void Copy(IAudioTrack source)
        {
            base.Copy(source);

            var src = source as ScatteredAudioTrack;
            if (src != null)
            {
                StartTime = src.StartTime;
                MinInterval = src.MinInterval;
                MaxInterval = src.MaxInterval;
            }
        }
    }
}
