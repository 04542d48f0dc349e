// Stand-in for the DOTween tweening library (DG.Tweening): the DO* shortcut extension methods the game calls.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static float L(float a, float b, float p) => Mathf.LerpUnclamped(a, b, p);

        static Vector3 L(Vector3 a, Vector3 b, float p) { return new Vector3(L(a.x, b.x, p), L(a.y, b.y, p), L(a.z, b.z, p)); }

        static Color L(Color a, Color b, float p) { return new Color(L(a.r, b.r, p), L(a.g, b.g, p), L(a.b, b.b, p), L(a.a, b.a, p)); }

        static Tweener To(UnityEngine.Object target, Func<float> get, Action<float> set, float end, float duration)
        {
            float from = 0;
            return new Tweener(target, duration, () => from = get(), p => set(L(from, end, p)));
        }

        static Tweener To(UnityEngine.Object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
        {
            Vector3 from = default;
            return new Tweener(target, duration, () => from = get(), p => set(L(from, end, p)));
        }

        static Tweener To(UnityEngine.Object target, Func<Color> get, Action<Color> set, Color end, float duration)
        {
            Color from = default;
            return new Tweener(target, duration, () => from = get(), p => set(L(from, end, p)));
        }

        // Tweens the x (or else the y) of a vector property; its other axes keep their current values.
        static Tweener Axis(Transform target, Func<Vector3> get, Action<Vector3> set, bool x, float end, float duration)
        {
            return To(target, () => x ? get().x : get().y, a =>
            {
                Vector3 v = get();
                set(x ? new Vector3(a, v.y, v.z) : new Vector3(v.x, a, v.z));
            }, end, duration);
        }

        static Color Alpha(Color c, float a)
        {
            c.a = a;
            return c;
        }

        public static Tweener DOFade(this Graphic target, float end, float duration)
        {
            return To(target, () => target.color.a, a => target.color = Alpha(target.color, a), end, duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float end, float duration)
        {
            return To(target, () => target.color.a, a => target.color = Alpha(target.color, a), end, duration);
        }

        public static Tweener DOColor(this Graphic target, Color end, float duration)
        {
            return To(target, () => target.color, c => target.color = c, end, duration);
        }

        public static Tweener DOColor(this SpriteRenderer target, Color end, float duration)
        {
            return To(target, () => target.color, c => target.color = c, end, duration);
        }

        public static Tweener DOColor(this LineRenderer target, Color2 start, Color2 end, float duration)
        {
            return new Tweener(target, duration, () => { }, p =>
            {
                target.startColor = L(start.ca, end.ca, p);
                target.endColor = L(start.cb, end.cb, p);
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 end, float duration)
        {
            return To(target, () => target.localScale, v => target.localScale = v, end, duration);
        }

        public static Tweener DOScale(this Transform target, float end, float duration)
        {
            return DOScale(target, new Vector3(end, end, end), duration);
        }

        public static Tweener DOScaleX(this Transform target, float end, float duration)
        {
            return Axis(target, () => target.localScale, v => target.localScale = v, true, end, duration);
        }

        public static Tweener DOScaleY(this Transform target, float end, float duration)
        {
            return Axis(target, () => target.localScale, v => target.localScale = v, false, end, duration);
        }

        public static Tweener DOMove(this Transform target, Vector3 end, float duration)
        {
            return To(target, () => target.position, v => target.position = v, end, duration);
        }

        public static Tweener DOMoveX(this Transform target, float end, float duration)
        {
            return Axis(target, () => target.position, v => target.position = v, true, end, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 end, float duration)
        {
            return To(target, () => target.localPosition, v => target.localPosition = v, end, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float end, float duration)
        {
            return Axis(target, () => target.localPosition, v => target.localPosition = v, true, end, duration);
        }

        // Fast turns each euler axis the short way; FastBeyond360 turns by the full difference (0 -> 360 is a turn).
        public static Tweener DORotate(this Transform target, Vector3 end, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 from = default, to = default;
            return new Tweener(target, duration, () =>
            {
                from = target.eulerAngles;
                to = mode == RotateMode.Fast ? new Vector3(Near(from.x, end.x), Near(from.y, end.y), Near(from.z, end.z)) : end;
            }, p => target.rotation = Quaternion.Euler(L(from, to, p)));
        }

        static float Near(float from, float end)
        {
            float d = ((end - from) % 360 + 540) % 360 - 180;
            return from + d;
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            // This shakes only in x and y, leaving z as it was; DOTween's Transform shake also
            // moves z, and only its Camera shake keeps to x and y.
            return Shake(target, target, duration, strength, vibrato, randomness, snapping, fadeOut);
        }

        public static Tweener DOShakePosition(this Camera target, float duration, float strength, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return Shake(target, target.transform, duration, strength, vibrato, randomness, snapping, fadeOut);
        }

        // Moves the local position through vibrato-per-second random offsets in the xy plane (each turned about
        // 180 +- randomness degrees from the last, shrinking to 0 with fadeOut) and ends at the start position.
        static Tweener Shake(UnityEngine.Object target, Transform t, float duration, float strength, int vibrato,
            float randomness, bool snapping, bool fadeOut)
        {
            Vector3 from = default;
            Vector3[] points = null;
            return new Tweener(target, duration, () =>
            {
                from = t.localPosition;
                int n = Math.Max(2, (int)(duration * vibrato));
                points = new Vector3[n + 1];
                float angle = UnityEngine.Random.Range(0f, 360f);
                for (int i = 1; i < n; i++)
                {
                    angle += 180 + UnityEngine.Random.Range(-randomness, randomness);
                    float r = strength * (fadeOut ? 1 - (float)i / n : 1);
                    float rad = angle * MathF.PI / 180;
                    points[i] = new Vector3(MathF.Cos(rad) * r, MathF.Sin(rad) * r, 0);
                }
            }, p =>
            {
                int n = points.Length - 1;
                int i = Math.Min((int)(p * n), n - 1);
                Vector3 o = L(points[i], points[i + 1], p * n - i);
                Vector3 v = new Vector3(from.x + o.x, from.y + o.y, from.z + o.z);
                t.localPosition = snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;
            }).SetEase(Ease.Linear);
        }

        /// <summary>
        /// DOTween's DOKill also takes a complete flag, default false; this stub has no such
        /// parameter, so it never completes the tweens it kills.
        /// </summary>
        public static int DOKill(this Component target)
        {
            return DOTween.Kill(target);
        }

        public static int DOPause(this Component target)
        {
            return DOTween.SetPaused(target, true);
        }

        public static int DOPlay(this Component target)
        {
            return DOTween.SetPaused(target, false);
        }
    }
}
