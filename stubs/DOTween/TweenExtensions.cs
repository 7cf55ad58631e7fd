// Stand-in for DOTween (DG.Tweening): the settings (SetEase, SetLoops, OnComplete...), sequence
// building (Append, Join, Insert...) and control (Play, Kill, Complete...) extension methods.
// Written for this project from its callers.
using UnityEngine;

namespace DG.Tweening
{
    public static partial class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        /// <summary>loops: -1 for endless; Yoyo plays every second loop backwards.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }

        /// <summary>The tween is killed once the GameObject is destroyed.</summary>
        public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween
        {
            t.link = gameObject;
            t.hasLink = gameObject != null;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) { s.Add(s.LoopDuration, t, null); return s; }
        public static Sequence Join(this Sequence s, Tween t) { s.Add(s.LastInsertTime, t, null); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.Add(atPosition, t, null); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.Add(s.LoopDuration, null, callback); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.AddInterval(interval); return s; }
    }

    public static partial class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t.active && t.parent == null && !t.isComplete) t.isPlaying = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t.active && t.parent == null) t.isPlaying = false;
            return t;
        }

        /// <summary>Back to the start values and playing again, waiting the delay again unless includeDelay is false.</summary>
        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (!t.active || t.parent != null) return;
            t.Rewind();
            if (!includeDelay) t.elapsed = t.delay;
            t.isPlaying = true;
        }

        /// <summary>Jumps to the end and fires OnComplete; withCallbacks also fires a sequence's inner callbacks on the way.</summary>
        public static void Complete(this Tween t) => t.Complete(false);

        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (!t.active || t.parent != null || t.loops < 0) return;
            t.Goto(t.FullDuration, true, withCallbacks);
            if (t.autoKill) t.Kill();
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            // A tween field that was never set may be killed: nothing happens.
            if (t == null || !t.active || t.parent != null) return;
            if (complete)
            {
                t.Complete();
                if (!t.active) return;
            }
            if (t is Sequence s) s.KillChildren();
            t.DoKill();
        }

        public static bool IsActive(this Tween t) => t != null && t.active;
        public static bool IsPlaying(this Tween t) => t.active && t.isPlaying;
        public static bool IsComplete(this Tween t) => t.active && t.isComplete;

        /// <summary>Length without the delay; with loops unless includeLoops is false (endless loops: infinity).</summary>
        public static float Duration(this Tween t, bool includeLoops = true)
            => !includeLoops ? t.LoopDuration : t.loops < 0 ? float.PositiveInfinity : t.LoopDuration * t.loops;
    }
}
