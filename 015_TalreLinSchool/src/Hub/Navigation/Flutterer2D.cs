/*
 * Moves a UI element smoothly toward a goal point each physics step, optionally wobbling around
 * it. The goal comes either from a fixed point given to `SetPosition` or from an attached
 * `Flutterer2DTarget`, which is read every step. While fluttering is on, a coroutine adds cosine
 * offsets to the goal. `FixedUpdate` then eases the element toward that offset point.
 * `IsFluttering`, `OnEnable` and `OnDisable` keep exactly one such coroutine alive only while it
 * is needed.
 */
using TalreLin.School.Hub.Customizable;
using System.Collections;
using UnityEngine;

namespace TalreLin.School.Hub.Navigation
{
	public class Flutterer2D : MonoBehaviour
	{
		[SerializeField, Range(0, 2)]
		private float flutteringRangeX = 0.25f;
		[SerializeField, Range(0, 2)]
		private float flutteringRangeY = 0.5f;
		[SerializeField, Range(0, 10)]
		private float flutteringVariatorX = 5f;
		[SerializeField, Range(0, 10)]
		private float flutteringVariatorY = 3f;
		[SerializeField, Range(0, 1)]
		private float flutteringSpeed = 0.08f;

		private Flutterer2DTarget target;
		private Vector2 targetPosition;
		private Vector2 targetFlutteringPosition;
		private Coroutine flutteringChanger;
		private bool isFluttering;

		/// <summary>
		/// Switching to another target disables the old one, so its `TargetPosition` stops
		/// updating. The new target's `flutterAround` flag decides whether the wobble runs.
		/// </summary>
		public Flutterer2DTarget Target { get => target; set {
				if (target != null && target != value) target.enabled = false;
				target = value;
				if (target != null) IsFluttering = target.flutterAround;
			}
		}
		public bool IsFluttering
		{
			get => isFluttering;
			set { isFluttering = value; FlutteringChecker(); }
		}

		public void SetPosition(Vector2 position, bool flutter) {
			if(target != null)
			{
				target.enabled = false;
				target = null;
			}
			// The position is snapped at once and also becomes the goal, so the later easing has
			// nothing left to move until fluttering adds an offset.
			Vector3 pos = targetPosition = targetFlutteringPosition = position;
			pos.z = transform.position.z;
			transform.position = pos;
			IsFluttering = flutter;
		}

		private IEnumerator FlutteringPositionAutoChanger()
		{
			while (true)
			{
				if (target != null) targetPosition = target.TargetPosition;

				// With `flutteringRangeX` 0.25 and `flutteringVariatorX` 5, the x offset swings
				// between -0.25 and +0.25 with a period of about 1.26 s. Y uses its own range and
				// rate, so the path traces a Lissajous-like loop.
				targetFlutteringPosition = targetPosition + new Vector2(
					Mathf.Cos(flutteringVariatorX * Time.time) * flutteringRangeX,
					Mathf.Cos(flutteringVariatorY * Time.time) * flutteringRangeY);

				yield return new WaitForFixedUpdate();
			}
		}
		private void FlutteringChecker()
		{
			if (isFluttering)
			{
				// The null check prevents a second coroutine from starting when the flag is set to
				// true again.
				if (flutteringChanger == null) flutteringChanger = StartCoroutine(FlutteringPositionAutoChanger());
			}
			else if (flutteringChanger != null)
			{
				StopCoroutine(flutteringChanger);
				flutteringChanger = null;
			}
		}
		private void OnEnable()
		{
			FlutteringChecker();
		}
		private void OnDisable()
		{
			// Deactivation stops all coroutines, so the handle is cleared for OnEnable to restart it.
			flutteringChanger = null;
		}
		private void FixedUpdate()
		{
			// Without the wobble, the goal is the live target position itself. The element must
			// sit on a RectTransform. Lerping with 0.08 covers 8% of the remaining distance each
			// physics step, giving an easing that slows as it nears the goal.
			if(!isFluttering && Target != null) targetFlutteringPosition = target.TargetPosition;
			(transform as RectTransform).position = Vector3.Lerp((transform as RectTransform).position, new Vector3(targetFlutteringPosition.x, targetFlutteringPosition.y, (transform as RectTransform).position.z), flutteringSpeed);
		}
	}
}
