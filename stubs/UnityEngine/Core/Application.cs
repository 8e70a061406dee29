// Stand-in for Unity's UnityEngine.Application (engine not available here): the paths (under the output
// folder: StreamingAssets/, PersistentData/, and dataPath = <output>/Data so that its parent is the
// program's folder as in a Unity player), Quit (sets Engine.QuitRequested), frame-rate settings, the
// system language (from the current UI culture) and the log callbacks.
// Stand-in only: SetPersistentDataPath(string) points persistentDataPath (and PlayerPrefs) elsewhere.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static string s_PersistentDataPath;

        private static string BaseDir => AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

        public static string streamingAssetsPath => Path.Combine(BaseDir, "StreamingAssets");

        public static string dataPath => Path.Combine(BaseDir, "Data");

        public static string persistentDataPath
        {
            get
            {
                string p = s_PersistentDataPath ?? Path.Combine(BaseDir, "PersistentData");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static void SetPersistentDataPath(string path)
        {
            s_PersistentDataPath = path;
            PlayerPrefs.Reset();
        }

        public static bool IsPlaying(Object obj) => true;

        /// <summary>
        /// This value is only stored: Engine.Frame advances by whatever dt it is given. Unity, by
        /// contrast, paces frames to this rate.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo c = CultureInfo.CurrentUICulture;
                switch (c.TwoLetterISOLanguageName)
                {
                    case "zh":
                        return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK")
                            ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                    case "en": return SystemLanguage.English;
                    case "ja": return SystemLanguage.Japanese;
                    case "ko": return SystemLanguage.Korean;
                    case "de": return SystemLanguage.German;
                    case "fr": return SystemLanguage.French;
                    case "es": return SystemLanguage.Spanish;
                    case "it": return SystemLanguage.Italian;
                    case "pt": return SystemLanguage.Portuguese;
                    case "ru": return SystemLanguage.Russian;
                    // Any other language gives Unknown here, though Unity also recognises many
                    // more, such as Dutch or Polish.
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        public static event LogCallback logMessageReceived;

        public static event LogCallback logMessageReceivedThreaded;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            // Both events fire on whichever thread logged the message, so logMessageReceived can
            // run off the main thread here. Unity raises it only for main-thread messages.
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }

        public static void Quit() => Engine.QuitRequested = true;

        internal static void Reset()
        {
            s_PersistentDataPath = null;
            targetFrameRate = -1;
            runInBackground = false;
            logMessageReceived = null;
            logMessageReceivedThreaded = null;
        }
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }
}
