// Stand-in for UnityEngine's Time: simulated time that advances by Host.FrameTime per frame
// (scaled by timeScale for the scaled values).
namespace UnityEngine
{
    public static class Time
    {
        static double scaledTime, realTime;   // doubles, so long runs keep their precision
        static float scaledDelta, realDelta;
        static float scale = 1f;
        internal static float fixedAccumulator;
        internal static bool inFixedStep;   // inside FixedUpdate/physics, deltaTime is fixedDeltaTime

        public static float time { get { return (float)scaledTime; } }
        internal static double timeAsDouble { get { return scaledTime; } }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : scaledDelta; } }
        public static float unscaledTime { get { return (float)realTime; } }
        public static float unscaledDeltaTime { get { return realDelta; } }
        /// <summary>
        /// Advances only by the simulated frame time in BeginFrame, unlike Unity, where it reads
        /// the real clock and changes within a frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)realTime; } }
        internal static double realtimeAsDouble { get { return realTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        internal static void BeginFrame(float frameTime)
        {
            frameCount++;
            realDelta = frameTime;
            realTime += frameTime;
            scaledDelta = frameTime * scale;
            scaledTime += scaledDelta;
        }

        internal static void Reset()
        {
            scaledTime = realTime = 0;
            scaledDelta = realDelta = fixedAccumulator = 0f;
            scale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
            inFixedStep = false;
        }
    }
}
