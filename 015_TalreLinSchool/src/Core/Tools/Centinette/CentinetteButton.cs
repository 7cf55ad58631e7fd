/*
 * Adds hold-to-repeat to a touch button: once a touch has stayed over it longer than
 * hoverWaitTime, onHoverEvent fires repeatedly until touch up resets the wait.
 */
using UnityEngine;
using UnityEngine.Events;

namespace TalreLin.School.Core.Tools.Centinette
{
	public class CentinetteButton : BT_Event
	{
		[SerializeField] private float hoverWaitTime = 0.8f;
		[SerializeField] private float hoverExcecuteDelay = 0.1f;
		float hoverTimer = 0;
		float hoverExcecuteTimer = 0;

		public UnityEvent onHoverEvent;
		public override void OnTouchOver()
		{
			base.OnTouchOver();
			if (hoverTimer > hoverWaitTime)
			{
				hoverExcecuteTimer += Time.deltaTime;
				// At 60 fps, seven frames (about 0.117 s) pass between repeats.
				if (hoverExcecuteTimer > hoverExcecuteDelay)
				{
					hoverExcecuteTimer = 0;
					if (onHoverEvent != null)
						onHoverEvent.Invoke();
				}
			}
			else
				hoverTimer += Time.deltaTime;
		}

		public override void OnTouchUp()
		{
			base.OnTouchUp();
			hoverTimer = 0;
		}
	}
}
