// Stand-in for Unity's UnityEngine.Debug (engine not available here): log messages go to standard error
// (standard output is the host's terminal) and to Application.logMessageReceived; Debug.unityLogger
// turns them off or filters them. DrawRay/DrawLine draw nothing (no editor here).
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
        bool IsLogTypeAllowed(LogType logType);
        void Log(LogType logType, object message);
    }

    public class Logger : ILogger
    {
        private static readonly object s_Lock = new object();

        public bool logEnabled { get; set; } = true;

        public LogType filterLogType { get; set; } = LogType.Log;

        public bool IsLogTypeAllowed(LogType logType)
        {
            if (!logEnabled) return false;
            if (logType == LogType.Exception) return true;
            return filterLogType != LogType.Exception && logType <= filterLogType;
        }

        public void Log(LogType logType, object message) => Write(logType, ToText(message), "");

        internal void Write(LogType logType, string text, string stackTrace)
        {
            if (!IsLogTypeAllowed(logType)) return;
            lock (s_Lock)
            {
                string prefix = logType == LogType.Log ? "" : "[" + logType + "] ";
                Console.Error.WriteLine(prefix + text + (logType == LogType.Exception ? "\n" + stackTrace : ""));
            }
            Application.RaiseLog(text, stackTrace, logType);
        }

        internal static string ToText(object message) => message == null ? "Null" : message.ToString();
    }

    public static class Debug
    {
        private static readonly Logger s_Logger = new Logger();

        public static ILogger unityLogger => s_Logger;

        public static bool isDebugBuild => false;

        public static void Log(object message) => s_Logger.Write(LogType.Log, Logger.ToText(message), "");

        public static void Log(object message, Object context) => Log(message);

        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));

        public static void LogFormat(Object context, string format, params object[] args) => Log(string.Format(format, args));

        public static void LogWarning(object message) => s_Logger.Write(LogType.Warning, Logger.ToText(message), "");

        public static void LogWarning(object message, Object context) => LogWarning(message);

        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));

        public static void LogError(object message) => s_Logger.Write(LogType.Error, Logger.ToText(message), "");

        public static void LogError(object message, Object context) => LogError(message);

        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));

        public static void LogException(Exception exception) =>
            s_Logger.Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.ToString());

        public static void LogException(Exception exception, Object context) => LogException(exception);

        public static void LogAssertion(object message) => s_Logger.Write(LogType.Assert, Logger.ToText(message), "");

        public static void Assert(bool condition)
        {
            if (!condition) LogAssertion("Assertion failed");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition) LogAssertion(message);
        }

        public static void DrawRay(Vector3 start, Vector3 dir) { }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

        public static void DrawLine(Vector3 start, Vector3 end) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

        public static void Break() { }

        internal static void Reset()
        {
            s_Logger.logEnabled = true;
            s_Logger.filterLogType = LogType.Log;
        }
    }
}
