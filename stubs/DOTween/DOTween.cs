// Replacement for the DOTween asset (DG.Tweening): DOTween.To tweens a value from its current value to an
// end value over a duration in scaled game time (Time.deltaTime), with DOTween's default ease (out-quad).
// Tweens are stepped each frame by a hidden runner object that the first tween creates in the scene.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public static class DOTween
    {
        private static readonly List<Tween> s_Tweens = new List<Tween>();
        private static DOTweenRunner s_Runner;

        static DOTween()
        {
            // A new scene drops the old scene's tweens and runner.
            Engine.Resetting += () =>
            {
                s_Tweens.Clear();
                s_Runner = null;
            };
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Add(new TweenerCore<Vector3>(getter, setter, endValue, duration, Vector3.LerpUnclamped, null));
        }

        internal static Tweener Add(Tweener tween)
        {
            if (s_Runner == null)
            {
                // The first tween, or the runner was destroyed: tweens left over from before are dropped.
                s_Tweens.Clear();
                GameObject go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideAndDontSave;
                s_Runner = go.AddComponent<DOTweenRunner>();
            }
            s_Tweens.Add(tween);
            return tween;
        }

        /// <summary>Advances every live tween by deltaTime; finished tweens call OnComplete and are removed.</summary>
        internal static void Step(float deltaTime)
        {
            Tween[] current = s_Tweens.ToArray();
            foreach (Tween tween in current)
            {
                if (!tween.active) continue;
                try
                {
                    tween.Advance(deltaTime);
                }
                catch (Exception e)
                {
                    // Like DOTween's safe mode: a failing tween is killed and reported, the others go on.
                    Debug.LogWarning("DOTween: tween killed after an error: " + e.Message);
                    tween.active = false;
                }
            }
            s_Tweens.RemoveAll(t => !t.active);
        }
    }

    // The hidden scene object whose Update steps the tweens.
    internal class DOTweenRunner : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Step(Time.deltaTime);
        }
    }
}
