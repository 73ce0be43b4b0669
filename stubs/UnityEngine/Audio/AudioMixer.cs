// Stand-in for Unity's UnityEngine.Audio.AudioMixer, AudioMixerGroup and AudioMixerSnapshot: a
// mixer records the snapshot blend it was last told to reach; nothing is mixed.
namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private AudioMixerSnapshot[] blendSnapshots;
        private float[] blendWeights;

        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            blendSnapshots = (AudioMixerSnapshot[])snapshots.Clone();
            blendWeights = (float[])weights.Clone();
        }
    }

    public class AudioMixerGroup : Object
    {
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer;

        public void TransitionTo(float timeToReach)
        {
            audioMixer.TransitionToSnapshots(new[] { this }, new[] { 1f }, timeToReach);
        }
    }
}
