/*
 * Runs the pancake tutorial's hand demo: after a 4 s delay it loops forever, showing the hand at
 * the start target, pressing, gliding to the end target and idling. Each pass takes 4.0 s, and the
 * handle kept in tutoCoroutine is what can stop it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using VALROVIA.MultWario.Tools;

namespace VALROVIA.MultWario.Pancake
{
	public class Pancake_Tuto : HandTutoBase
	{
		private Transform startTarget;
		private Transform endTarget;

		public void StartTuto(Transform _start, Transform _end)
		{
			startTarget = _start;
			endTarget = _end;

			tutoCoroutine = StartCoroutine(TutoCorou());
		}

		private IEnumerator TutoCorou()
		{
			yield return new WaitForSeconds(4.0f);

			while (true)
			{
				transform.position = startTarget.position;
				myAnimator.SetTrigger("show");

				yield return new WaitForSeconds(0.3f);

				myAnimator.SetTrigger("touch_down");

				yield return new WaitForSeconds(0.4f);

				smoothMoveToTarget.SetupTarget(endTarget);

				// Matches the time the hand takes to glide to the end target.
				yield return new WaitForSeconds(1.3f); // SmoothMoveTime

				myAnimator.SetTrigger("idle");

				yield return new WaitForSeconds(2.0f); // interval next demo
			}
		}
	}
}
