// Replacement for the Exoa Tutorial Engine asset's TutorialEvents (Exoa.TutorialEngine): the events raised
// as a tutorial runs.
using System;

namespace Exoa.TutorialEngine
{
    public static class TutorialEvents
    {
        /// <summary>Raised when a tutorial ends, by its last step or by a skip.</summary>
        public static event Action OnTutorialComplete;

        static TutorialEvents()
        {
            // A new scene: handlers of the old scene's objects are forgotten.
            UnityEngine.Engine.Resetting += () => OnTutorialComplete = null;
        }

        internal static void RaiseTutorialComplete()
        {
            OnTutorialComplete?.Invoke();
        }
    }
}
