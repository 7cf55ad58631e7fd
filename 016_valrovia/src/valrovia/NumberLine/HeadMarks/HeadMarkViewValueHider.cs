using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace VALROVIA.NumberLine.HeadMarks
{
	/// <summary>
	/// Keeps the points whose marks can be selected through onSelectHeadMark, dropping any that the
	/// strategy no longer holds.
	/// </summary>
	public class HeadMarkViewValueHider : MonoBehaviour
	{
		[Inject]
		private Strategy.StrategyManager strategyManager = null;
		[SerializeField]
		private HeadMarkViewManager headMarkViewManager = null;
		[SerializeField]
		private List<NumberLinePoint> pointsToHide = new List<NumberLinePoint> ();

		/// <summary>
		/// Select number line head mark .
		/// Works only with point to hide
		/// </summary>
		public event Action<HeadMarkView> onSelectHeadMark = null;

		void Awake ()
		{
			strategyManager.onStrategyUpdated += OnStrategyUpdated;
		}

		void OnStrategyUpdated (Strategy.StrategyData _strategy)
		{
			// Stepping i back after RemoveAt keeps the next item from being skipped.
			for (int i = 0; i < pointsToHide.Count; i++)
			{
				if (!_strategy.ContainsPoints (pointsToHide [i]))
				{
					pointsToHide.RemoveAt (i);
					i--;
				}
			}
		}

		public void ClearPointstoHide ()
		{
			foreach (var point in pointsToHide)
			{
				SetValueVisibility (point, false);
			}
			pointsToHide.Clear ();
		}

		/// <summary>
		/// Determines whether list candidates point for mark value deactivation .
		/// </summary>
		/// <returns><c>true</c> if this instance contains point the specified _point; otherwise, <c>false</c>.</returns>
		/// <param name="_point">Point to check</param>
		public bool ContainPoints (NumberLinePoint _point)
		{
			return pointsToHide.Contains (_point);
		}

		/// <summary>
		/// Add point for head mark value deactivation .
		/// </summary>
		/// <param name="_point">Point to add</param>
		public void AddPointToHide (NumberLinePoint _point)
		{
			// A point already in the list is not added again, so its handler is never attached
			// twice.
			if (!pointsToHide.Contains (_point))
			{
				pointsToHide.Add (_point);
				SetValueVisibility (_point, true);
			}
		}

		/// <summary>
		/// Remove candidate point for head mark value deactivation
		/// </summary>
		/// <param name="headMarkView">Point to remove</param>
		public void RemovePointToHide (HeadMarkView headMarkView)
		{
			NumberLinePoint point = headMarkView.NumberLinePoint;
			if (pointsToHide.Contains (point))
			{
				pointsToHide.Remove (point);
				SetValueVisibility (point, false);
			}
		}

		/// <summary>
		/// Hiding subscribes to the mark's selection and showing unsubscribes; a point with no mark
		/// changes nothing.
		/// </summary>
		private void SetValueVisibility (NumberLinePoint _point, bool hide)
		{
			var mark = headMarkViewManager.GetHeadMarkView (_point);
			if (mark == null)
				return;
			if (hide)
			{
				mark.onSelected += OnSelectHeadMark;
			}
			else
			{
				mark.onSelected -= OnSelectHeadMark;
			}
		}

		private void OnSelectHeadMark (HeadMarkView _mark)
		{
			if (onSelectHeadMark != null)
			{
				onSelectHeadMark (_mark);
			}
		}

		void OnDestroy ()
		{
			if (strategyManager != null)
			{
				strategyManager.onStrategyUpdated -= OnStrategyUpdated;
			}
		}
	}
}
