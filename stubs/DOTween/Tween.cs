// Replacement for the DOTween asset (DG.Tweening): Tween and Tweener, a value moving from its start value
// (read when the tween first runs) to its end value, and OnComplete.
using System;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal bool active = true;
        internal TweenCallback onComplete;

        internal float Duration;
        internal float Elapsed;

        internal abstract void Advance(float deltaTime);
    }

    public abstract class Tweener : Tween
    {
    }

    internal sealed class TweenerCore<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly T endValue;
        private readonly Func<T, T, float, T> lerp;
        private readonly UnityEngine.Object target;
        private bool started;
        private T startValue;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, UnityEngine.Object target)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.lerp = lerp;
            this.target = target;
            Duration = duration < 0f ? 0f : duration;
        }

        internal override void Advance(float deltaTime)
        {
            // A tween on a destroyed object ends silently.
            if (!ReferenceEquals(target, null) && target == null)
            {
                active = false;
                return;
            }
            if (!started)
            {
                startValue = getter();
                started = true;
            }
            Elapsed = Math.Min(Elapsed + deltaTime, Duration);
            float t = Duration <= 0f ? 1f : Elapsed / Duration;
            float eased = t * (2f - t);
            setter(t >= 1f ? endValue : lerp(startValue, endValue, eased));
            if (t >= 1f)
            {
                active = false;
                onComplete?.Invoke();
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>Calls action once when the tween reaches its end value.</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
