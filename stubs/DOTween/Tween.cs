// Stand-in for DOTween (DG.Tweening): Tween, Tweener, TweenerCore and Sequence.
// Written for this project from its callers. A tween keeps its elapsed time (delay included);
// the engine's frames move it forward (see TweenManager), Complete jumps it to the end.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public abstract partial class Tween
    {
        public float timeScale = 1;

        internal object target;
        internal UnityEngine.GameObject link;
        internal bool hasLink;
        internal float delay, duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool autoKill = true;
        internal bool active = true, isPlaying = true, isComplete, startedUp;
        internal float elapsed;
        internal Sequence parent;
        internal TweenCallback onUpdate;
        public TweenCallback onComplete, onKill;

        internal virtual float LoopDuration => duration;
        internal float FullDuration => loops < 0 ? float.PositiveInfinity : delay + LoopDuration * loops;

        /// <summary>Reads the start values; runs once, when the tween first gets past its delay.</summary>
        internal abstract void Startup();
        /// <summary>Sets the tweened value for a position inside one loop (0..LoopDuration).</summary>
        internal abstract void Apply(float position, bool innerCallbacks);
        internal abstract void RewindValues();

        /// <summary>
        /// Moves to the given elapsed time (delay included) and applies the value there. ownCallbacks:
        /// this tween's OnUpdate/OnComplete; innerCallbacks: those of a sequence's callbacks and nested tweens.
        /// </summary>
        internal void Goto(float to, bool ownCallbacks, bool innerCallbacks)
        {
            float full = FullDuration;
            bool end = to >= full;
            elapsed = end ? full : Math.Max(0, to);
            if (elapsed < delay && !end)
            {
                if (startedUp) RewindValues();
                isComplete = false;
                return;
            }
            if (!startedUp) { startedUp = true; Startup(); }
            float loopDuration = LoopDuration;
            float t = elapsed - delay;
            int loop;
            float position;
            if (end) { loop = loops - 1; position = loopDuration; }
            else if (loopDuration <= 0) { loop = 0; position = 0; }
            else
            {
                loop = (int)(t / loopDuration);
                position = t - loop * loopDuration;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) position = loopDuration - position;
            Apply(position, innerCallbacks);
            if (ownCallbacks) onUpdate?.Invoke();
            if (end && !isComplete)
            {
                isComplete = true;
                isPlaying = false;
                if (ownCallbacks) onComplete?.Invoke();
            }
            else if (!end) isComplete = false;
        }

        internal void Rewind()
        {
            if (startedUp) RewindValues();
            elapsed = 0;
            isComplete = false;
        }

        internal void DoKill()
        {
            if (!active) return;
            active = false;
            isPlaying = false;
            TweenManager.Remove(this);
            onKill?.Invoke();
        }
    }

    public abstract partial class Tweener : Tween
    {
        /// <summary>Sets new start and end values (and duration when not negative); the start value is no longer read from the target.</summary>
        public abstract Tweener ChangeValues(object newStartValue, object newEndValue, float newDuration = -1);
    }

    public partial class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal T1 startValue;
        internal T2 endValue;
        internal DOGetter<T1> getter;
        internal DOSetter<T1> setter;
        /// <summary>(start, end, eased t, linear t) to the value at that point.</summary>
        internal Func<T1, T2, float, float, T1> evaluate;
        internal bool startFixed;

        internal override void Startup()
        {
            if (!startFixed) startValue = getter();
        }

        internal override void Apply(float position, bool innerCallbacks)
        {
            float t = duration > 0 ? Math.Min(1, position / duration) : 1;
            setter(evaluate(startValue, endValue, EaseCurves.Evaluate(ease, t), t));
        }

        internal override void RewindValues() => setter(evaluate(startValue, endValue, EaseCurves.Evaluate(ease, 0), 0));

        public override Tweener ChangeValues(object newStartValue, object newEndValue, float newDuration = -1)
        {
            startValue = (T1)newStartValue;
            endValue = (T2)newEndValue;
            startFixed = true;
            if (newDuration >= 0) duration = newDuration;
            return this;
        }
    }

    /// <summary>Tweens, callbacks and intervals laid out on one time line.</summary>
    public sealed partial class Sequence : Tween
    {
        struct Item
        {
            public float time;
            public Tween tween;
            public TweenCallback callback;
        }

        readonly List<Item> items = new List<Item>();
        float intervalEnd, lastInsertTime, lastPosition = -1;

        internal Sequence() => ease = Ease.Linear;

        internal override float LoopDuration
        {
            get
            {
                float d = intervalEnd;
                foreach (var item in items)
                    if (item.tween != null) d = Math.Max(d, item.time + item.tween.FullDuration);
                return d;
            }
        }

        internal void Add(float time, Tween tween, TweenCallback callback)
        {
            if (tween != null)
            {
                if (!tween.active || tween.parent != null) return;
                tween.parent = this;
                tween.isPlaying = false;
                TweenManager.Remove(tween);
            }
            else intervalEnd = Math.Max(intervalEnd, time);
            lastInsertTime = time;
            items.Add(new Item { time = time, tween = tween, callback = callback });
        }

        internal void AddInterval(float interval)
        {
            float at = LoopDuration;
            lastInsertTime = at;
            intervalEnd = at + interval;
        }

        internal float LastInsertTime => lastInsertTime;

        internal override void Startup() { }

        /// <summary>
        /// The sequence's ease is never read here, so its time line always runs linearly in this
        /// stub, while DOTween eases a sequence's whole time line by the ease given to SetEase.
        /// </summary>
        internal override void Apply(float position, bool innerCallbacks)
        {
            float from = lastPosition;
            lastPosition = position;
            if (position >= from)
            {
                foreach (var item in items.ToArray())
                {
                    if (!active) return;
                    if (item.tween == null)
                    {
                        if (innerCallbacks && from < item.time && position >= item.time) item.callback?.Invoke();
                    }
                    else if (position >= item.time && from < item.time + item.tween.FullDuration)
                        item.tween.Goto(position - item.time, innerCallbacks, innerCallbacks);
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    var item = items[i];
                    if (item.tween != null && from > item.time && position < item.time + item.tween.FullDuration)
                        item.tween.Goto(position - item.time, false, false);
                }
            }
        }

        internal override void RewindValues()
        {
            for (int i = items.Count - 1; i >= 0; i--)
                items[i].tween?.Rewind();
            lastPosition = -1;
        }

        internal void KillChildren()
        {
            foreach (var item in items)
                if (item.tween != null)
                {
                    if (item.tween is Sequence s) s.KillChildren();
                    item.tween.DoKill();
                }
        }

        internal bool Contains(object target)
        {
            foreach (var item in items)
                if (item.tween != null && (ReferenceEquals(item.tween.target, target) || (item.tween is Sequence s && s.Contains(target))))
                    return true;
            return false;
        }
    }
}
