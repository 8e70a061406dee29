// Stand-in for Unity's UnityEngine.Debug (engine not available here): log messages go to standard error
// (standard output is the host's terminal) and to Application.logMessageReceived.
// DrawRay draws nothing (no editor here).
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

    public class Logger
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

        /// <summary>
        /// Here the stack trace passed on is always empty for Log, LogWarning and LogError. By
        /// default, Unity gives logMessageReceived handlers the caller's stack trace.
        /// </summary>
        public static void Log(object message) => s_Logger.Write(LogType.Log, Logger.ToText(message), "");

        public static void LogWarning(object message) => s_Logger.Write(LogType.Warning, Logger.ToText(message), "");

        public static void LogError(object message) => s_Logger.Write(LogType.Error, Logger.ToText(message), "");

        public static void LogException(Exception exception) =>
            s_Logger.Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.ToString());

        public static void LogException(Exception exception, Object context) => LogException(exception);

        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

        internal static void Reset()
        {
            s_Logger.logEnabled = true;
            s_Logger.filterLogType = LogType.Log;
        }
    }
}
