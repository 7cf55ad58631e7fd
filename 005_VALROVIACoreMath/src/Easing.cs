/*
 * Evaluates tweening curves: each static method maps elapsed time t within a duration d to a value
 * that starts at b and moves by the delta c. Every method matches the EasingFunction delegate, so
 * callers can hold any of them interchangeably. The Ease enum lists one member per method. Methods
 * keep no state and never clamp t, so times outside 0..d extrapolate the curve. Most InOut
 * variants split time at d/2, and every OutIn variant builds its result by calling the matching
 * Out and In methods, one on each half.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace VALROVIA.Core.Math
{
	#region Delegate

	/// <summary>
	/// A prototype for all easing functions
	/// </summary>
	/// <param name="t">Elapsed time since the start of the tween</param>
	/// <param name="b">Start value</param>
	/// <param name="c">The delta between end and start. Equivalent to end value - start value </param>
	/// <param name="d">Duration of the tween</param>
	/// <returns>The interpolated value</returns>
	public delegate float EasingFunction(float t, float b, float c, float d);

	#endregion

	#region Enum

	/// <summary>
	/// Easing types
	/// </summary>
	public enum Ease
	{
		Linear,
		QuadOut,
		QuadIn,
		QuadInOut,
		QuadOutIn,
		ExpoOut,
		ExpoIn,
		ExpoInOut,
		ExpoOutIn,
		CubicOut,
		CubicIn,
		CubicInOut,
		CubicOutIn,
		QuartOut,
		QuartIn,
		QuartInOut,
		QuartOutIn,
		QuintOut,
		QuintIn,
		QuintInOut,
		QuintOutIn,
		CircOut,
		CircIn,
		CircInOut,
		CircOutIn,
		SineOut,
		SineIn,
		SineInOut,
		SineOutIn,
		ElasticOut,
		ElasticIn,
		ElasticInOut,
		ElasticOutIn,
		BounceOut,
		BounceIn,
		BounceInOut,
		BounceOutIn,
		BackOut,
		BackIn,
		BackInOut,
		BackOutIn
	}

	#endregion

	#region Functions

	/// <summary>
	/// Robert Penner's easing equations, one per <see cref="Ease"/> member and named after it, with the
	/// <see cref="EasingFunction"/> signature (Interpolation maps them by name). OutIn runs the Out curve over
	/// the first half and the In curve over the second.
	/// </summary>
	public static class Easing
	{
		/// <summary>
		/// Fraction t/d of the way from b to b+c; for t=2, d=4, b=10, c=20 it gives 20.
		/// </summary>
		public static float Linear(float t, float b, float c, float d) { return c * t / d + b; }

		/// <summary>
		/// Normalizes t to 0..1 and evaluates c*(2t - t²)+b, which decelerates: at half time
		/// (t=0.5) it has already covered 0.75 of c.
		/// </summary>
		public static float QuadOut(float t, float b, float c, float d) { t /= d; return -c * t * (t - 2) + b; }
		public static float QuadIn(float t, float b, float c, float d) { t /= d; return c * t * t + b; }
		public static float QuadInOut(float t, float b, float c, float d) {
			// Rescales t so the first half runs 0..1 and covers c/2 with an accelerating square;
			// the assignment inside the condition keeps the rescaled t for the second branch.
			if ((t /= d / 2) < 1) return c / 2 * t * t + b;
			// After decrementing, t runs 0..1 over the second half and the mirrored parabola adds
			// the remaining c/2, reaching b+c at t=d.
			t--; return -c / 2 * (t * (t - 2) - 1) + b;
		}
		/// <summary>
		/// Doubles t so each half plays a whole curve of duration d with half the delta, and the
		/// second half starts at b+c/2; with d=1, t=0.75 becomes QuadIn(0.5, b+c/2, c/2, 1).
		/// </summary>
		public static float QuadOutIn(float t, float b, float c, float d) { return t < d / 2 ? QuadOut(t * 2, b, c / 2, d) : QuadIn(t * 2 - d, b + c / 2, c / 2, d); }

		/// <summary>
		/// The exponential never reaches 1 exactly (at t=d the formula gives 1-2^-10 of c), so the
		/// end time returns b+c directly.
		/// </summary>
		public static float ExpoOut(float t, float b, float c, float d) { return t == d ? b + c : c * (-Mathf.Pow(2, -10 * t / d) + 1) + b; }
		/// <summary>
		/// At t=0 the formula would give b plus 2^-10 of c, so the start is returned exactly.
		/// </summary>
		public static float ExpoIn(float t, float b, float c, float d) { return t == 0 ? b : c * Mathf.Pow(2, 10 * (t / d - 1)) + b; }
		public static float ExpoInOut(float t, float b, float c, float d) {
			if (t == 0) return b;
			if (t == d) return b + c;
			// After rescaling, t below 1 is the accelerating first half; the equality tests above
			// pin both ends because the exponentials miss them by 2^-10 of c/2.
			if ((t /= d / 2) < 1) return c / 2 * Mathf.Pow(2, 10 * (t - 1)) + b;
			return c / 2 * (-Mathf.Pow(2, -10 * (t - 1)) + 2) + b;
		}
		public static float ExpoOutIn(float t, float b, float c, float d) { return t < d / 2 ? ExpoOut(t * 2, b, c / 2, d) : ExpoIn(t * 2 - d, b + c / 2, c / 2, d); }

		/// <summary>
		/// Shifts t to -1..0 so (t³+1) rises from 0 to 1 with a flattening slope; Quart and Quint
		/// use the same shift with higher powers.
		/// </summary>
		public static float CubicOut(float t, float b, float c, float d) { t = t / d - 1; return c * (t * t * t + 1) + b; }
		public static float CubicIn(float t, float b, float c, float d) { t /= d; return c * t * t * t + b; }
		public static float CubicInOut(float t, float b, float c, float d) {
			if ((t /= d / 2) < 1) return c / 2 * t * t * t + b;
			t -= 2; return c / 2 * (t * t * t + 2) + b;
		}
		public static float CubicOutIn(float t, float b, float c, float d) { return t < d / 2 ? CubicOut(t * 2, b, c / 2, d) : CubicIn(t * 2 - d, b + c / 2, c / 2, d); }

		public static float QuartOut(float t, float b, float c, float d) { t = t / d - 1; return -c * (t * t * t * t - 1) + b; }
		public static float QuartIn(float t, float b, float c, float d) { t /= d; return c * t * t * t * t + b; }
		public static float QuartInOut(float t, float b, float c, float d) {
			if ((t /= d / 2) < 1) return c / 2 * t * t * t * t + b;
			t -= 2; return -c / 2 * (t * t * t * t - 2) + b;
		}
		public static float QuartOutIn(float t, float b, float c, float d) { return t < d / 2 ? QuartOut(t * 2, b, c / 2, d) : QuartIn(t * 2 - d, b + c / 2, c / 2, d); }

		public static float QuintOut(float t, float b, float c, float d) { t = t / d - 1; return c * (t * t * t * t * t + 1) + b; }
		public static float QuintIn(float t, float b, float c, float d) { t /= d; return c * t * t * t * t * t + b; }
		public static float QuintInOut(float t, float b, float c, float d) {
			if ((t /= d / 2) < 1) return c / 2 * t * t * t * t * t + b;
			t -= 2; return c / 2 * (t * t * t * t * t + 2) + b;
		}
		public static float QuintOutIn(float t, float b, float c, float d) { return t < d / 2 ? QuintOut(t * 2, b, c / 2, d) : QuintIn(t * 2 - d, b + c / 2, c / 2, d); }

		/// <summary>
		/// Quarter-circle profiles: a normalized t far enough outside 0..1 makes 1-t² negative, and
		/// Mathf.Sqrt then returns NaN.
		/// </summary>
		public static float CircOut(float t, float b, float c, float d) { t = t / d - 1; return c * Mathf.Sqrt(1 - t * t) + b; }
		public static float CircIn(float t, float b, float c, float d) { t /= d; return -c * (Mathf.Sqrt(1 - t * t) - 1) + b; }
		public static float CircInOut(float t, float b, float c, float d) {
			if ((t /= d / 2) < 1) return -c / 2 * (Mathf.Sqrt(1 - t * t) - 1) + b;
			t -= 2; return c / 2 * (Mathf.Sqrt(1 - t * t) + 1) + b;
		}
		public static float CircOutIn(float t, float b, float c, float d) { return t < d / 2 ? CircOut(t * 2, b, c / 2, d) : CircIn(t * 2 - d, b + c / 2, c / 2, d); }

		/// <summary>
		/// Maps t/d onto a quarter sine wave, whose slope is largest at the start and zero at t=d.
		/// </summary>
		public static float SineOut(float t, float b, float c, float d) { return c * Mathf.Sin(t / d * (Mathf.PI / 2)) + b; }
		public static float SineIn(float t, float b, float c, float d) { return -c * Mathf.Cos(t / d * (Mathf.PI / 2)) + c + b; }
		public static float SineInOut(float t, float b, float c, float d) { return -c / 2 * (Mathf.Cos(Mathf.PI * t / d) - 1) + b; }
		public static float SineOutIn(float t, float b, float c, float d) { return t < d / 2 ? SineOut(t * 2, b, c / 2, d) : SineIn(t * 2 - d, b + c / 2, c / 2, d); }

		public static float ElasticOut(float t, float b, float c, float d) {
			if (t == 0) return b;
			if ((t /= d) == 1) return b + c;
			// The oscillation period p is 0.3 of the duration and the phase s is a quarter period,
			// so at t=0 the sine term is -1 and the curve starts exactly at b. The 2^(-10t) factor
			// then shrinks the overshoot toward b+c.
			float p = d * .3f, s = p / 4;
			return c * Mathf.Pow(2, -10 * t) * Mathf.Sin((t * d - s) * (2 * Mathf.PI) / p) + c + b;
		}
		public static float ElasticIn(float t, float b, float c, float d) {
			if (t == 0) return b;
			if ((t /= d) == 1) return b + c;
			float p = d * .3f, s = p / 4;
			t -= 1; return -(c * Mathf.Pow(2, 10 * t) * Mathf.Sin((t * d - s) * (2 * Mathf.PI) / p)) + b;
		}
		public static float ElasticInOut(float t, float b, float c, float d) {
			if (t == 0) return b;
			// Rescaled t equals 2 only at t=d. The period is widened to 0.45 of the duration, and
			// each half's oscillation is halved in amplitude.
			if ((t /= d / 2) == 2) return b + c;
			float p = d * (.3f * 1.5f), s = p / 4;
			t -= 1;
			if (t < 0) return -.5f * (c * Mathf.Pow(2, 10 * t) * Mathf.Sin((t * d - s) * (2 * Mathf.PI) / p)) + b;
			return c * Mathf.Pow(2, -10 * t) * Mathf.Sin((t * d - s) * (2 * Mathf.PI) / p) * .5f + c + b;
		}
		public static float ElasticOutIn(float t, float b, float c, float d) { return t < d / 2 ? ElasticOut(t * 2, b, c / 2, d) : ElasticIn(t * 2 - d, b + c / 2, c / 2, d); }

		public static float BounceOut(float t, float b, float c, float d) {
			// Four parabolas with the same curvature 7.5625 (2.75²) split normalized time at
			// 1/2.75, 2/2.75 and 2.5/2.75. The first reaches c exactly at its boundary. Each later
			// arc dips from c to a shallower floor (0.75, 0.9375, 0.984375 of c) before touching c
			// again.
			if ((t /= d) < 1 / 2.75f) return c * (7.5625f * t * t) + b;
			if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return c * (7.5625f * t * t + .75f) + b; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return c * (7.5625f * t * t + .9375f) + b; }
			t -= 2.625f / 2.75f; return c * (7.5625f * t * t + .984375f) + b;
		}
		/// <summary>
		/// Plays BounceOut backwards in time and flips it vertically, so the bounces happen near
		/// the start; at t=0 it returns c - c + b = b.
		/// </summary>
		public static float BounceIn(float t, float b, float c, float d) { return c - BounceOut(d - t, 0, c, d) + b; }
		/// <summary>
		/// Each half runs a full bounce from 0 over duration d and is scaled by 0.5, with b (and
		/// c/2 in the second half) added afterwards.
		/// </summary>
		public static float BounceInOut(float t, float b, float c, float d) { return t < d / 2 ? BounceIn(t * 2, 0, c, d) * .5f + b : BounceOut(t * 2 - d, 0, c, d) * .5f + c * .5f + b; }
		public static float BounceOutIn(float t, float b, float c, float d) { return t < d / 2 ? BounceOut(t * 2, b, c / 2, d) : BounceIn(t * 2 - d, b + c / 2, c / 2, d); }

		/// <summary>
		/// s=1.70158 sets the overshoot: BackOut passes beyond b+c before settling, and BackIn
		/// likewise dips below b at first.
		/// </summary>
		public static float BackOut(float t, float b, float c, float d) { float s = 1.70158f; t = t / d - 1; return c * (t * t * ((s + 1) * t + s) + 1) + b; }
		public static float BackIn(float t, float b, float c, float d) { float s = 1.70158f; t /= d; return c * t * t * ((s + 1) * t - s) + b; }
		public static float BackInOut(float t, float b, float c, float d) {
			// The overshoot constant is scaled by 1.525 for the split curve, whose halves each
			// cover only c/2.
			float s = 1.70158f * 1.525f;
			if ((t /= d / 2) < 1) return c / 2 * (t * t * ((s + 1) * t - s)) + b;
			t -= 2; return c / 2 * (t * t * ((s + 1) * t + s) + 2) + b;
		}
		public static float BackOutIn(float t, float b, float c, float d) { return t < d / 2 ? BackOut(t * 2, b, c / 2, d) : BackIn(t * 2 - d, b + c / 2, c / 2, d); }
	}

	#endregion

}
