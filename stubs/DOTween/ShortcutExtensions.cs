// Stand-in for DOTween's shortcut extensions (DG.Tweening; the real package is not on this machine): DOMove, DOScale,
// DOFade, DOColor, DOPath, camera shakes and the rest the game calls, each tweening one value of its target.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // Transform

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            // The snapping argument is ignored in this stub; DOTween with snapping true rounds the
            // tweened values to whole numbers.
            return Vector(target, duration, () => target.position, v => target.position = v, endValue);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, duration, () => target.localPosition, v => target.localPosition = v, endValue);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Float(target, duration, () => target.localPosition.x,
                x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z), endValue);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Float(target, duration, () => target.localPosition.y,
                y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, duration, () => target.localScale, v => target.localScale = v, endValue);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>Moves through the waypoints, starting from the current position, at an even speed along the
        /// path (CatmullRom: a smooth curve through them).</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            // The pathMode and resolution arguments are ignored in this stub; DOTween uses
            // resolution to set how finely a CatmullRom path is divided.
            return Path(target, duration, () => target.position, v => target.position = v, path, pathType);
        }

        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            return Path(target, duration, () => target.localPosition, v => target.localPosition = v, path, pathType);
        }

        // RectTransform

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return Vector(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return Float(target, duration, () => target.anchoredPosition.x,
                x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue);
        }

        // Colours

        /// <summary>Fades the alpha of a UI graphic (Image, TextMeshPro).</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Float(target, duration, () => target.color.a,
                a => { var c = target.color; c.a = a; target.color = c; }, endValue);
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            var t = DOTween.Add(new Tweener(), target, duration);
            t.setup = () =>
            {
                var from = target.color;
                return p => target.color = p == 1f ? endValue : new Color(from.r + (endValue.r - from.r) * p,
                    from.g + (endValue.g - from.g) * p, from.b + (endValue.b - from.b) * p, from.a + (endValue.a - from.a) * p);
            };
            return t;
        }

        // Camera shakes: random offsets that die down over the duration, back to the start value at the end.

        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3f, int vibrato = 10)
        {
            // The vibrato argument is ignored in this stub, which draws a new random offset every
            // frame; in DOTween, vibrato sets how many times the camera shakes.
            var t = DOTween.Add(new Tweener(), target, duration).SetEase(Ease.Linear);
            t.setup = () =>
            {
                var from = target.transform.localPosition;
                return p => target.transform.localPosition = p == 1f ? from
                    : from + new Vector3(Shake(), Shake(), 0f) * (strength * (1f - p));
            };
            return t;
        }

        public static Tweener DOShakeRotation(this Camera target, float duration, float strength = 90f, int vibrato = 10)
        {
            // Vibrato is ignored here as well, with a new random rotation every frame.
            var t = DOTween.Add(new Tweener(), target, duration).SetEase(Ease.Linear);
            t.setup = () =>
            {
                var from = target.transform.localRotation;
                return p => target.transform.localRotation = p == 1f ? from
                    : from * Quaternion.Euler(new Vector3(Shake(), Shake(), Shake()) * (strength * (1f - p)));
            };
            return t;
        }

        /// <summary>Stops the tweens of this target, leaving its values where they are (or at their ends with complete).</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            // This stub kills only tweens whose target is this component; DOTween's DOKill also
            // kills tweens whose id is the component.
            return DOTween.KillTarget(target, complete);
        }

        static float Shake() { return UnityEngine.Random.Range(-1f, 1f); }

        static Tweener Float(object target, float duration, Func<float> get, Action<float> set, float endValue)
        {
            var t = DOTween.Add(new Tweener(), target, duration);
            t.setup = () =>
            {
                float from = get(), to = t.relative ? from + endValue : endValue;
                return p => set(p == 1f ? to : from + (to - from) * p);
            };
            return t;
        }

        static Tweener Vector(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 endValue)
        {
            var t = DOTween.Add(new Tweener(), target, duration);
            t.setup = () =>
            {
                Vector3 from = get(), to = t.relative ? from + endValue : endValue;
                return p => set(p == 1f ? to : from + (to - from) * p);
            };
            return t;
        }

        static Tweener Path(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3[] path, PathType type)
        {
            var t = DOTween.Add(new Tweener(), target, duration);
            t.setup = () =>
            {
                var points = new List<Vector3> { get() };
                points.AddRange(path);
                var lengths = new float[points.Count];
                for (int i = 1; i < points.Count; i++)
                    lengths[i] = lengths[i - 1] + (float)Math.Sqrt(Vector3.SqrMagnitude(points[i] - points[i - 1]));
                return p => set(PointOnPath(points, lengths, p, type == PathType.CatmullRom));
            };
            return t;
        }

        static Vector3 PointOnPath(List<Vector3> points, float[] lengths, float p, bool smooth)
        {
            int last = points.Count - 1;
            if (p >= 1f || lengths[last] <= 0f) return points[last];
            float d = Math.Max(p, 0f) * lengths[last];
            int i = 0;
            while (i < last - 1 && lengths[i + 1] <= d) i++;
            float segment = lengths[i + 1] - lengths[i];
            float u = segment > 0f ? (d - lengths[i]) / segment : 1f;
            Vector3 p1 = points[i], p2 = points[i + 1];
            if (!smooth) return p1 + (p2 - p1) * u;
            Vector3 p0 = points[Math.Max(i - 1, 0)], p3 = points[Math.Min(i + 2, last)];
            return (p1 * 2f + (p2 - p0) * u + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * (u * u)
                + (p1 * 3f - p0 - p2 * 3f + p3) * (u * u * u)) * 0.5f;
        }
    }
}
