// Stand-in for DOTween (DG.Tweening): a plain replacement so the game's scripts run outside Unity.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>
    /// Only seven of DOTween's ease types are here; Linear and the rest are absent. A null ease,
    /// the sequence default, runs linearly in Evaluate.
    /// </summary>
    public enum Ease { InQuad, OutQuad, InOutQuad, InQuint, OutQuint, InBack, OutBack }

    /// <summary>
    /// Only Fast is here, while DOTween's RotateMode also has FastBeyond360, WorldAxisAdd and
    /// LocalAxisAdd.
    /// </summary>
    public enum RotateMode { Fast }

    public static class DOTween
    {
        internal static readonly List<Tween> Active = new List<Tween>();

        public static Sequence Sequence() => new Sequence();

        // Running tweens step first, so that one ending this frame has set its final value
        // before a tween whose delay ends this frame reads its start value.
        internal static void Tick(float deltaTime)
        {
            Tween[] all = Active.ToArray();
            foreach (Tween t in all)
            {
                if (t.started)
                {
                    Step(t, deltaTime);
                }
            }
            foreach (Tween t in all)
            {
                if (!t.started)
                {
                    Step(t, deltaTime);
                }
            }
        }

        internal static void Clear()
        {
            foreach (Tween t in Active)
            {
                t.killed = true;
            }
            Active.Clear();
        }

        static void Step(Tween t, float deltaTime)
        {
            if (t.killed || !t.playing || t.completed)
            {
                return;
            }
            if (t.Dead)
            {
                Kill(t);
                return;
            }
            t.elapsed += deltaTime;
            t.Goto(t.elapsed);
            if (t.completed && t.autoKill)
            {
                Kill(t);
            }
        }

        internal static void Kill(Tween t)
        {
            t.killed = true;
            Active.Remove(t);
        }

        internal static float Evaluate(Ease? ease, float t)
        {
            if (t >= 1)
            {
                return 1;
            }
            const float s = 1.70158f;
            float u = t - 1;
            return ease switch
            {
                Ease.InQuad => t * t,
                Ease.OutQuad => t * (2 - t),
                Ease.InOutQuad => t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t,
                Ease.InQuint => t * t * t * t * t,
                Ease.OutQuint => 1 + u * u * u * u * u,
                Ease.InBack => t * t * ((s + 1) * t - s),
                Ease.OutBack => u * u * ((s + 1) * u + s) + 1,
                _ => t,
            };
        }
    }

    public abstract class Tween
    {
        const float Eps = 1e-4f;

        internal object target;
        internal float duration, delay, elapsed;
        internal Ease? ease;
        internal int loops = 1;
        internal bool relative, autoKill = true, playing = true, started, completed, killed;
        internal Action onStart, onComplete;
        int loop;

        internal Tween()
        {
            DOTween.Active.Add(this);
        }

        internal bool Dead => target is UnityEngine.Object o && o == null;

        internal float Length => delay + duration * Math.Max(loops, 1);

        public void Restart()
        {
            if (killed)
            {
                return;
            }
            Rewind();
            elapsed = 0;
            playing = true;
        }

        // time counts from the tween's own start, its delay included.
        internal void Goto(float time)
        {
            if (completed || time < delay - Eps)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
                onStart?.Invoke();
            }
            float t = Math.Max(0, time - delay);
            bool done = loops >= 0 && t >= duration * loops - Eps;
            int l = done ? loops - 1 : duration > 0 ? (int)(t / duration) : 0;
            if (l != loop)
            {
                Apply(duration);
                Rewind();
                loop = l;
            }
            Apply(done ? duration : t - l * duration);
            if (done)
            {
                completed = true;
                onComplete?.Invoke();
            }
        }

        internal virtual void Startup()
        {
        }

        internal abstract void Apply(float position);

        internal virtual void Rewind()
        {
            completed = false;
            loop = 0;
        }
    }

    public sealed class Tweener : Tween
    {
        internal Action startup;
        internal Action<float> update;

        internal Tweener()
        {
            ease = Ease.OutQuad;
        }

        internal override void Startup()
        {
            if (!Dead)
            {
                startup?.Invoke();
            }
        }

        internal override void Apply(float position)
        {
            if (update != null && !Dead)
            {
                update(DOTween.Evaluate(ease, duration > 0 ? position / duration : 1));
            }
        }

        internal override void Rewind()
        {
            base.Rewind();
            if (started)
            {
                Apply(0);
            }
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float at, Tween tween)>();
        float lastAt;

        internal Sequence()
        {
        }

        public Sequence Append(Tween t) => Insert(duration, t);

        public Sequence Join(Tween t) => Insert(lastAt, t);

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.Active.Remove(t);
            items.Add((atPosition, t));
            lastAt = atPosition;
            duration = Math.Max(duration, atPosition + t.Length);
            return this;
        }

        public Sequence AppendCallback(Action callback) => InsertCallback(duration, callback);

        public Sequence InsertCallback(float atPosition, Action callback) =>
            Insert(atPosition, new Tweener { onComplete = callback });

        // An ease set on a sequence warps its whole timeline; by default it runs linearly.
        internal override void Apply(float position)
        {
            float p = ease == null || duration <= 0 ? position
                : Math.Clamp(DOTween.Evaluate(ease, position / duration), 0, 1) * duration;
            foreach (var (at, tween) in items)
            {
                if (p >= at)
                {
                    tween.Goto(p - at);
                }
            }
        }

        internal override void Rewind()
        {
            base.Rewind();
            for (int i = items.Count - 1; i >= 0; i--)
            {
                items[i].tween.Rewind();
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tween
        {
            t.relative = true;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnStart<T>(this T t, Action action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, Action action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            t.playing = false;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            t.playing = true;
            return t;
        }
    }
}
