/*
 * Snapshot of a two-finger pinch: both finger positions, the distance between them, and
 * Input.mousePosition, all captured at construction.
 */
using UnityEngine;

namespace VALROVIA.NumberLine
{
	public class PinchData
	{
		#region Getters
		public Vector3 ScreenPosition { get { return screenPosition; } }
		public Vector3 Finger1 { get { return finger1; } }
		public Vector3 Finger2 { get { return finger2; } }
		public float Magnitude { get { return magnitude; } }

		private Vector3 screenPosition = Vector3.zero;
		private Vector3 finger1;
		private Vector3 finger2;
		private float magnitude;
		#endregion

		#region Constructors
		public PinchData(Vector3 _finger1, Vector3 _finger2)
		{
			Initialize(_finger1, _finger2);
		}
		public PinchData(Touch _finger1, Touch _finger2)
		{
			Initialize(_finger1.position, _finger2.position);
		}
		#endregion

		#region Private Methods
		private void Initialize(Vector3 _finger1, Vector3 _finger2)
		{
			finger1 = _finger1;
			finger2 = _finger2;
			// When built from Touch values, the distance is in screen pixels; Touch.position is a
			// Vector2 and is widened to a Vector3 with z set to 0.
			magnitude = Vector3.Magnitude(_finger1 - _finger2);
			// Read once, when the object is created, not each time ScreenPosition is read.
			screenPosition = Input.mousePosition;
		}
		#endregion
	}
}
