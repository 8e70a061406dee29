// Stand-in for Unity's UnityEngine.SystemInfo and UnityEngine.QualitySettings (engine not available here).
// SystemInfo answers from the machine (.NET runtime information, /proc/cpuinfo); there is no graphics
// device and no battery here, so it answers as Unity does without them ("Null Device", -1, Unknown).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum BatteryStatus
    {
        Unknown = 0
    }

    public static class SystemInfo
    {
        public static string operatingSystem => RuntimeInformation.OSDescription;

        public static int processorCount => Environment.ProcessorCount;

        public static string processorType
        {
            get
            {
                try
                {
                    foreach (string line in File.ReadLines("/proc/cpuinfo"))
                    {
                        if (line.StartsWith("model name", StringComparison.Ordinal)) return line.Substring(line.IndexOf(':') + 1).Trim();
                    }
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
                return RuntimeInformation.ProcessArchitecture.ToString();
            }
        }

        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));

        public static string deviceModel => Environment.MachineName;

        public static string graphicsDeviceName => "Null Device";

        public static string graphicsDeviceVendor => "";

        public static string graphicsDeviceVersion => "NULL 1.0 [1.0]";

        public static int graphicsDeviceID => 0;

        public static int graphicsMemorySize => 0;

        public static float batteryLevel => -1f;

        public static BatteryStatus batteryStatus => BatteryStatus.Unknown;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }

        internal static void Reset()
        {
            vSyncCount = 1;
            antiAliasing = 0;
        }
    }
}
