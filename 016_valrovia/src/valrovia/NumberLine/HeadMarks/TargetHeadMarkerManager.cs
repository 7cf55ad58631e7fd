using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.NumberLine.HeadMarks
{
	/// <summary>
	/// Holds the view manager and a list of target points for the target markers.
	/// </summary>
	public class TargetHeadMarkerManager : MonoBehaviour
	{
		[SerializeField]
		private HeadMarkViewManager headMarkViewManager;
		private List<NumberLinePoint> targetPoints = new List<NumberLinePoint>();
	}
}
