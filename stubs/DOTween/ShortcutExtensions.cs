// Stand-in for DOTween (DG.Tweening): the DO* shortcuts on engine objects that the project calls,
// and DOKill/DOComplete/DORewind by target.
// Written for this project from its callers. Shake and punch are fixed (not random) curves that
// end where they started.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        // Transform: position, scale, rotation

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => V3(target, () => target.position, v => target.position = v, endValue, duration, snapping);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => F(target, () => target.position.x, x => { var p = target.position; p.x = x; target.position = p; }, endValue, duration, snapping);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => F(target, () => target.position.y, y => { var p = target.position; p.y = y; target.position = p; }, endValue, duration, snapping);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => V3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => F(target, () => target.localPosition.x, x => { var p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration, snapping);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => F(target, () => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration, snapping);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => V3(target, () => target.localScale, v => target.localScale = v, endValue, duration, false);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
            => F(target, () => target.localScale.x, x => { var s = target.localScale; s.x = x; target.localScale = s; }, endValue, duration, false);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
            => F(target, () => target.localScale.y, y => { var s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration, false);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, () => target.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration, mode);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, () => target.localEulerAngles, v => target.localRotation = Quaternion.Euler(v), endValue, duration, mode);

        /// <summary>Scale swings out by punch and back, vibrato half-swings that shrink to nothing; elasticity scales the swings back past the start.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
            => TweenManager.Create<Vector3, Vector3, VectorOptions>(target, () => target.localScale, v => target.localScale = v, punch, duration,
                (start, p, t, _) => Add(start, Mul(p, Punch(t, vibrato, elasticity))));

        /// <summary>
        /// Both overloads move the world position here, while DOTween's DOShakePosition shakes the
        /// local position. The two give different results under a parent that is moved, turned or
        /// scaled.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
            => target.DOShakePosition(duration, new Vector3(strength, strength, 0), vibrato, randomness, snapping, fadeOut);

        /// <summary>Position wobbles around the start by up to strength on each axis, vibrato times, and ends on the start.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
            => V3Shake(target, () => target.position, v => target.position = v, strength, duration, vibrato, snapping, fadeOut);

        /// <summary>Moves to endValue in numJumps arcs that rise jumpPower above the straight line.</summary>
        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            var jump = TweenManager.Create<Vector3, Vector3, VectorOptions>(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, duration,
                (a, b, t, lin) => Add(TweenManager.Lerp(a, b, t), new Vector3(0, jumpPower * Arc(lin, numJumps), 0)));
            return DOTween.Sequence().Append(jump).SetTarget(target);
        }

        // RectTransform

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => V2(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, snapping);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
            => F(target, () => target.anchoredPosition.x, x => { var p = target.anchoredPosition; p.x = x; target.anchoredPosition = p; }, endValue, duration, snapping);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => F(target, () => target.anchoredPosition.y, y => { var p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration, snapping);

        public static Tweener DOAnchorMin(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => V2(target, () => target.anchorMin, v => target.anchorMin = v, endValue, duration, snapping);

        public static Tweener DOAnchorMax(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => V2(target, () => target.anchorMax, v => target.anchorMax = v, endValue, duration, snapping);

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => V2(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, snapping);

        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
            => TweenManager.Create<Vector2, Vector2, VectorOptions>(target, () => target.anchoredPosition, v => target.anchoredPosition = Snap(v, snapping),
                new Vector2(strength, strength), duration,
                (a, s, t, _) => { var o = Shake(new Vector3(s.x, s.y, 0), t, vibrato, fadeOut); return new Vector2(a.x + o.x, a.y + o.y); });

        public static Sequence DOJumpAnchorPos(this RectTransform target, Vector2 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            var jump = TweenManager.Create<Vector2, Vector2, VectorOptions>(target, () => target.anchoredPosition, v => target.anchoredPosition = Snap(v, snapping), endValue, duration,
                (a, b, t, lin) => { var p = TweenManager.Lerp(a, b, t); return new Vector2(p.x, p.y + jumpPower * Arc(lin, numJumps)); });
            return DOTween.Sequence().Append(jump).SetTarget(target);
        }

        // Colour and alpha

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
            => C(target, () => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => Fade(target, () => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
            => C(target, () => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOColor(this Material target, Color endValue, float duration)
            => C(target, () => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
            => F(target, () => target.GetFloat(property), x => target.SetFloat(property, x), endValue, duration, false);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => F(target, () => target.alpha, a => target.alpha = a, endValue, duration, false);

        // By target

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
        public static int DOKill(this Material target, bool complete = false) => DOTween.Kill(target, complete);

        /// <summary>Jumps this target's tweens to their end, firing their OnComplete; withCallbacks also fires sequence inner callbacks.</summary>
        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            var found = TweenManager.WithTarget(target);
            foreach (var t in found) t.Complete(withCallbacks);
            return found.Count;
        }

        /// <summary>Puts this target's tweens back to their start values and pauses them.</summary>
        public static int DORewind(this Component target, bool includeDelay = true)
        {
            var found = TweenManager.WithTarget(target);
            foreach (var t in found)
            {
                t.Rewind();
                if (!includeDelay) t.elapsed = t.delay;
                t.Pause();
            }
            return found.Count;
        }

        // Builders

        static Tweener F(object target, DOGetter<float> get, DOSetter<float> set, float end, float duration, bool snapping)
            => TweenManager.Create<float, float, FloatOptions>(target, get, x => set(snapping ? (float)Math.Round(x) : x), end, duration, (a, b, t, _) => a + (b - a) * t);

        static Tweener V2(object target, DOGetter<Vector2> get, DOSetter<Vector2> set, Vector2 end, float duration, bool snapping)
            => TweenManager.Create<Vector2, Vector2, VectorOptions>(target, get, v => set(Snap(v, snapping)), end, duration, (a, b, t, _) => TweenManager.Lerp(a, b, t));

        static Tweener V3(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float duration, bool snapping)
            => TweenManager.Create<Vector3, Vector3, VectorOptions>(target, get, v => set(Snap(v, snapping)), end, duration, (a, b, t, _) => TweenManager.Lerp(a, b, t));

        static Tweener V3Shake(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 strength, float duration, int vibrato, bool snapping, bool fadeOut)
            => TweenManager.Create<Vector3, Vector3, VectorOptions>(target, get, v => set(Snap(v, snapping)), strength, duration,
                (a, s, t, _) => Add(a, Shake(s, t, vibrato, fadeOut)));

        static Tweener C(object target, DOGetter<Color> get, DOSetter<Color> set, Color end, float duration)
            => TweenManager.Create<Color, Color, ColorOptions>(target, get, set, end, duration, (a, b, t, _) => TweenManager.Lerp(a, b, t));

        static Tweener Fade(object target, DOGetter<Color> get, DOSetter<Color> set, float endAlpha, float duration)
            => TweenManager.Create<Color, float, ColorOptions>(target, get, set, endAlpha, duration,
                (a, b, t, _) => { var c = get(); c.a = a.a + (b - a.a) * t; return c; });

        /// <summary>Fast: each axis turns the short way (at most 180 degrees); FastBeyond360: straight from the start angles to the end angles.</summary>
        static Tweener Rotate(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float duration, RotateMode mode)
            => TweenManager.Create<Vector3, Vector3, VectorOptions>(target, get, set, end, duration, (a, b, t, _) =>
            {
                if (mode == RotateMode.Fast) b = new Vector3(a.x + ShortAngle(b.x - a.x), a.y + ShortAngle(b.y - a.y), a.z + ShortAngle(b.z - a.z));
                return TweenManager.Lerp(a, b, t);
            });

        static float ShortAngle(float delta)
        {
            delta %= 360;
            if (delta > 180) delta -= 360;
            else if (delta <= -180) delta += 360;
            return delta;
        }

        static float Punch(float t, int vibrato, float elasticity)
        {
            int n = Math.Max(1, vibrato);
            if (t <= 0 || t >= 1) return 0;
            int swing = Math.Min(n - 1, (int)(t * n));
            float amplitude = (float)(n - swing) / n * (swing % 2 == 0 ? 1 : -elasticity);
            return amplitude * Math.Abs((float)Math.Sin(Math.PI * n * t));
        }

        /// <summary>
        /// The randomness argument never reaches this curve, so a shake with the same arguments
        /// always looks the same; in DOTween, randomness controls how random the shake directions
        /// are.
        /// </summary>
        static Vector3 Shake(Vector3 strength, float t, int vibrato, bool fadeOut)
        {
            if (t <= 0 || t >= 1) return new Vector3(0, 0, 0);
            float fade = fadeOut ? 1 - t : 1;
            double w = 2 * Math.PI * Math.Max(1, vibrato) * t;
            return new Vector3(strength.x * fade * (float)Math.Sin(w), strength.y * fade * (float)Math.Sin(2 * w), strength.z * fade * (float)Math.Sin(3 * w));
        }

        static float Arc(float t, int numJumps) => Math.Abs((float)Math.Sin(Math.PI * Math.Max(1, numJumps) * t));

        static Vector3 Add(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        static Vector3 Mul(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        static Vector2 Snap(Vector2 v, bool snapping) => snapping ? new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y)) : v;
        static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
    }
}
