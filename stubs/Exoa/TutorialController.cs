// Replacement for the Exoa Tutorial Engine asset's TutorialController (Exoa.TutorialEngine): runs the
// loaded tutorial one step at a time. Next (the user's "next" click) goes to the following step and ends
// the tutorial after the last one; Skip (the user's "skip" click, allowed when IsSkippable) ends it at
// once. Either end raises TutorialEvents.OnTutorialComplete.
using System.Collections.Generic;

namespace Exoa.TutorialEngine
{
    public static class TutorialController
    {
        public static bool IsSkippable;

        public static bool IsRunning { get; private set; }
        public static string CurrentTutorial { get; private set; } = "";
        public static int CurrentStepIndex { get; private set; } = -1;
        private static List<TutorialStep> s_Steps = new List<TutorialStep>();

        static TutorialController()
        {
            // A new scene: no tutorial running (its handlers are forgotten by TutorialEvents).
            UnityEngine.Engine.Resetting += () =>
            {
                IsSkippable = false;
                IsRunning = false;
                CurrentTutorial = "";
                CurrentStepIndex = -1;
                s_Steps = new List<TutorialStep>();
            };
        }

        internal static void Begin(string tutorialName, List<TutorialStep> steps)
        {
            CurrentTutorial = tutorialName;
            s_Steps = steps ?? new List<TutorialStep>();
            IsRunning = true;
            CurrentStepIndex = -1;
            Next();
        }

        public static void Next()
        {
            if (!IsRunning) return;
            CurrentStepIndex++;
            if (CurrentStepIndex >= s_Steps.Count)
            {
                Finish();
                return;
            }
            s_Steps[CurrentStepIndex].onStepStart?.Invoke();
        }

        /// <summary>Ends the running tutorial; refused (returns false) when it is not skippable.</summary>
        public static bool Skip()
        {
            if (!IsRunning || !IsSkippable) return false;
            Finish();
            return true;
        }

        private static void Finish()
        {
            IsRunning = false;
            CurrentStepIndex = -1;
            TutorialEvents.RaiseTutorialComplete();
        }
    }
}
