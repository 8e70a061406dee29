// Stand-in for Unity's UnityEngine.Screen and UnityEngine.Cursor (engine not available here): a fixed
// 1920x1080 window, and the cursor state as set.
namespace UnityEngine
{
    /// <summary>
    /// Screen and cursor settings live in static properties, and each class's Reset puts every one
    /// back to its starting value.
    /// </summary>
    public enum FullScreenMode
    {
        FullScreenWindow = 1
    }

    public enum CursorLockMode
    {
        None = 0
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

        internal static void Reset()
        {
            width = 1920;
            height = 1080;
            fullScreen = true;
            fullScreenMode = FullScreenMode.FullScreenWindow;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }

        internal static void Reset()
        {
            visible = true;
            lockState = CursorLockMode.None;
        }
    }
}
