/*
 * Scrolls the number line's origin while an InputStationaryArea reports a held, triggered press.
 * The area's begin and end events toggle a flag. Each Update then moves the origin by a step
 * scaled by frame time and by the pointer's horizontal position in the area, in the direction set
 * by scrollRight.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.NumberLine
{
	public class StationaryMoveOriginController : MonoBehaviour
	{
		#region Inspector
		[Inject] private INumberLineController numberLineController;
		[SerializeField] private InputStationaryArea inputStationaryArea;
		[SerializeField] private float moveStep = 1;
		[SerializeField] private float maxSpeedFactor = 0.3f;
		[SerializeField] private bool scrollRight;
		#endregion

		#region Private Fields
		private bool scroll = false;
		#endregion

		#region Unity Methods
		private void Awake()
		{
			inputStationaryArea.onActionTriggeredBegin += ActionTriggeredBegin;
			inputStationaryArea.onActionTriggeredEnd += ActionTriggeredEnd;
		}
		private void ActionTriggeredBegin()
		{
			scroll = true;
		}
		private void ActionTriggeredEnd()
		{
			scroll = false;
		}
		private void Update()
		{
			if (scroll)
			{
				float relativeForce = inputStationaryArea.RelativePositionInArea.x * maxSpeedFactor;
				// Speed grows exponentially with the pointer's relative x. Example: x 0.5 and
				// factor 0.3 give exp(1.5) ≈ 4.48 times moveStep per second; at x 0 the speed is
				// exactly moveStep per second.
				float deltaMove = moveStep * Time.deltaTime * Mathf.Exp(relativeForce * 10);
				if (scrollRight)
					numberLineController.SetOriginPosition(numberLineController.OriginPosition - deltaMove);
				else
					numberLineController.SetOriginPosition(numberLineController.OriginPosition + deltaMove);
			}
		}
		private void OnDestroy()
		{
			inputStationaryArea.onActionTriggeredBegin -= ActionTriggeredBegin;
			inputStationaryArea.onActionTriggeredEnd -= ActionTriggeredEnd;
		}
		#endregion
	}
}
