namespace AudioTool
{
    /// <summary>
    /// The plainest event: one track, played at its prefab's volume times VolumeScaler.
    /// </summary>
    [System.Serializable]
    public class SimpleAudioEvent : AudioEvent
    {
        public AudioTrack AudioTrack = new AudioTrack();

        public override IAudioTrack Track { get { return AudioTrack; } }

        protected override float GetPlayVolume()
        {
            return AudioTrack.Prefab.AudioSourceSettings.Volume;
        }
    }
}
