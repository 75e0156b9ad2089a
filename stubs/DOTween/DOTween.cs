// Stand-in for the DOTween tweening library (DG.Tweening): the tween list the stand-in engine advances each frame, and the shortcuts.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            EngineHost.FrameTick += Update;
            EngineHost.Cleared += Clear;
        }

        /// <summary>
        /// Empty in this stub: the tween list and frame hook are set up by the static constructor
        /// instead, and nothing is returned, unlike DOTween, whose Init sets up the library and
        /// returns its init settings object.
        /// </summary>
        public static void Init()
        {
        }

        public static Tweener To(Func<int> getter, Action<int> setter, int endValue, float duration)
        {
            return new ValueTweener<int>(null, getter, setter, endValue, duration,
                (a, b, t) => (int)Math.Round(a + (b - a) * t), (a, b) => a + b);
        }

        internal static void Add(Tween t)
        {
            tweens.Add(t);
        }

        // Tweens added during this frame's callbacks wait for the next frame.
        static void Update(float deltaTime)
        {
            foreach (Tween t in tweens.ToArray())
            {
                t.Update(deltaTime);
            }
            tweens.RemoveAll(t => !t.active);
        }

        static void Clear()
        {
            foreach (Tween t in tweens)
            {
                t.active = false;
            }
            tweens.Clear();
        }

        internal static List<Tween> ByTarget(object target)
        {
            return tweens.FindAll(t => t.active && ReferenceEquals(t.target, target));
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener Float(object target, Func<float> getter, Action<float> setter, float end, float duration)
        {
            return new ValueTweener<float>(target, getter, setter, end, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        static ValueTweener<Vector3> Vector(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration)
        {
            return new ValueTweener<Vector3>(target, getter, setter, end, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            List<Tween> list = DOTween.ByTarget(target);
            foreach (Tween t in list)
            {
                t.Kill(complete);
            }
            return list.Count;
        }

        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            List<Tween> list = DOTween.ByTarget(target);
            foreach (Tween t in list)
            {
                t.Complete();
            }
            return list.Count;
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.position.x, x => { Vector3 p = target.position; p.x = x; target.position = p; }, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.position.y, y => { Vector3 p = target.position; p.y = y; target.position = p; }, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return Float(target, () => target.anchoredPosition.y, y => { Vector2 p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Float(target, () => target.localScale.y, y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration);
        }

        // Fast turns each axis the short way (at most 180 degrees); FastBeyond360 goes to the angle as given.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            ValueTweener<Vector3> t = Vector(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration);
            if (mode == RotateMode.Fast)
            {
                t.adjustEnd = (s, e) => new Vector3(Short(s.x, e.x), Short(s.y, e.y), Short(s.z, e.z));
            }
            return t;
        }

        static float Short(float from, float to)
        {
            float d = ((to - from) % 360f + 540f) % 360f - 180f;
            return from + d;
        }

        // Swings towards the punch and back, vibrato half-swings that die down; elasticity scales the swings past the start.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return new OffsetTweener(target, () => target.localScale, v => target.localScale = v, duration, t => Punch(punch, vibrato, elasticity, t));
        }

        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato)
        {
            // Elasticity is fixed at 1 and vibrato has no default in this stub, unlike DOTween,
            // where elasticity and snapping are optional arguments and vibrato defaults to 10.
            return new OffsetTweener(target, () => target.localPosition, v => target.localPosition = v, duration, t => Punch(punch, vibrato, 1f, t));
        }

        static Vector3 Punch(Vector3 punch, int vibrato, float elasticity, float t)
        {
            float w = Mathf.Sin(Mathf.PI * Mathf.Max(1, vibrato) * t);
            if (w < 0f)
            {
                w *= elasticity;
            }
            return punch * (w * (1f - t));
        }

        // Jumps between random points within the strength, vibrato per second, and ends at the start.
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            // randomness and snapping are ignored in this stub, unlike DOTween, where snapping
            // rounds the positions to whole numbers and randomness sets how far each shake's
            // direction may vary.
            int count = Math.Max(1, Mathf.RoundToInt(vibrato * duration));
            Vector3[] points = new Vector3[count + 1];
            OffsetTweener tw = new OffsetTweener(target, () => target.localPosition, v => target.localPosition = v, duration, t =>
            {
                int k = Math.Min((int)(t * count), count - 1);
                float f = t * count - k;
                return points[k] + (points[k + 1] - points[k]) * f;
            });
            tw.ease = Ease.Linear;
            tw.onStartup = () =>
            {
                for (int i = 1; i < count; i++)
                {
                    float fade = fadeOut ? 1f - (float)i / count : 1f;
                    points[i] = new Vector3(UnityEngine.Random.Range(-strength.x, strength.x), UnityEngine.Random.Range(-strength.y, strength.y), UnityEngine.Random.Range(-strength.z, strength.z)) * fade;
                }
            };
            return tw;
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Float(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return new ValueTweener<Color>(target, () => target.color, c => target.color = c, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return Float(target, () => target.fillAmount, f => target.fillAmount = f, endValue, duration);
        }
    }
}
