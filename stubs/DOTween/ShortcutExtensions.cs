// Replacement for the DOTween asset (DG.Tweening): the shortcut tweens this project uses on engine
// components (CanvasGroup alpha, RectTransform size, Transform local position).
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<float>(() => target.alpha, x => target.alpha = x, endValue, duration, Mathf.LerpUnclamped, target));
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Add(new TweenerCore<Vector2>(() => target.sizeDelta, x => target.sizeDelta = snapping ? Round(x) : x, endValue, duration, Vector2.LerpUnclamped, target));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Add(new TweenerCore<Vector3>(() => target.localPosition, x => target.localPosition = snapping ? Round(x) : x, endValue, duration, Vector3.LerpUnclamped, target));
        }

        private static Vector2 Round(Vector2 v) => new Vector2(Mathf.Round(v.x), Mathf.Round(v.y));

        private static Vector3 Round(Vector3 v) => new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
    }
}
