// Stand-in for the DOTween tweening library (DG.Tweening): tweens, their settings and eases, advanced each frame by the stand-in engine.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only eight eases exist in this stub, a small part of DOTween's set.
    /// </summary>
    public enum Ease
    {
        Linear,
        InSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InBack,
        OutBack
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        // Takes the shortest way, never beyond 360.
        Fast,
        // Goes the whole way to the given angle.
        FastBeyond360
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal float delayLeft;
        internal float elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal float overshoot = 1.70158f;
        internal bool relative;
        internal bool autoKill = true;
        internal bool active = true;
        internal bool playing = true;
        internal bool started;
        internal bool completed;
        internal TweenCallback onComplete;

        // Reads the start values; runs when the tween first plays after its delay.
        internal abstract void Startup();

        // Shows the tween at linear progress t (0..1) of one loop.
        internal abstract void Apply(float t);

        public bool IsActive()
        {
            return active;
        }

        public void Kill(bool complete = false)
        {
            if (!active)
            {
                return;
            }
            if (complete)
            {
                Complete();
            }
            active = false;
        }

        // Jumps to the end and calls OnComplete; endless loops have no end, so nothing happens.
        public void Complete()
        {
            if (!active || completed || loops < 0)
            {
                return;
            }
            if (!started)
            {
                Begin();
            }
            delayLeft = 0f;
            elapsed = duration * loops;
            Render();
            Finish();
        }

        public CustomYieldInstruction WaitForCompletion()
        {
            // Always gives a CustomYieldInstruction that waits until the tween is completed or
            // killed, unlike DOTween, whose WaitForCompletion without arguments returns a
            // YieldInstruction.
            return new WaitTween(this);
        }

        internal float Eval(float t)
        {
            const float halfPi = Mathf.PI / 2f;
            switch (ease)
            {
                case Ease.InSine:
                    return 1f - Mathf.Cos(t * halfPi);
                case Ease.InOutSine:
                    return (1f - Mathf.Cos(Mathf.PI * t)) / 2f;
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return t * (2f - t);
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.InBack:
                    return t * t * ((overshoot + 1f) * t - overshoot);
                case Ease.OutBack:
                    float u = t - 1f;
                    return 1f + u * u * ((overshoot + 1f) * u + overshoot);
                default:
                    return t;
            }
        }

        // One frame: waits out the delay, starts, moves on, and finishes after the last loop.
        internal void Update(float deltaTime)
        {
            if (!active || !playing)
            {
                return;
            }
            if (target is UnityEngine.Object o && o == null)
            {
                // The target was destroyed: the tween goes quietly.
                active = false;
                return;
            }
            if (delayLeft > 0f)
            {
                delayLeft -= deltaTime;
                if (delayLeft > 0f)
                {
                    return;
                }
                deltaTime = -delayLeft;
                delayLeft = 0f;
            }
            if (!started)
            {
                Begin();
            }
            elapsed += deltaTime;
            bool done = loops >= 0 && elapsed >= duration * loops;
            Render();
            if (done)
            {
                Finish();
            }
        }

        // Back to the start values, paused, ready to play again.
        internal void Rewind()
        {
            elapsed = 0f;
            delayLeft = delay;
            completed = false;
            playing = false;
            if (started)
            {
                Render();
            }
        }

        void Begin()
        {
            started = true;
            Startup();
        }

        void Render()
        {
            int loop;
            float t;
            if (duration <= 0f || (loops >= 0 && elapsed >= duration * loops))
            {
                loop = Math.Max(loops, 1) - 1;
                t = 1f;
            }
            else
            {
                loop = (int)(elapsed / duration);
                t = (elapsed - loop * duration) / duration;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                t = 1f - t;
            }
            Apply(t);
        }

        void Finish()
        {
            completed = true;
            playing = false;
            onComplete?.Invoke();
            if (autoKill)
            {
                active = false;
            }
        }

        sealed class WaitTween : CustomYieldInstruction
        {
            readonly Tween tween;

            public WaitTween(Tween tween)
            {
                this.tween = tween;
            }

            public override bool keepWaiting
            {
                get { return tween.active && !tween.completed; }
            }
        }
    }

    public abstract class Tweener : Tween
    {
    }

    // Tweens one value from what the getter gives at start to the end value (or by it, when relative).
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        T start;
        T end;

        internal ValueTweener(object target, Func<T> getter, Action<T> setter, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.duration = duration;
            this.lerp = lerp;
            this.add = add;
            DOTween.Add(this);
        }

        // Turns the end value into an absolute one from the start value (rotations pick their way here).
        internal Func<T, T, T> adjustEnd;

        internal override void Startup()
        {
            start = getter();
            if (relative)
            {
                end = add(start, end);
            }
            else if (adjustEnd != null)
            {
                end = adjustEnd(start, end);
            }
        }

        internal override void Apply(float t)
        {
            setter(lerp(start, end, Eval(t)));
        }
    }

    // Punch and shake: an offset around the start value that dies down and ends back at the start.
    internal sealed class OffsetTweener : Tweener
    {
        readonly Func<Vector3> getter;
        readonly Action<Vector3> setter;
        readonly Func<float, Vector3> offset;
        Vector3 start;

        internal Action onStartup;

        internal OffsetTweener(object target, Func<Vector3> getter, Action<Vector3> setter, float duration, Func<float, Vector3> offset)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.duration = duration;
            this.offset = offset;
            DOTween.Add(this);
        }

        internal override void Startup()
        {
            start = getter();
            onStartup?.Invoke();
        }

        internal override void Apply(float t)
        {
            setter(t >= 1f ? start : start + offset(Eval(t)));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            t.ease = ease;
            t.overshoot = overshoot;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            // Also takes effect after the tween has started in this stub, pausing it mid-run for
            // the delay, unlike DOTween, where SetDelay does nothing once the tween has started.
            t.delay = delay;
            t.delayLeft = delay;
            return t;
        }

        // -1 loops forever.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            t.relative = isRelative;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
