// Stand-in for DOTween (DG.Tweening): the easing curves behind SetEase.
// Written for this project from its callers; the usual Penner curves, t and result in 0..1.
using System;

namespace DG.Tweening
{
    internal static class EaseCurves
    {
        const float Back = 1.70158f;
        const float Pi = (float)Math.PI;

        /// <summary>
        /// Each curve uses fixed constants here, such as the Back overshoot of 1.70158 and a set
        /// Elastic shape. DOTween's SetEase can instead pass another overshoot, or an amplitude and
        /// period, to reshape these curves.
        /// </summary>
        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - (float)Math.Cos(t * Pi / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Pi / 2);
                case Ease.InOutSine: return -((float)Math.Cos(Pi * t) - 1) / 2;
                case Ease.InQuad: return In(t, 2);
                case Ease.OutQuad: return Out(t, 2);
                case Ease.InOutQuad: return InOut(t, 2);
                case Ease.InCubic: return In(t, 3);
                case Ease.OutCubic: return Out(t, 3);
                case Ease.InOutCubic: return InOut(t, 3);
                case Ease.InQuart: return In(t, 4);
                case Ease.OutQuart: return Out(t, 4);
                case Ease.InOutQuart: return InOut(t, 4);
                case Ease.InQuint: return In(t, 5);
                case Ease.OutQuint: return Out(t, 5);
                case Ease.InOutQuint: return InOut(t, 5);
                case Ease.InExpo: return t <= 0 ? 0 : (float)Math.Pow(2, 10 * t - 10);
                case Ease.OutExpo: return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
                    return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2 : (2 - (float)Math.Pow(2, -20 * t + 10)) / 2;
                case Ease.InCirc: return 1 - (float)Math.Sqrt(1 - Math.Min(1, t * t));
                case Ease.OutCirc: return (float)Math.Sqrt(Math.Max(0, 1 - (t - 1) * (t - 1)));
                case Ease.InOutCirc:
                    return t < 0.5f
                        ? (1 - (float)Math.Sqrt(1 - Math.Min(1, 4 * t * t))) / 2
                        : ((float)Math.Sqrt(Math.Max(0, 1 - (-2 * t + 2) * (-2 * t + 2))) + 1) / 2;
                case Ease.InElastic: return 1 - OutElastic(1 - t);
                case Ease.OutElastic: return OutElastic(t);
                case Ease.InOutElastic: return t < 0.5f ? (1 - OutElastic(1 - 2 * t)) / 2 : (1 + OutElastic(2 * t - 1)) / 2;
                case Ease.InBack: return (Back + 1) * t * t * t - Back * t * t;
                case Ease.OutBack: return 1 - Evaluate(Ease.InBack, 1 - t);
                case Ease.InOutBack: return t < 0.5f ? Evaluate(Ease.InBack, 2 * t) / 2 : (1 + Evaluate(Ease.OutBack, 2 * t - 1)) / 2;
                case Ease.InBounce: return 1 - OutBounce(1 - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1 - OutBounce(1 - 2 * t)) / 2 : (1 + OutBounce(2 * t - 1)) / 2;
                default: return t;
            }
        }

        static float In(float t, int p) => (float)Math.Pow(t, p);
        static float Out(float t, int p) => 1 - (float)Math.Pow(1 - t, p);
        static float InOut(float t, int p) => t < 0.5f ? (float)Math.Pow(2 * t, p) / 2 : 1 - (float)Math.Pow(2 - 2 * t, p) / 2;

        static float OutElastic(float t)
        {
            if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
            return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3))) + 1;
        }

        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }
}
