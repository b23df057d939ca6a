// Stand-in for DOTween's shortcut methods (DG.Tweening): a plain replacement so the game's scripts run outside Unity.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static readonly Func<float, float, float, float> LerpF = (a, b, e) => a + (b - a) * e;
        static readonly Func<Vector3, Vector3, float, Vector3> LerpV = (a, b, e) => a + (b - a) * e;
        static readonly Func<Color, Color, float, Color> LerpC = (a, b, e) => Color.Lerp(a, b, e);
        static readonly Func<float, float, bool, float> EndF = (a, b, rel) => rel ? a + b : b;
        static readonly Func<Vector3, Vector3, bool, Vector3> EndV = (a, b, rel) => rel ? a + b : b;
        static readonly Func<Color, Color, bool, Color> EndC = (a, b, rel) => b;
        static readonly Func<Vector3, Vector3, bool, Vector3> Offset = (a, b, rel) => b;

        // The start value is read when the tween starts (after its delay); end(start, endValue, relative) gives the value reached.
        static Tweener Make<T>(object target, float duration, Func<T> get, Action<T> set, T endValue,
            Func<T, T, float, T> lerp, Func<T, T, bool, T> end)
        {
            var tw = new Tweener { target = target, duration = duration };
            T from = default, to = default;
            tw.startup = () =>
            {
                from = get();
                to = end(from, endValue, tw.relative);
            };
            tw.update = e => set(lerp(from, to, e));
            return tw;
        }

        public static void DOKill(this Component target)
        {
            foreach (Tween t in DOTween.Active.ToArray())
            {
                if (ReferenceEquals(t.target, target))
                {
                    DOTween.Kill(t);
                }
            }
        }

        /// <summary>
        /// snapping is ignored in this stub. In DOTween, passing true snaps the tweened values to
        /// whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Make(target, duration, () => target.position, v => target.position = v, endValue, LerpV, EndV);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            Make(target, duration, () => target.localPosition.x, v =>
            {
                Vector3 p = target.localPosition;
                p.x = v;
                target.localPosition = p;
            }, endValue, LerpF, EndF);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            Make(target, duration, () => target.localPosition.y, v =>
            {
                Vector3 p = target.localPosition;
                p.y = v;
                target.localPosition = p;
            }, endValue, LerpF, EndF);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Make(target, duration, () => target.localScale, v => target.localScale = v, endValue, LerpV, EndV);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            Make(target, duration, () => target.localScale.y, v =>
            {
                Vector3 s = target.localScale;
                s.y = v;
                target.localScale = s;
            }, endValue, LerpF, EndF);

        /// <summary>
        /// mode is ignored in this stub, so each absolute turn takes the short way. In DOTween,
        /// modes such as FastBeyond360 can turn past 360 degrees.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(target, false, endValue, duration);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration) =>
            Rotate(target, true, endValue, duration);

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration) =>
            Rotate(target, true, endValue.eulerAngles, duration);

        // Euler angles are interpolated: relative turns go the whole way (360 shows), absolute ones take the short way per axis.
        static Tweener Rotate(Transform target, bool local, Vector3 endValue, float duration) =>
            Make(target, duration, () => (local ? target.localRotation : target.rotation).eulerAngles, v =>
            {
                if (local)
                {
                    target.localRotation = Quaternion.Euler(v);
                }
                else
                {
                    target.rotation = Quaternion.Euler(v);
                }
            }, endValue, LerpV, (a, b, rel) => rel ? a + b : a + new Vector3(Short(b.x - a.x), Short(b.y - a.y), Short(b.z - a.z)));

        static float Short(float d)
        {
            d %= 360;
            return d > 180 ? d - 360 : d < -180 ? d + 360 : d;
        }

        /// <summary>
        /// snapping is ignored here. In DOTween, passing true snaps values to whole numbers.
        /// </summary>
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10,
            float elasticity = 1, bool snapping = false) =>
            Make(target, duration, () => target.localPosition, v => target.localPosition = v, punch,
                (a, b, e) => a + b * Wave(e, vibrato, elasticity), Offset);

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity = 1) =>
            Make(target, duration, () => target.localScale, v => target.localScale = v, punch,
                (a, b, e) => a + b * Wave(e, vibrato, elasticity), Offset);

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity) =>
            Make(target, duration, () => target.localRotation.eulerAngles, v => target.localRotation = Quaternion.Euler(v), punch,
                (a, b, e) => a + b * Wave(e, vibrato, elasticity), Offset);

        // vibrato half-waves, each smaller than the last; the swings past the start are scaled by elasticity.
        static float Wave(float e, int vibrato, float elasticity)
        {
            if (e >= 1)
            {
                return 0;
            }
            int n = Math.Max(1, vibrato);
            float s = e * n;
            float w = MathF.Sin(MathF.PI * s) * (n - Math.Min((int)s, n - 1)) / n;
            return w < 0 ? w * elasticity : w;
        }

        /// <summary>
        /// randomness is ignored in this stub, so each swing direction is drawn freely within
        /// strength. In DOTween, randomness sets how random the shake directions are.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato, float randomness) =>
            Shake(target, duration, () => target.localPosition, v => target.localPosition = v, strength, vibrato);

        /// <summary>
        /// randomness is ignored here as well, unlike in DOTween.
        /// </summary>
        public static Tweener DOShakeScale(this Transform target, float duration, float strength, int vibrato, float randomness) =>
            Shake(target, duration, () => target.localScale, v => target.localScale = v,
                new Vector3(strength, strength, strength), vibrato);

        // vibrato * duration swings, each out to a random point within strength and back, fading to the start.
        static Tweener Shake(Transform target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 strength, int vibrato)
        {
            int n = Math.Max(1, (int)(vibrato * duration));
            int swing = -1;
            Vector3 dir = default;
            return Make(target, duration, get, set, strength, (a, b, e) =>
            {
                if (e >= 1)
                {
                    return a;
                }
                float s = e * n;
                if ((int)s != swing)
                {
                    swing = (int)s;
                    dir = new Vector3(b.x * UnityEngine.Random.Range(-1f, 1f), b.y * UnityEngine.Random.Range(-1f, 1f),
                        b.z * UnityEngine.Random.Range(-1f, 1f));
                }
                return a + dir * (MathF.Sin(MathF.PI * (s - swing)) * (1 - e));
            }, Offset);
        }

        /// <summary>
        /// snapping is ignored in both jump methods of this stub. In DOTween, passing true snaps
        /// values to whole numbers.
        /// </summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration,
            bool snapping = false) =>
            Jump(target, Make(target, duration, () => target.position, v => target.position = v, endValue,
                Arc(jumpPower, numJumps), EndV));

        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration,
            bool snapping = false) =>
            Jump(target, Make(target, duration, () => target.localPosition, v => target.localPosition = v, endValue,
                Arc(jumpPower, numJumps), EndV));

        // A straight line to the end plus numJumps parabolic arcs of height power; the sequence's ease shapes the time.
        static Func<Vector3, Vector3, float, Vector3> Arc(float power, int numJumps) => (a, b, e) =>
        {
            float u = e * numJumps - MathF.Floor(e * numJumps);
            return a + (b - a) * e + new Vector3(0, e >= 1 ? 0 : power * 4 * u * (1 - u), 0);
        };

        static Sequence Jump(Transform target, Tweener move)
        {
            move.ease = null;
            Sequence s = DOTween.Sequence().Append(move);
            s.target = target;
            return s;
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            Make(target, duration, () => target.anchoredPosition.y, v =>
            {
                Vector2 p = target.anchoredPosition;
                p.y = v;
                target.anchoredPosition = p;
            }, endValue, LerpF, EndF);

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration) =>
            Make(target, duration, () => target.orthographicSize, v => target.orthographicSize = v, endValue, LerpF, EndF);

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            Make(target, duration, () => target.color.a, v =>
            {
                Color c = target.color;
                c.a = v;
                target.color = c;
            }, endValue, LerpF, EndF);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            Make(target, duration, () => target.color.a, v =>
            {
                Color c = target.color;
                c.a = v;
                target.color = c;
            }, endValue, LerpF, EndF);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            Make(target, duration, () => target.alpha, v => target.alpha = v, endValue, LerpF, EndF);

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            Make(target, duration, () => target.color, v => target.color = v, endValue, LerpC, EndC);

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            Make(target, duration, () => target.color, v => target.color = v, endValue, LerpC, EndC);

        public static Tweener DOColor(this Material target, Color endValue, float duration) =>
            Make(target, duration, () => target.color, v => target.color = v, endValue, LerpC, EndC);
    }
}
