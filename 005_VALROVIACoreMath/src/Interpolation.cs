using System;
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.Core.Math
{
    /// <summary>
    /// Applies easing functions to numbers, vectors, colours and rotations. The other types are
    /// mixed with a 0..1 factor from the float overload.
    /// </summary>
    public class Interpolation
    {
        private static Dictionary<Ease, EasingFunction> easingFunctionMap;

        /// <summary>
        /// Gets a EasingFunction from its equivalence in the Ease enum.
        /// </summary>
        public static EasingFunction GetEasingFromEnum(Ease easing) {
            // Throws KeyNotFoundException when no Easing method of that name was mapped.
            return easingFunctionMap[easing];
        }

        // Auto-magically maps Easing functions to a dictionnary for faster access.
        static Interpolation() {
            Initialize();
        }
        private static void Initialize() {
            easingFunctionMap = new Dictionary<Ease, EasingFunction>();

            // Every public static method of Easing must be named after an Ease member, otherwise
            // Enum.Parse throws inside the static constructor. Its signature must match
            // EasingFunction, or CreateDelegate throws.
            System.Reflection.MethodInfo[] methods = typeof(Easing).GetMethods();
            for (int i = 0, maxi = methods.Length; i < maxi; ++i) {
                System.Reflection.MethodInfo method = methods[i];
                if(method.IsStatic) {
                    easingFunctionMap[(Ease)Enum.Parse(typeof(Ease), method.Name)] = (EasingFunction)Delegate.CreateDelegate(typeof(EasingFunction), method);
                }
            }

        }

        /// <summary>
        /// Interpolates between the start and end. If not specified, the default linear easing is used.
        /// </summary>
        public static float Interpolate(float start, float end, float elapsed, float duration, EasingFunction easing=null) {
            // Argument order is (time, begin, change, duration), so the change is end-start, not
            // end.
            easing = easing == null ? new EasingFunction(Easing.Linear): easing;
            return easing(elapsed, start, end-start, duration);
        }

        /// <summary>
        /// V3 Interpolation between the start and end. If not specified, the default linear easing is used
        /// </summary>
        public static Vector3 Interpolate(Vector3 start, Vector3 end, float elapsed, float duration, EasingFunction easing = null) {
            // The easing is run over 0..1 and the result is used as the Lerp factor. Unity Lerp
            // clamps that factor, so overshooting easings are cut at the ends.
            return Vector3.Lerp(start, end, Interpolate(0f, 1f, elapsed, duration, easing));
        }

        /// <summary>
        /// V2 Interpolation between the start and end. If not specified, the default linear easing is used
        /// </summary>
        public static Vector2 Interpolate(Vector2 start, Vector2 end, float elapsed, float duration, EasingFunction easing = null) {
            return Vector2.Lerp(start, end, Interpolate(0f, 1f, elapsed, duration, easing));
        }

        /// <summary>
        /// Color Interpolation between the start and end. If not specified, the default linear easing is used
        /// </summary>
        public static Color Interpolate(Color start, Color end, float elapsed, float duration, EasingFunction easing = null) {
            return Color.Lerp(start, end, Interpolate(0f, 1f, elapsed, duration, easing));
        }

        /// <summary>
        /// Quaternion Interpolation between the start and end. If not specified, the default linear easing is used
        /// </summary>
        public static Quaternion Interpolate(Quaternion start, Quaternion end, float elapsed, float duration, EasingFunction easing = null) {
            // Quaternion.Lerp normalises the result and is not constant-speed like Slerp.
            return Quaternion.Lerp(start, end, Interpolate(0f, 1f, elapsed, duration, easing));
        }

        /// <summary>
        /// <para>Interpolates between the start and end. Takes in an enum to select the desired function to use. If no argument is given it will use Ease.Linear.</para>
        /// <para>Example Usage: result = Interpolation.Interpolate(0, 1, elapsedTime, duration, Ease.Linear)</para>
        /// </summary>
        public static float Interpolate(float start, float end, float elapsed, float duration, Ease easing = Ease.Linear) {
            return Interpolate(start, end, elapsed, duration, GetEasingFromEnum(easing));
        }

        /// <summary>
        /// V3 Interpolation between the start and end. If not specified, the default linear easing is used
        /// </summary>
        public static Vector3 Interpolate(Vector3 start, Vector3 end, float elapsed, float duration, Ease easing = Ease.Linear) {
            return Interpolate(start, end, elapsed, duration, GetEasingFromEnum(easing));
        }

        /// <summary>
        /// V2 Interpolation between the start and end. If not specified, the default linear easing is used
        /// </summary>
        public static Vector2 Interpolate(Vector2 start, Vector2 end, float elapsed, float duration, Ease easing = Ease.Linear) {
            return Interpolate(start, end, elapsed, duration, GetEasingFromEnum(easing));
        }

        /// <summary>
        /// <para>Color Interpolation between the start and end. Takes in an enum to select the desired function to use. If no argument is given it will use Ease.Linear.</para>
        /// <para>Example Usage: result = Interpolation.Interpolate(startColor, endColor, elapsedTime, duration, Ease.Linear)</para>
        /// </summary>
        public static Color Interpolate(Color start, Color end, float elapsed, float duration, Ease easing = Ease.Linear) {
            return Interpolate(start, end, elapsed, duration, GetEasingFromEnum(easing));
        }

        /// <summary>
        /// <para>Quaternion Interpolation between the start and end. Takes in an enum to select the desired function to use. If no argument is given it will use Ease.Linear.</para>
        /// <para>Example Usage: result = Interpolation.Interpolate(startRotation, endRotation, elapsedTime, duration, Ease.Linear)</para>
        /// </summary>
        public static Quaternion Interpolate(Quaternion start, Quaternion end, float elapsed, float duration, Ease easing = Ease.Linear) {
            return Interpolate(start, end, elapsed, duration, GetEasingFromEnum(easing));
        }


        /// <summary>
        /// <para>Interpolates between the start and end. Takes in an AnimationCurve which will be evaluted at the time of the interpolation.</para>
        /// <para>Note: if elapsed == 0.0f Start will be returned and if elapsed == duration, end will be returned;</para>
        /// </summary>
        public static float Interpolate(float start, float end, float elapsed, float duration, AnimationCurve easingCurve) {
            // The exact ends bypass the curve, so the result matches start and end even if the
            // curve does not reach 0 and 1. A zero duration with a non-zero elapsed divides by
            // zero.
            if(elapsed == 0.0f) {
                return start;
            } else if(elapsed == duration) {
                return end;
            } else {
                // The curve is sampled at the normalised time; its value scales the change, so
                // curve values above 1 overshoot end.
                return start + easingCurve.Evaluate(elapsed / duration) * (end - start);
            }
        }

        /// <summary>
        /// V3 Interpolation between the start and end, using an AnimationCurve.
        /// </summary>
        public static Vector3 Interpolate(Vector3 start, Vector3 end, float elapsed, float duration, AnimationCurve easingCurve) {
            return Vector3.Lerp(start, end, Interpolate(0f, 1f, elapsed, duration, easingCurve));
        }

        /// <summary>
        /// V2 Interpolation between the start and end, using an AnimationCurve.
        /// </summary>
        public static Vector2 Interpolate(Vector2 start, Vector2 end, float elapsed, float duration, AnimationCurve easingCurve) {
            return Vector2.Lerp(start, end, Interpolate(0f, 1f, elapsed, duration, easingCurve));
        }

        /// <summary>
        /// Color Interpolation between the start and end.
        /// </summary>
        public static Color Interpolate(Color start, Color end, float elapsed, float duration, AnimationCurve easingCurve) {
            return Color.Lerp(start, end, Interpolate(0f, 1f, elapsed, duration, easingCurve));
        }

        /// <summary>
        /// Quaternion Interpolation between the start and end.
        /// </summary>
        public static Quaternion Interpolate(Quaternion start, Quaternion end, float elapsed, float duration, AnimationCurve easingCurve) {
            return Quaternion.Lerp(start, end, Interpolate(0f, 1f, elapsed, duration, easingCurve));
        }

        /// <summary>
        /// Always returns false.
        /// </summary>
        public bool IsComplete()
		{
			return false;
		}
	}
}
