/*
 * Selection feedback for a number-line spline. Selecting animates its thickness from 0.1 up to 0.3
 * and back, and unselecting stops the animation and restores 0.1.
 */
using System.Collections;
using UnityEngine;
using VALROVIA.Core.Math;

namespace VALROVIA.NumberLine
{
	public class SelectableBumpSpline : Selectable {
		#region Methods

		#region Public Methods
		public override void Select() { base.Select(); StartCoroutine(BumpSpline()); }
		public override void UnSelect() { base.UnSelect(); StopAllCoroutines(); spline.SetTicknes(0.1f); }
		#endregion

		#region Coroutines
		IEnumerator BumpSpline()
		{
			// The two lerps run in sequence: a 0.4 s bounce up, then a 0.25 s ease back down.
			yield return NumberLineAnimationUtils.Lerp(0.1f, 0.3f, 0.4f, Ease.BounceIn, spline.SetTicknes);
			yield return NumberLineAnimationUtils.Lerp(0.3f, 0.1f, 0.25f, Ease.SineInOut, spline.SetTicknes);
		}
		#endregion
		#endregion

		#region Inspector
		[SerializeField] private NumberLineSpline spline;
		#endregion
	}
}
