/*
 * Contract for a playable audio track that starts with no target, under a parent transform or at a
 * world position, optionally at a given volume, and can also be stopped, paused, volume-scaled,
 * updated, queried and copied from another track.
 */
using UnityEngine;

namespace AudioTool
{
    public interface IAudioTrack
    {
        void Play();
        void Play(Transform parent);
        void Play(Vector3 position);
        void Play(Transform parent, float volume);
        void Play(Vector3 position, float volume);
        void Stop(bool stopLoopWithFadeOut);
        void StopAllEmittedInstances();
        void Pause(bool pause);
        void ScaleVolume(float volumeScaler);
        void Update();
        bool IsPlaying();
        void Copy(IAudioTrack source);
    }
}
