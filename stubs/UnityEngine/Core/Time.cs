// Stand-in for Unity's UnityEngine.Time (engine not available here): game time advanced by Engine.Frame
// (scaled by timeScale), unscaled time and frame count.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float smoothDeltaTime { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = smoothDeltaTime = timeSinceLevelLoad = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            smoothDeltaTime = frameCount == 1 ? deltaTime : smoothDeltaTime + (deltaTime - smoothDeltaTime) * 0.2f;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
        }
    }
}
