// Stand-in for DOTween, which no registry serves: the shortcut extensions this project calls on transforms and UI.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static float L(float a, float b, float p) => p >= 1 ? b : a + (b - a) * p;
        internal static Vector3 L(Vector3 a, Vector3 b, float p) => p >= 1 ? b : a + (b - a) * p;

        static Tweener Vec(Transform t, float d, Func<Vector3> get, Action<Vector3> set, Vector3 end)
        {
            var s = Vector3.zero;
            return TweenRunner.Add(new Tweener(), t, d, () => s = get(), p => set(L(s, end, p)));
        }

        /// <summary>
        /// snapping is ignored in this stub; in DOTween, true rounds the tweened values to whole
        /// numbers.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 end, float d, bool snapping = false) => Vec(t, d, () => t.position, v => t.position = v, end);
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float d) => Vec(t, d, () => t.localPosition, v => t.localPosition = v, end);
        public static Tweener DOScale(this Transform t, Vector3 end, float d) => Vec(t, d, () => t.localScale, v => t.localScale = v, end);

        public static Tweener DOLocalMoveX(this Transform t, float end, float d)
        {
            float s = 0;
            return TweenRunner.Add(new Tweener(), t, d, () => s = t.localPosition.x, p => { var v = t.localPosition; v.x = L(s, end, p); t.localPosition = v; });
        }

        public static Tweener DOLocalMoveY(this Transform t, float end, float d)
        {
            float s = 0;
            return TweenRunner.Add(new Tweener(), t, d, () => s = t.localPosition.y, p => { var v = t.localPosition; v.y = L(s, end, p); t.localPosition = v; });
        }

        public static Tweener DOScaleX(this Transform t, float end, float d)
        {
            float s = 0;
            return TweenRunner.Add(new Tweener(), t, d, () => s = t.localScale.x, p => { var v = t.localScale; v.x = L(s, end, p); t.localScale = v; });
        }

        public static Sequence DOJump(this Transform t, Vector3 end, float jumpPower, int numJumps, float d)
        {
            var s = Vector3.zero;
            return TweenRunner.Add(new Sequence(), t, d, () => s = t.position, p =>
            {
                float f = p * numJumps % 1;
                t.position = L(s, end, p) + (p >= 1 ? Vector3.zero : Vector3.up * (jumpPower * 4 * f * (1 - f)));
            });
        }

        /// <summary>
        /// A new random offset on every update, shrinking linearly to zero; DOTween's vibrato,
        /// randomness and fadeOut options are not offered here.
        /// </summary>
        public static Tweener DOShakePosition(this Transform t, float d, Vector3 strength)
        {
            var s = Vector3.zero;
            return TweenRunner.Add(new Tweener(), t, d, () => s = t.position, p =>
                t.position = p >= 1 ? s : s + new Vector3(strength.x * R(), strength.y * R(), strength.z * R()) * (1 - p));
        }

        static float R() => UnityEngine.Random.Range(-1f, 1f);

        // The path starts at the current position and runs through the points at constant speed along the chords.
        public static Tweener DOPath(this Transform t, Vector3[] path, float d, PathType pathType, PathMode pathMode)
        {
            var tw = new Tweener();
            var w = new Vector3[path.Length + 1];
            var cum = new float[w.Length];
            return TweenRunner.Add(tw, t, d, () =>
            {
                w[0] = t.position;
                path.CopyTo(w, 1);
                for (int i = 1; i < w.Length; i++) cum[i] = cum[i - 1] + (w[i] - w[i - 1]).magnitude;
            }, p =>
            {
                var prev = t.position;
                var pos = OnPath(w, cum, p);
                t.position = pos;
                if (tw.lookAt && pos != prev) t.right = (pos - prev).normalized;
            });
        }

        /// <summary>
        /// Always a Catmull-Rom curve with the end points repeated as their own neighbours. This
        /// stub ignores pathType and pathMode, unlike DOTween, where PathType.Linear moves along
        /// straight segments.
        /// </summary>
        static Vector3 OnPath(Vector3[] w, float[] cum, float p)
        {
            if (p >= 1) return w[w.Length - 1];
            float at = p * cum[cum.Length - 1];
            int i = 0;
            while (i < w.Length - 2 && cum[i + 1] < at) i++;
            float seg = cum[i + 1] - cum[i], u = seg > 0 ? (at - cum[i]) / seg : 1;
            Vector3 a = w[Math.Max(i - 1, 0)], b = w[i], c = w[i + 1], e = w[Math.Min(i + 2, w.Length - 1)];
            return (b * 2f + (c - a) * u + (a * 2f - b * 5f + c * 4f - e) * (u * u) + (b * 3f - a - c * 3f + e) * (u * u * u)) * 0.5f;
        }

        public static int DOKill(this Component target) => TweenRunner.Kill(target);
    }

    public static class DOTweenModuleUI
    {
        static float L(float a, float b, float p) => ShortcutExtensions.L(a, b, p);

        public static Tweener DOFade(this Graphic g, float end, float d)
        {
            float s = 0;
            return TweenRunner.Add(new Tweener(), g, d, () => s = g.color.a, p => { var c = g.color; c.a = L(s, end, p); g.color = c; });
        }

        public static Tweener DOFade(this CanvasGroup g, float end, float d)
        {
            float s = 0;
            return TweenRunner.Add(new Tweener(), g, d, () => s = g.alpha, p => g.alpha = L(s, end, p));
        }

        public static Tweener DOColor(this Graphic g, Color end, float d)
        {
            var s = end;
            return TweenRunner.Add(new Tweener(), g, d, () => s = g.color,
                p => g.color = new Color(L(s.r, end.r, p), L(s.g, end.g, p), L(s.b, end.b, p), L(s.a, end.a, p)));
        }

        public static Tweener DOFillAmount(this Image i, float end, float d)
        {
            float s = 0;
            return TweenRunner.Add(new Tweener(), i, d, () => s = i.fillAmount, p => i.fillAmount = L(s, end, p));
        }
    }
}
