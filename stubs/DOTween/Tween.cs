// Stand-in for DOTween's tween types (DG.Tweening.Tween, Tweener, Sequence): a small tween engine driven by the engine loop.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public abstract class Tween
    {
        public bool active = true;
        public TweenCallback onComplete;

        internal float duration, elapsed, seqStart;
        internal int loops = 1, loopsDone;
        internal bool complete, unscaled;
        internal Sequence seq;
        internal UnityEngine.Object target;

        /// <summary>
        /// Each tween plays on its own from the next Tick, with no way to pause or defer it, unlike
        /// DOTween's SetAutoPlay and Pause.
        /// </summary>
        internal Tween() { DOTween.tweens.Add(this); }

        internal float Full => loops < 0 ? float.PositiveInfinity : duration * loops;
        internal float Total => loopsDone * duration + elapsed;
        internal bool TargetGone => target is not null && target == null;

        // Shows the state at `pos` inside the current loop; `jump` (a completing Kill) fires no nested callbacks.
        internal abstract void Render(float pos, bool jump);
        internal virtual void Rewind() { }

        internal void Advance(float dt, bool jump)
        {
            float t = elapsed + dt;
            while (active)
            {
                if (t < duration) { elapsed = t; Render(t, jump); return; }
                elapsed = duration;
                Render(duration, jump);
                if (!active) return;
                loopsDone++;
                if (loops >= 0 && loopsDone >= loops) { Finish(jump); return; }
                t -= duration; elapsed = 0; Rewind();
                if (duration <= 0) return;
            }
        }

        internal void ToEnd(bool jump)
        {
            if (!active || complete) return;
            elapsed = duration;
            Render(duration, jump);
            if (active) Finish(jump);
        }

        void Finish(bool jump)
        {
            complete = true;
            if (!jump || seq == null) Call(onComplete);
            if (seq == null) Stop();
        }

        internal virtual void Stop() { active = false; }

        internal static void Call(TweenCallback callback)
        {
            try { callback?.Invoke(); }
            catch (Exception e) { DOTween.Log(e); }
        }
    }

    public sealed class Tweener : Tween
    {
        readonly Func<Action<float>> setup;
        readonly bool ease;
        Action<float> apply;

        // `setup` runs when the tween first renders (start values are taken then) and gives the setter of a 0..1 progress.
        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> setup, bool ease = true)
        {
            this.target = target; this.duration = duration; this.setup = setup; this.ease = ease;
        }

        internal override void Render(float pos, bool jump)
        {
            // Only two curves exist: OutQuad, which maps half the time to 0.75 of the way, or
            // linear when ease is false; DOTween lets SetEase pick any curve, which this stub
            // cannot.
            float t = duration > 0 ? Math.Min(pos / duration, 1f) : 1f;
            (apply ??= setup())(ease ? 1f - (1f - t) * (1f - t) : t); // DOTween's default ease, OutQuad
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<Tween> items = new List<Tween>();
        internal Sequence() { }
        internal float lastStart;

        internal void Insert(float at, Tween t)
        {
            DOTween.tweens.Remove(t);
            t.seq = this; t.seqStart = at;
            items.Add(t);
            duration = Math.Max(duration, at + t.Full);
        }

        internal override void Render(float pos, bool jump)
        {
            for (int i = 0; i < items.Count && active; i++)
            {
                var c = items[i];
                if (!c.active || c.complete || pos < c.seqStart) continue;
                if (c.TargetGone) { c.Stop(); continue; }
                if (pos >= c.seqStart + c.Full) c.ToEnd(jump);
                else c.Advance(pos - c.seqStart - c.Total, jump);
            }
        }

        internal override void Rewind()
        {
            foreach (var c in items) { c.elapsed = 0; c.loopsDone = 0; c.complete = false; c.Rewind(); }
        }

        internal override void Stop()
        {
            base.Stop();
            foreach (var c in items) c.Stop();
        }
    }
}
