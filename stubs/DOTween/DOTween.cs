// Stand-in for DOTween's entry points (DG.Tweening.DOTween, DOVirtual); the engine loop calls DOTween.Tick after LateUpdate.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        // Top-level tweens; a tween put into a Sequence is driven by that Sequence only.
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => new Tweener(null, duration, () => { Vector3 a = getter(); return e => setter(Vector3.Lerp(a, endValue, e)); });

        public static int KillAll(bool complete = false)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active) continue;
                t.Kill(complete);
                n++;
            }
            tweens.RemoveAll(t => !t.active);
            return n;
        }

        internal static void Tick(float deltaTime, float unscaledDeltaTime)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.seq != null) continue;
                if (t.TargetGone) { t.Stop(); continue; }
                try { t.Advance(t.unscaled ? unscaledDeltaTime : deltaTime, false); }
                catch (Exception e) { Log(e); t.Stop(); }
            }
            tweens.RemoveAll(t => !t.active);
        }

        internal static void Log(Exception e) => EngineLoop.PrintException(e);
    }

    public static class DOVirtual
    {
        // The callback runs at the end of each loop; unscaled time unless ignoreTimeScale is false.
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var s = new Sequence().AppendInterval(delay).AppendCallback(callback);
            s.unscaled = ignoreTimeScale;
            return s;
        }

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
            => new Tweener(null, duration, () => e => onVirtualUpdate(Mathf.Lerp(from, to, e)));
    }
}
