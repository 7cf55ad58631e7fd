/*
 * Per-cube animation state for three independent channels: movement toward a target, color change,
 * and punch scaling. Each channel has a flag, its parameters and elapsed or delay values, and the
 * Start and Stop methods only write these fields. Nothing here advances time or moves, tints or
 * scales the transform. Awake snapshots the scale, target smooth time and color duration set in
 * the inspector, so StopTarget and StartColor(Color) can fall back to them.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Entity
{
    [RequireComponent(typeof(PlaceValueCube))]
    public class PlaceValueEntityAnimation : MonoBehaviour
    {
        //Target animation state
        [Header("Targetting")]
        [SerializeField]
        internal bool targetting;

        [SerializeField]
        internal Vector3 target;

        [SerializeField]
        internal bool targetRelative;

        [SerializeField]
        internal Transform targetSpace;

        [SerializeField]
        internal float targetDelay;

        /// <summary>
        /// The inspector value here is copied into targetSmoothTimeOriginal in Awake, and
        /// StopTarget restores it.
        /// </summary>
        [SerializeField]
        internal float targetSmoothTime = 0.02f;

        [SerializeField]
        internal bool targetAutoStop;

        /// <summary>
        /// Neither StopTarget nor Reset clears this, so a restarted target keeps whatever velocity
        /// was last stored.
        /// </summary>
        internal Vector3 targetVelocity;
        internal float targetSmoothTimeOriginal = 0.02f;

        //Color animation state

        [Header("Color")]
        [SerializeField]
        internal bool coloring;

        [SerializeField]
        internal Color color;

        [SerializeField]
        internal Color colorFrom;

        /// <summary>
        /// StartColor sets this to false and StartColorYoyo sets it to true; StopColor returns it
        /// to true, its default.
        /// </summary>
        [SerializeField]
        internal bool colorYoyo = true;

        [SerializeField]
        internal float colorDuration = 2;

        /// <summary>
        /// Reset to 0 by every color Start method and by StopColor.
        /// </summary>
        [SerializeField]
        internal float colorElapsed;

        //Scale animation state

        [Header("Punch Scale")]
        [SerializeField]
        internal bool scaling;

        [SerializeField]
        internal float scaleDelay;

        /// <summary>
        /// True when StartScale was given no curve.
        /// </summary>
        [SerializeField]
        internal bool scaleCurveShared;

        [SerializeField]
        internal float scaleDuration = 0.45f;

        [SerializeField]
        internal float scaleFactor = 1.3f;

        [SerializeField]
        internal AnimationCurve scaleCurve;

        internal float scaleElapsed;

        /// <summary>
        /// Taken from localScale in Awake, so it is the scale the object had when it woke, not any
        /// later one.
        /// </summary>
        internal Vector3 scaleOriginal;

        internal float colorDurationOriginal;

        private void Awake()
        {
            scaleOriginal = transform.localScale;
            targetSmoothTimeOriginal = targetSmoothTime;
            colorDurationOriginal = colorDuration;
        }

        /// <summary>
        /// A call with one float binds here rather than to the two-parameter overload, so
        /// StartScale(0.2f) keeps the current scaleDuration, while StartScale() resolves to the
        /// next overload and uses 0.45.
        /// </summary>
        public void StartScale(float delay)
        {
            StartScale(null, delay, this.scaleDuration);
        }

        public void StartScale(float delay = 0, float duration = 0.45f)
        {
            StartScale(null, delay, duration);
        }

        /// <summary>
        /// Restarts from zero elapsed time even when a scale is already running.
        /// </summary>
        public void StartScale(AnimationCurve curve, float delay = 0, float duration = 0.45f)
        {
            this.scaling = true;
            this.scaleDuration = duration;
            this.scaleElapsed = 0;
            this.scaleDelay = delay;
            this.scaleCurve = curve;
            this.scaleCurveShared = this.scaleCurve == null;
        }

        public void StopScale()
        {
            this.scaling = false;
            this.scaleElapsed = 0;
            this.scaleDelay = 0;
            this.scaleCurve = null;
        }

        /// <summary>
        /// Marks the target as absolute but leaves targetSpace as it was; only StopTarget clears
        /// it.
        /// </summary>
        public void StartTarget(Vector3 target, float delay = 0, float smoothTime = 0.02f, bool autoStop = false)
        {
            this.targetting = true;
            this.target = target;
            this.targetDelay = delay;
            this.targetSmoothTime = smoothTime;
            this.targetAutoStop = autoStop;
            this.targetRelative = false;
        }

        /// <summary>
        /// Same as the absolute form, but the target is interpreted relative to coordinateSpace.
        /// </summary>
        public void StartTarget(Vector3 target, Transform coordinateSpace, float delay = 0, float smoothTime = 0.02f, bool autoStop = false)
        {
            this.target = target;
            this.targetting = true;
            this.targetRelative = true;
            this.targetSpace = coordinateSpace;
            this.targetDelay = delay;
            this.targetSmoothTime = smoothTime;
            this.targetAutoStop = autoStop;
        }

        /// <summary>
        /// target and targetDelay keep their last values; only the flag, the space and the smooth
        /// time are reset.
        /// </summary>
        public void StopTarget()
        {
            this.targetting = false;
            this.targetRelative = false;
            this.targetSpace = null;
            this.targetSmoothTime = targetSmoothTimeOriginal;
        }

        /// <summary>
        /// Uses the duration captured in Awake, so after StartColor(c, 5) this overload goes back
        /// to the inspector duration rather than 5.
        /// </summary>
        public void StartColor(Color color)
        {
            StartColor(color, colorDurationOriginal);
        }

        public void StartColor(Color color, float colorDuration)
        {
            this.color = color;
            this.colorDuration = colorDuration;
            this.coloring = true;
            this.colorYoyo = false;
            this.colorElapsed = 0;
        }

        /// <summary>
        /// Does not touch colorDuration, so the yoyo runs with whatever duration was last set.
        /// </summary>
        public void StartColorYoyo(Color from, Color to)
        {
            this.coloring = true;
            this.color = to;
            this.colorFrom = from;
            this.colorYoyo = true;
            this.colorElapsed = 0;
        }

        public void StopColor()
        {
            this.coloring = false;
            this.colorYoyo = true;
            this.colorElapsed = 0;
        }

        /// <summary>
        /// Unity also calls a MonoBehaviour method named Reset in the editor when the component is
        /// added or reset from the inspector.
        /// </summary>
        public void Reset()
        {
            StopScale();
            StopTarget();
            StopColor();
        }
    }
}
