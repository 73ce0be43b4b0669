// Stand-in for Unity's UnityEngine.Time: frames of exactly 1/60 s of unscaled time (so runs
// repeat), scaled time and deltaTime by timeScale, fixed steps of fixedDeltaTime (0.02); inside a
// fixed step time and deltaTime give the fixed values as in Unity. Real time is the unscaled time.
namespace UnityEngine
{
    public static class Time
    {
        internal static double now, fixedNow, unscaledNow;
        internal static bool inFixedStep;
        private static float frameDelta;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount;

        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
        public static float unscaledDeltaTime { get { return 1f / Engine.FrameRate; } }
        public static float time { get { return (float)(inFixedStep ? fixedNow : now); } }
        public static float fixedTime { get { return (float)fixedNow; } }
        public static float unscaledTime { get { return (float)unscaledNow; } }
        public static float realtimeSinceStartup { get { return (float)unscaledNow; } }

        internal static void Advance()
        {
            frameDelta = unscaledDeltaTime * timeScale;
            now += frameDelta;
            unscaledNow += 1.0 / Engine.FrameRate;
        }

        internal static void Reset()
        {
            now = fixedNow = unscaledNow = 0;
            frameDelta = 0;
            inFixedStep = false;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
