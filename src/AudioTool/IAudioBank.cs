/*
 * Contract for an audio asset that exposes its name, an initialise step, and playing, lookup and
 * volume scaling of events by event name.
 */
namespace AudioTool
{
    public interface IAudioBank
    {
        void Initalise();
        AudioEvent PlayEvent(string eventName);
        bool ContainsEvent(string eventName);
        void SetEventVolumeScaler(string eventName, float volume);
        string AssetName { get; }
    }
}
