// Replacement for the Evereal VideoCapture asset: FFmpegConfig tells whether the ffmpeg program is there
// (on PATH, or next to the program).
using System;
using System.IO;

namespace Evereal.VideoCapture
{
    public static class FFmpegConfig
    {
        /// <summary>Full path of the ffmpeg program, or null when none is found.</summary>
        public static string path
        {
            get
            {
                string exe = OperatingSystem.IsWindows() ? "ffmpeg.exe" : "ffmpeg";
                string local = Path.Combine(AppContext.BaseDirectory, exe);
                if (File.Exists(local)) return local;
                foreach (var dir in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator))
                {
                    if (dir.Length == 0) continue;
                    string candidate = Path.Combine(dir, exe);
                    if (File.Exists(candidate)) return candidate;
                }
                return null;
            }
        }

        public static bool IsExist()
        {
            return path != null;
        }
    }
}
