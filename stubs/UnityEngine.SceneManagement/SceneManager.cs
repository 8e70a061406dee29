// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager (engine not available here).
// There are no scene files: the host builds the scene in code. LoadScene hands the build index
// to the stand-in-only hook SceneLoader (set by the host to rebuild its scene); as in Unity,
// the load happens at the start of the next frame. Without a hook the call is only logged.
using System;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Stand-in only: builds the scene with the given build index (set by the host).</summary>
        public static Action<int> SceneLoader;

        public static void LoadScene(int sceneBuildIndex)
        {
            Action<int> loader = SceneLoader;
            if (loader == null)
            {
                Debug.LogWarning("SceneManager.LoadScene(" + sceneBuildIndex + "): no scene loader is set; nothing loaded.");
                return;
            }
            Engine.RunOnMainThread(() => loader(sceneBuildIndex));
        }
    }
}
