// Stand-in for DOTween's extension methods (ShortcutExtensions, DOTweenModuleUI, TweenSettingsExtensions, TweenExtensions).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// Unlike DOTween, no snapping argument is taken, so the position is never rounded to whole
        /// units.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
            => new Tweener(target, duration, () => { Vector3 a = target.position; return e => target.position = Vector3.Lerp(a, endValue, e); });

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
            => new Tweener(target, duration, () => { Vector3 a = target.localPosition; return e => target.localPosition = Vector3.Lerp(a, endValue, e); });

        /// <summary>
        /// There is no RotateMode argument, so only the shortest turn is made: a target of 270
        /// degrees about y, starting from 0, turns by -90 degrees, as DOTween's default Fast mode
        /// does.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
            => new Tweener(target, duration, () => { Quaternion a = target.rotation, b = Quaternion.Euler(endValue); return e => target.rotation = e >= 1f ? b : Quaternion.Lerp(a, b, e); });

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
            => new Tweener(target, duration, () => { Quaternion a = target.localRotation, b = Quaternion.Euler(endValue); return e => target.localRotation = e >= 1f ? b : Quaternion.Lerp(a, b, e); });

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => new Tweener(target, duration, () => { Vector3 a = target.localScale; return e => target.localScale = Vector3.Lerp(a, endValue, e); });

        public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(Vector3.one * endValue, duration);
    }

    public static class DOTweenModuleUI
    {
        /// <summary>
        /// No snapping argument here either, unlike DOTween.
        /// </summary>
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
            => new Tweener(target, duration, () => { Vector2 a = target.anchoredPosition; return e => target.anchoredPosition = a + (endValue - a) * e; });

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
            => new Tweener(target, duration, () => { float a = target.anchoredPosition.x; return e => target.anchoredPosition = new Vector2(Mathf.Lerp(a, endValue, e), target.anchoredPosition.y); });

        // Shakes around the start position, `vibrato` swings fading out, and ends where it began.
        public static Tweener DOPunchAnchorPos(this RectTransform target, Vector2 punch, float duration, int vibrato = 10)
            => new Tweener(target, duration, () =>
            {
                Vector2 a = target.anchoredPosition;
                return t => target.anchoredPosition = t >= 1f ? a : a + punch * (Mathf.Sin(t * vibrato * Mathf.PI) * (1f - t));
            }, false);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => new Tweener(target, duration, () => { float a = target.alpha; return e => target.alpha = Mathf.Lerp(a, endValue, e); });

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
            => new Tweener(target, duration, () => { Color a = target.color; return e => target.color = Color.Lerp(a, endValue, e); });
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t) { s.lastStart = s.duration; s.Insert(s.lastStart, t); return s; }
        public static Sequence Join(this Sequence s, Tween t) { s.Insert(s.lastStart, t); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.duration += interval; return s; }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.Insert(s.duration, new Tweener(null, 0f, () => _ => { }) { onComplete = callback });
            return s;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        // -1 loops forever; each loop restarts from the start values.
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops < 0 ? -1 : Math.Max(loops, 1); return t; }
        // true: the tween runs on unscaled time.
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
    }

    public static class TweenExtensions
    {
        // Tweens start on their own (autoplay) and nothing pauses them, so Play only hands the tween back.
        public static T Play<T>(this T t) where T : Tween => t;
        public static bool IsActive(this Tween t) => t.active;
        public static bool IsPlaying(this Tween t) => t.active && !t.complete;
        public static bool IsComplete(this Tween t) => t.active && t.complete;

        // Kill(true) first jumps to the end and calls onComplete.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (!t.active) return;
            if (complete) t.ToEnd(true);
            t.Stop();
        }
    }
}
