// Stand-in for Unity's UnityEngine.ParticleSystem (no particles are drawn): playing starts on
// activation when playOnAwake is set, or on Play(); emission lasts main.duration seconds of game
// time unless main.loop is set, and stops when the object is deactivated or Stop() is called.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [SerializeField] float duration = 5f;
        [SerializeField] bool loop = true, playOnAwake = true;
        bool playing;
        float startTime;

        public MainModule main => new MainModule(this);
        public bool isEmitting => playing && (loop || Time.time - startTime < duration);

        public void Play() { playing = true; startTime = Time.time; }
        public void Stop() => playing = false;

        // The engine calls this when the object becomes active or inactive in the hierarchy.
        internal void SetActiveInternal(bool active)
        {
            if (!active) Stop();
            else if (playOnAwake && !playing) Play();
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float duration { get => system.duration; set => system.duration = value; }
            public bool loop { get => system.loop; set => system.loop = value; }
            public bool playOnAwake { get => system.playOnAwake; set => system.playOnAwake = value; }
        }
    }
}
