using System.Linq;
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

		/// <summary>
		/// In target mode the two target points get head marks; marks of former target points go.
		/// </summary>
		public void RefreshPoints(Strategy.StrategyData _strategy)
		{
			var points = new List<NumberLinePoint>();
			if (_strategy.mode == Strategy.StrategyMode.Target)
				points.AddRange(_strategy.TargetModePoints.Where(p => p != null));
			foreach (var point in targetPoints.Where(p => !points.Contains(p)))
				headMarkViewManager.RemoveView(point);
			foreach (var point in points)
				headMarkViewManager.AddView(point);
			targetPoints = points;
		}
	}
}
