// Stand-in for Unity's UnityEngine.Input (engine not available here): the keyboard and mouse state of the
// current frame. The user's hands are the stand-in-only setters (SetKey, SetMouseButton, SetMousePosition),
// called by the host and the tests. A press shows in GetKeyDown (and a release in
// GetKeyUp) during the first frame after it, even when press and release both came before that frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly object s_Lock = new object();
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_PendingDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_PendingUp = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        private static string s_PendingString = "";

        public static Vector3 mousePosition { get; private set; }

        public static string inputString { get; private set; } = "";

        public static Vector2 mouseScrollDelta => new Vector2(0f, GetAxis("Mouse ScrollWheel") * 10f);

        public static bool GetKey(KeyCode key)
        {
            lock (s_Lock) return s_Held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            lock (s_Lock) return s_Down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            lock (s_Lock) return s_Up.Contains(key);
        }

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);

        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        public static float GetAxis(string axisName)
        {
            lock (s_Lock) return s_Axes.TryGetValue(axisName, out float v) ? v : 0f;
        }

        // ---- stand-in only: the user's keyboard and mouse ----

        public static void SetKey(KeyCode key, bool pressed)
        {
            lock (s_Lock)
            {
                if (pressed && s_Held.Add(key)) s_PendingDown.Add(key);
                else if (!pressed && s_Held.Remove(key)) s_PendingUp.Add(key);
            }
        }

        public static void SetMouseButton(int button, bool pressed) => SetKey(KeyCode.Mouse0 + button, pressed);

        public static void SetMousePosition(Vector3 position) => mousePosition = position;

        internal static void BeginFrame()
        {
            lock (s_Lock)
            {
                s_Down = new HashSet<KeyCode>(s_PendingDown);
                s_Up = new HashSet<KeyCode>(s_PendingUp);
                s_PendingDown.Clear();
                s_PendingUp.Clear();
                inputString = s_PendingString;
                s_PendingString = "";
            }
        }

        internal static void EndFrame()
        {
            lock (s_Lock) inputString = "";
        }

        internal static void Reset()
        {
            lock (s_Lock)
            {
                s_Held.Clear();
                s_PendingDown.Clear();
                s_PendingUp.Clear();
                s_Down = new HashSet<KeyCode>();
                s_Up = new HashSet<KeyCode>();
                s_Axes.Clear();
                s_PendingString = "";
                inputString = "";
                mousePosition = Vector3.zero;
            }
        }
    }
}
