/*
 * Advances per-cube animations every frame for cubes of places 0 to 3, as listed by the entity
 * manager. Each cube's animation object carries the state: flags that switch on movement toward a
 * target, colour change and scale playback, plus timers, delays and velocity, which Update reads
 * and writes back. Movement and scale wait out their own delay before running, and each part
 * clears its flag when it finishes unless it is a yoyo colour or a target without auto stop.
 * Removing a cube resets its animation state.
 */
using UnityEngine;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using TalreLin.School.Core.Tools.EntitySystem;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Controllers
{
        public class PlaceValueEntityAnimator : MonoBehaviour, IEntityRemovalHandler<PlaceValueCube.Entity.PlaceValueCube>
        {
		[SerializeField] private PlaceValueEntityManager manager = null;

		/// <summary>
		/// Angular speed of the shared pulse: at 5 the value |sin(5t)| repeats about every 0.63
		/// seconds.
		/// </summary>
		[SerializeField] private float colorYoyoSpeed = 5f;
		[SerializeField] private float colorOffset = 0f;
		/// <summary>
		/// Curve used by cubes whose animation sets scaleCurveShared; other cubes use their own
		/// curve.
		/// </summary>
		[SerializeField] private AnimationCurve scaleCurve = null;

		public void OnEntityRemoved(PlaceValueCube.Entity.PlaceValueCube entity)
		{
		    entity.animation.Reset();
		}

		private void Update()
		{
                    var delta = Time.deltaTime;
                    // Computed once per frame so all yoyo-colouring cubes pulse in step, between 0
                    // and 1.
                    var yoyo = Mathf.Abs(Mathf.Sin(Time.time * this.colorYoyoSpeed));

                    for (int place = 0; place <= 3; place++)
                    {
                        foreach (var entity in this.manager.GetEntities(place))
                        {
                            var animation = entity.animation;

                            if (animation.targetting)
                            {
                                var target = animation.target;
                                var velocity = animation.targetVelocity;
                                var smoothTime = animation.targetSmoothTime;
                                var entityTransform = entity.transform;

                                // The delay is counted down first; movement begins on the frame
                                // after it reaches zero or below, and the overshoot is discarded.
                                if (animation.targetDelay > 0)
                                {
                                    animation.targetDelay -= Time.deltaTime;
                                }
                                else
                                {
                                    animation.targetDelay = 0;

                                    if (animation.targetRelative)
                                    {
                                        // A relative target is an offset from targetSpace,
                                        // recomputed each frame so it follows that transform; the
                                        // stored offset is left unchanged.
                                        target = animation.targetSpace.position + target;
                                    }

                                    var next = entityTransform.position = Vector3.SmoothDamp(entityTransform.position, target, ref velocity, smoothTime);
                                    // SmoothDamp updates the velocity by ref on a local copy, so
                                    // it must be written back for the next frame's damping.
                                    animation.targetVelocity = velocity;

                                    // With auto stop the movement ends once within 0.002 units of
                                    // the target; otherwise it keeps damping until stopped
                                    // elsewhere.
                                    if (animation.targetAutoStop && (Vector3.Distance(next, target) < 0.002f))
                                    {
                                        animation.StopTarget();
                                    }
                                }
                            }

                            if (animation.coloring)
                            {
                                Color color = default;

                                if (animation.colorYoyo)
                                {
                                    // Yoyo colouring runs from colorFrom to the target colour and
                                    // back with the shared pulse, and never ends on its own.
                                    color = Color.Lerp(animation.colorFrom, animation.color, yoyo);
                                }
                                else
                                {
                                    animation.colorElapsed += delta;
                                    var lerp = Mathf.Clamp01(animation.colorElapsed / animation.colorDuration);
                                    // Interpolates from the cube's current colour, not a fixed
                                    // start, so each frame covers the given fraction of what
                                    // remains, easing toward the end; once elapsed reaches the
                                    // duration the ratio clamps to 1 and the target colour is set
                                    // exactly.
                                    color = Color.Lerp(entity.Color, animation.color, lerp);
                                    
                                    if (lerp == 1f)
                                    {
                                        animation.coloring = false;
                                        animation.colorElapsed = 0;
                                    }
                                }

                                entity.SetColor(color);
                            }

                            if (animation.scaling)
                            {
                                if (animation.scaleDelay > 0)
                                {
                                    animation.scaleDelay -= Time.deltaTime;
                                }
                                else
                                {
                                    animation.scaleDelay = 0;

                                    animation.scaleElapsed += delta;
                                    var lerp = Mathf.Clamp01(animation.scaleElapsed / animation.scaleDuration);
                                    var curve = animation.scaleCurveShared ? this.scaleCurve : animation.scaleCurve;
                                    // Scale is the original scale times the curve at normalised
                                    // time; for example, 0.25 seconds into a 0.5 second duration
                                    // evaluates the curve at 0.5.
                                    entity.transform.localScale = animation.scaleOriginal * curve.Evaluate(lerp);

                                    // The ratio is clamped, so exactly 1 is reached and this
                                    // branch runs once the duration has passed.
                                    if (lerp == 1)
                                    {
                                        animation.scaling = false;
                                        animation.scaleCurve = null;
                                    }
                                }
                            }
                        }
                    }
		}
	}
}
