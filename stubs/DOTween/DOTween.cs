// Stand-in for DOTween (DG.Tweening): the DOTween and DOVirtual entry points and the manager
// that moves every live tween on the engine's frames.
// Written for this project from its callers.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static partial class DOTween
    {
        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => TweenManager.Create<float, float, FloatOptions>(null, getter, setter, endValue, duration, (a, b, t, _) => a + (b - a) * t);

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
            => TweenManager.Create<Vector2, Vector2, VectorOptions>(null, getter, setter, endValue, duration, (a, b, t, _) => TweenManager.Lerp(a, b, t));

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => TweenManager.Create<Vector3, Vector3, VectorOptions>(null, getter, setter, endValue, duration, (a, b, t, _) => TweenManager.Lerp(a, b, t));

        public static TweenerCore<Vector4, Vector4, VectorOptions> To(DOGetter<Vector4> getter, DOSetter<Vector4> setter, Vector4 endValue, float duration)
            => TweenManager.Create<Vector4, Vector4, VectorOptions>(null, getter, setter, endValue, duration, (a, b, t, _) => TweenManager.Lerp(a, b, t));

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
            => TweenManager.Create<Color, Color, ColorOptions>(null, getter, setter, endValue, duration, (a, b, t, _) => TweenManager.Lerp(a, b, t));

        public static Sequence Sequence()
        {
            var s = new Sequence();
            TweenManager.Add(s);
            return s;
        }

        /// <summary>Kills the live tweens whose target is the given object (completing them first when asked); returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            // Only tweens whose target is this same object are matched here, while DOTween's Kill
            // also kills tweens whose id equals the argument; this stub never looks at ids.
            foreach (var t in TweenManager.WithTarget(targetOrId))
            {
                t.Kill(complete);
                n++;
            }
            return n;
        }

        /// <summary>True while a live (not killed) tween has this target, itself or nested in a sequence.</summary>
        public static bool IsTweening(object targetOrId)
        {
            // As in Kill, only the target is compared here, while DOTween's IsTweening also
            // accepts a tween id.
            foreach (var t in TweenManager.Live())
                if (ReferenceEquals(t.target, targetOrId) || (t is Sequence s && s.Contains(targetOrId)))
                    return true;
            return false;
        }
    }

    public static partial class DOVirtual
    {
        /// <summary>Tweens a value from one number to another, handing each step to onVirtualUpdate.</summary>
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float value = from;
            var t = DOTween.To(() => value, x => { value = x; onVirtualUpdate(x); }, to, duration);
            t.startValue = from;
            t.startFixed = true;
            return t;
        }
    }

    /// <summary>Keeps the live top-level tweens and moves them each frame.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent driver;

        internal static TweenerCore<T1, T2, TOptions> Create<T1, T2, TOptions>(object target, DOGetter<T1> getter, DOSetter<T1> setter,
            T2 endValue, float duration, Func<T1, T2, float, float, T1> evaluate) where TOptions : struct
        {
            var t = new TweenerCore<T1, T2, TOptions>
            {
                target = target, getter = getter, setter = setter, endValue = endValue, duration = Math.Max(0, duration), evaluate = evaluate,
            };
            Add(t);
            return t;
        }

        internal static void Add(Tween t)
        {
            tweens.Add(t);
            if (driver == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<DOTweenComponent>();
            }
        }

        internal static void Remove(Tween t) => tweens.Remove(t);

        internal static List<Tween> Live() => tweens.FindAll(t => t.active);

        internal static List<Tween> WithTarget(object target) => tweens.FindAll(t => t.active && ReferenceEquals(t.target, target));

        internal static void Update(float deltaTime)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.parent != null) continue;
                if ((t.hasLink && t.link == null) || (t.target is UnityEngine.Object o && o == null))
                {
                    t.Kill();
                    continue;
                }
                if (!t.isPlaying) continue;
                try
                {
                    t.Goto(t.elapsed + deltaTime * t.timeScale, true, true);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.Kill();
                    continue;
                }
                if (t.isComplete && t.autoKill) t.Kill();
            }
        }

        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t) => new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        internal static Vector4 Lerp(Vector4 a, Vector4 b, float t) => new Vector4(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
        internal static Color Lerp(Color a, Color b, float t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }

    /// <summary>The hidden behaviour on a DontDestroyOnLoad object whose Update moves all tweens by Time.deltaTime.</summary>
    public sealed partial class DOTweenComponent : MonoBehaviour
    {
        void Update() => TweenManager.Update(Time.deltaTime);
    }
}
