// Replacement for the Crosstales File Browser asset (Crosstales.FB.FileBrowser): native file dialogs and
// "show in file manager". No dialog can be shown here, so every dialog answers with the next pick from a
// queue that the caller fills beforehand (stand-in only: FileBrowser.EnqueuePick, the user's choice); an
// empty queue, or an empty pick, means the user cancelled. The ...Async dialogs raise their event on the
// next frame. ShowFolder/ShowFile/OpenFile open nothing; they are recorded in Shown (stand-in only).
using System.Collections.Generic;
using UnityEngine;

namespace Crosstales.FB
{
    public delegate void OpenFilesComplete(bool selected, string singleFile, string[] files);

    public delegate void OpenFoldersComplete(bool selected, string singleFolder, string[] folders);

    public delegate void SaveFileComplete(bool selected, string file);

    public class FileBrowser : Common.Util.Singleton<FileBrowser>
    {
        private static readonly Queue<string[]> s_Picks = new Queue<string[]>();

        /// <summary>Stand-in only: (action, path) of every ShowFolder/ShowFile/OpenFile call, oldest first.</summary>
        public static readonly List<(string action, string path)> Shown = new List<(string action, string path)>();

        static FileBrowser()
        {
            Engine.Resetting += () =>
            {
                ClearPicks();
                lock (Shown) Shown.Clear();
            };
        }

        public event OpenFilesComplete OnOpenFilesComplete;
        public event OpenFoldersComplete OnOpenFoldersComplete;
        public event SaveFileComplete OnSaveFileComplete;

        /// <summary>Stand-in only: the user's answer to the next dialog (no paths = cancel).</summary>
        public static void EnqueuePick(params string[] paths)
        {
            lock (s_Picks) s_Picks.Enqueue(paths ?? new string[0]);
        }

        /// <summary>Stand-in only: forgets the picks not yet used.</summary>
        public static void ClearPicks()
        {
            lock (s_Picks) s_Picks.Clear();
        }

        private static string[] NextPick()
        {
            lock (s_Picks)
            {
                string[] pick = s_Picks.Count > 0 ? s_Picks.Dequeue() : new string[0];
                return System.Array.FindAll(pick, p => !string.IsNullOrEmpty(p));
            }
        }

        public string[] OpenFiles(string title, string directory, string defaultName, bool multiselect, params ExtensionFilter[] extensions)
        {
            string[] pick = NextPick();
            return multiselect || pick.Length == 0 ? pick : new[] { pick[0] };
        }

        public void OpenSingleFileAsync(string title, string directory, string defaultName, params ExtensionFilter[] extensions)
        {
            string[] pick = NextPick();
            if (pick.Length > 1) pick = new[] { pick[0] };
            Engine.RunOnMainThread(() => OnOpenFilesComplete?.Invoke(pick.Length > 0, pick.Length > 0 ? pick[0] : "", pick));
        }

        public void OpenFilesAsync(string title, string directory, string defaultName, bool multiselect, params ExtensionFilter[] extensions)
        {
            string[] pick = OpenFiles(title, directory, defaultName, multiselect, extensions);
            Engine.RunOnMainThread(() => OnOpenFilesComplete?.Invoke(pick.Length > 0, pick.Length > 0 ? pick[0] : "", pick));
        }

        /// <summary>Would show the folder in the file manager; here it is only recorded and logged.</summary>
        public static void ShowFolder(string path)
        {
            Record("ShowFolder", path);
        }

        /// <summary>Would show the file in the file manager; here it is only recorded and logged.</summary>
        public static void ShowFile(string file)
        {
            Record("ShowFile", file);
        }

        /// <summary>Would open the file with its default program; here it is only recorded and logged.</summary>
        public static void OpenFile(string file)
        {
            Record("OpenFile", file);
        }

        private static void Record(string action, string path)
        {
            lock (Shown) Shown.Add((action, path));
            Debug.Log("FileBrowser." + action + ": " + path);
        }
    }
}
