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
		/// <summary>
		/// After Linear, each family lists Out, In, InOut and OutIn in that order. Code that maps
		/// values by position depends on this order, so new members should be added at the end.
		/// </summary>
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

}
