// Replacement for the Exoa Tutorial Engine asset's TutorialLoader (Exoa.TutorialEngine): holds the
// tutorials (set up in the scene: a name and its steps, each step with its text and the event it raises
// when shown) and starts one by name.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Exoa.TutorialEngine
{
    [Serializable]
    public class TutorialStep
    {
        public string text = "";
        public UnityEvent onStepStart = new UnityEvent();
    }

    [Serializable]
    public class TutorialData
    {
        public string name = "";
        public List<TutorialStep> steps = new List<TutorialStep>();
    }

    public class TutorialLoader : MonoBehaviour
    {
        private static TutorialLoader s_Instance;

        static TutorialLoader()
        {
            Engine.Resetting += () => s_Instance = null;
        }

        /// <summary>The scene's loader (created on first use when the scene has none).</summary>
        public static TutorialLoader instance
        {
            get
            {
                if (s_Instance == null) s_Instance = FindObjectOfType<TutorialLoader>();
                if (s_Instance == null) s_Instance = new GameObject("TutorialLoader").AddComponent<TutorialLoader>();
                return s_Instance;
            }
        }

        public List<TutorialData> tutorials = new List<TutorialData>();

        private void Awake()
        {
            if (s_Instance == null) s_Instance = this;
        }

        /// <summary>Starts the tutorial with this name at its first step; an unknown name is logged and ignored.</summary>
        public void Load(string tutorialName)
        {
            TutorialData data = tutorials.Find(t => t.name == tutorialName);
            if (data == null)
            {
                Debug.LogError("TutorialLoader: no tutorial named " + tutorialName);
                return;
            }
            TutorialController.Begin(data.name, new List<TutorialStep>(data.steps));
        }
    }
}
