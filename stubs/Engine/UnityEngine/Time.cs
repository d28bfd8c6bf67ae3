// Stand-in for the engine's Time: every frame advances by the fixed EngineLoop.deltaTime (scaled by timeScale for game time),
// so that runs repeat; realtimeSinceStartup advances with the frames too.
namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1f;

        public static float deltaTime { get; private set; } = 1f / 60f;
        public static float unscaledDeltaTime { get; private set; } = 1f / 60f;
        /// <summary>
        /// Gives the raw deltaTime, unlike the engine, which smooths it over recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Equals time here, whereas in the engine it moves in fixedDeltaTime steps.
        /// </summary>
        public static float fixedTime { get { return time; } }
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static int frameCount { get; private set; }
        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0 ? 0 : value; }
        }

        static float levelLoadTime;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * scale;
            unscaledTime += dt;
            time += deltaTime;
        }

        internal static void LevelLoaded() { levelLoadTime = time; }

        internal static void Reset()
        {
            scale = 1f; deltaTime = EngineLoop.deltaTime; unscaledDeltaTime = EngineLoop.deltaTime; time = 0; unscaledTime = 0; frameCount = 0; levelLoadTime = 0;
        }
    }
}
