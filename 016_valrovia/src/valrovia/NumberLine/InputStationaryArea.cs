/*
 * Detects a press of mouse button 0 that stays inside a RectTransform for longer than timeTreshold
 * seconds. It then raises onActionTriggeredBegin, and raises onActionTriggeredEnd when the pointer
 * leaves or the button is released. While tracking, it exposes the pointer's position in the
 * rectangle, divided by the rectangle's size, for callers to read each frame.
 */
using System;
using UnityEngine;

namespace VALROVIA.NumberLine
{
	public class InputStationaryArea : MonoBehaviour
	{
		#region Fields
		/* SERIALIZED */
		[SerializeField] private RectTransform triggeredArea;
		/// <summary>
		/// Seconds of continuous stay needed; leaving the area resets the timer.
		/// </summary>
		[SerializeField] private float timeTreshold = 1f;
		/// <summary>
		/// Local point in triggeredArea measured from its pivot, divided by width and height; zero
		/// while the pointer is outside.
		/// </summary>
		[SerializeField] private Vector2 relativePositionInArea = Vector2.zero;

		/* PUBLIC */
		public Vector2 RelativePositionInArea { get { return relativePositionInArea; } }
		public bool inverseXRelativePosition = false;
		public bool inverseYRelativePosition = false;
        public event Action onActionTriggeredBegin, onActionTriggeredEnd;
        /* PRIVATE */
        private Camera areaCamera;
		private float timeInArea;
		private bool trackTriggerArea;
		private bool isInArea;
		private bool actionAreaTriggered;
		#endregion

		#region Unity Methods
		private void Awake()
		{
			areaCamera = Camera.main;
		}
		#endregion

		#region Public Methods
		public void OnPointerDown()
		{
			trackTriggerArea = true;
			isInArea = false;
			actionAreaTriggered = false;
		}
		public void OnPointerUp()
		{
			if (actionAreaTriggered) TriggerArea(false);
			timeInArea = 0;
			trackTriggerArea = false;
			isInArea = false;
		}
		#endregion
		#region Private Methods
		private void Update()
		{
			// Press and release come from the Input polling here rather than from UI events, so
			// tracking starts on a press anywhere on screen.
			if (Input.GetMouseButtonDown(0)) OnPointerDown();
			if (Input.GetMouseButtonUp(0)) OnPointerUp();

			if (trackTriggerArea)
			{
				bool inArea = RectTransformUtility.RectangleContainsScreenPoint(triggeredArea, Input.mousePosition, areaCamera);
				// The relative position is refreshed using the previous frame's isInArea, before
				// the flag is updated below.
				RefreshRelativePosition(inArea);

				if (isInArea != inArea)
				{
					isInArea = inArea;
					if (!isInArea)
					{
						timeInArea = 0;
						if (actionAreaTriggered)
							TriggerArea(false);
					}
				}

				if (isInArea)
				{
					timeInArea += Time.deltaTime;
					// Begin fires once per stay, because actionAreaTriggered blocks repeats until
					// an end clears it.
					if (!actionAreaTriggered && timeInArea > timeTreshold)
						TriggerArea(true);
				}
			}
		}
		private void RefreshRelativePosition(bool _inArea)
		{
			if (isInArea)
			{
				RectTransformUtility.ScreenPointToLocalPointInRectangle(triggeredArea, Input.mousePosition, areaCamera, out relativePositionInArea);
				relativePositionInArea.x /= triggeredArea.rect.width;
				relativePositionInArea.y /= triggeredArea.rect.height;
				if (inverseXRelativePosition) relativePositionInArea.x *= -1;
				if (inverseYRelativePosition) relativePositionInArea.y *= -1;
			}
			else
			{
				relativePositionInArea = Vector2.zero;
			}
		}
		/// <summary>
		/// The state is stored before any event is raised, so handlers see it already updated, and
		/// it changes even when no handler is attached.
		/// </summary>
		private void TriggerArea(bool _value)
		{
			actionAreaTriggered = _value;
			if (_value == true && onActionTriggeredBegin != null)
            {
                onActionTriggeredBegin();
				return;
			}
			if (_value == false && onActionTriggeredEnd != null)
            {
                onActionTriggeredEnd();
			}
		}
		#endregion
	}
}
