// Stand-in for DOTween (DG.Tweening; the real package is not on this machine): tweens, sequences and delayed calls
// that run on the simulated clock, once a frame through UnityEngine.Runtime.Tickers. Only the members the game calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InSine, OutSine, OutQuad, InOutQuad, OutCubic, OutCirc, InOutCirc, InOutExpo, InBack, OutBack }

    public enum PathType { Linear, CatmullRom }

    public enum PathMode { Full3D }

    /// <summary>A running animation: waits its delay, then runs for its duration and fires its callbacks.</summary>
    public abstract class Tween
    {
        internal object target, id;
        internal float delay, duration, position;
        internal Ease ease = Ease.OutQuad;
        internal bool relative, started, active = true;
        internal TweenCallback onStart, onUpdate, onComplete;

        internal float FullDuration { get { return delay + duration; } }

        /// <summary>Moves the tween to a time since its creation (delay included); true once it has ended.</summary>
        internal abstract bool Goto(float time);

        internal bool TargetGone { get { return target is UnityEngine.Object o && o == null; } }

        internal static void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public class Tweener : Tween
    {
        // Called when the tween starts (after its delay): reads the start value and returns what sets the value for
        // an eased progress (exactly the end value at 1).
        internal Func<Action<float>> setup;
        Action<float> apply;

        internal override bool Goto(float time)
        {
            position = time;
            if (time < delay) return false;
            if (!started)
            {
                started = true;
                apply = setup();
                Call(onStart);
            }
            float t = duration <= 0f ? 1f : Math.Min(1f, (time - delay) / duration);
            apply(t >= 1f ? 1f : DOTween.Evaluate(ease, t));
            Call(onUpdate);
            if (t < 1f) return false;
            active = false;
            Call(onComplete);
            return true;
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> parts = new List<KeyValuePair<float, Tween>>();

        /// <summary>Adds a tween at the end of the sequence; it then runs only as part of it.</summary>
        public Sequence Append(Tween t)
        {
            DOTween.running.Remove(t);
            parts.Add(new KeyValuePair<float, Tween>(duration, t));
            duration += t.FullDuration;
            return this;
        }

        internal override bool Goto(float time)
        {
            position = time;
            if (time < delay) return false;
            if (!started)
            {
                started = true;
                Call(onStart);
            }
            foreach (var part in parts)
                if (part.Value.active && time - delay >= part.Key)
                {
                    if (part.Value.TargetGone) part.Value.active = false;
                    else part.Value.Goto(time - delay - part.Key);
                }
            Call(onUpdate);
            if (time - delay < duration || parts.Any(p => p.Value.active)) return false;
            active = false;
            Call(onComplete);
            return true;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> running = new List<Tween>();

        static DOTween()
        {
            Runtime.Tickers += Update;
            Runtime.Resetting += running.Clear;
        }

        internal static T Add<T>(T t, object target, float duration) where T : Tween
        {
            t.target = target;
            t.duration = duration;
            running.Add(t);
            return t;
        }

        /// <summary>Advances every running tween by the frame's time; tweens of destroyed targets stop silently.</summary>
        static void Update(float dt)
        {
            foreach (var t in running.ToList())
            {
                if (!t.active) continue;
                if (t.TargetGone || t.Goto(t.position + dt)) { t.active = false; running.Remove(t); }
            }
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence(), null, 0f);
        }

        public static bool IsTweening(object targetOrId)
        {
            return running.Any(t => t.active && Matches(t, targetOrId));
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            var killed = running.Where(t => t.active && Matches(t, targetOrId)).ToList();
            foreach (var t in killed) t.Kill(complete);
            return killed.Count;
        }

        internal static int KillTarget(object target, bool complete)
        {
            var killed = running.Where(t => t.active && ReferenceEquals(t.target, target)).ToList();
            foreach (var t in killed) t.Kill(complete);
            return killed.Count;
        }

        static bool Matches(Tween t, object targetOrId)
        {
            return ReferenceEquals(t.target, targetOrId) || Equals(t.id, targetOrId);
        }

        /// <summary>Eased progress for t in [0, 1) (standard curves: sine, quad, cubic, circ, expo, back).</summary>
        internal static float Evaluate(Ease ease, float t)
        {
            const double c1 = 1.70158, c3 = c1 + 1;
            double x = t, r;
            switch (ease)
            {
                case Ease.Linear: r = x; break;
                case Ease.InSine: r = 1 - Math.Cos(x * Math.PI / 2); break;
                case Ease.OutSine: r = Math.Sin(x * Math.PI / 2); break;
                case Ease.OutQuad: r = 1 - (1 - x) * (1 - x); break;
                case Ease.InOutQuad: r = x < 0.5 ? 2 * x * x : 1 - Math.Pow(-2 * x + 2, 2) / 2; break;
                case Ease.OutCubic: r = 1 - Math.Pow(1 - x, 3); break;
                case Ease.OutCirc: r = Math.Sqrt(1 - Math.Pow(x - 1, 2)); break;
                case Ease.InOutCirc:
                    r = x < 0.5 ? (1 - Math.Sqrt(1 - Math.Pow(2 * x, 2))) / 2 : (Math.Sqrt(1 - Math.Pow(-2 * x + 2, 2)) + 1) / 2;
                    break;
                case Ease.InOutExpo:
                    r = x == 0 ? 0 : x < 0.5 ? Math.Pow(2, 20 * x - 10) / 2 : (2 - Math.Pow(2, -20 * x + 10)) / 2;
                    break;
                case Ease.InBack: r = c3 * x * x * x - c1 * x * x; break;
                case Ease.OutBack: r = 1 + c3 * Math.Pow(x - 1, 3) + c1 * Math.Pow(x - 1, 2); break;
                default: r = x; break;
            }
            return (float)r;
        }
    }

    public static class DOVirtual
    {
        /// <summary>Calls back after the delay (a tween with no target that only waits).</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback)
        {
            var t = DOTween.Add(new Tweener(), null, delay);
            t.setup = () => p => { };
            t.onComplete = callback;
            return t;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        /// <summary>The end value is taken as an offset from the value the tween starts from.</summary>
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween; with complete, it first jumps to its end and fires OnComplete. A null or ended
        /// tween is ignored.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete) t.Goto(float.PositiveInfinity);
            t.active = false;
            DOTween.running.Remove(t);
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active;
        }
    }
}
