/*
 * Connects strategy events to the mark views. Added and removed points add or remove a view,
 * clearing points trims the views to the given strategy data, and selecting a new strategy clears
 * them all. A strategy update first refreshes the target-mode marks and then raises
 * onPointsUpdated with the current strategy's points, as does every number-line update. The
 * subscriptions made in Start and the requester registration made at injection are both undone in
 * OnDestroy.
 */
using UnityEngine;
using Zenject;
using System.Collections.Generic;
using System;
using VALROVIA.NumberLine.Strategy;

namespace VALROVIA.NumberLine.HeadMarks
{
	public class HeadMarksManager : MonoBehaviour, INumberLineUpdatedRequester
	{
		// Inner
		[Inject]
		private Strategy.StrategyManager strategyManager;

		[SerializeField]
		private HeadMarkViewManager headMarkViewManager;

		[SerializeField]
		private TargetHeadMarkerManager targetHeadMarkerManager;


		public event Action<List<NumberLinePoint>> onPointsUpdated;


		void Start()
        {
            strategyManager.onAddStrategyPoint += StrategyAddPoint;
            strategyManager.onRemoveStrategyPoint += StrategyRemovePoint;
            strategyManager.onClearStrategyPoint += StrategyClearPoints;
            strategyManager.onNewStrategySelected += SelectNewStrategy;
            strategyManager.onStrategyUpdated += StrategyUpdated;
        }


        private INumberLineUpdatedRequesterController numberLineUpdatedRequesterController;

        [Inject]
        private void InjectNumberLineUpdatedRequester(INumberLineUpdatedRequesterController _numberLineUpdatedRequesterController)
        {
            numberLineUpdatedRequesterController = _numberLineUpdatedRequesterController;
            numberLineUpdatedRequesterController.RegisterNumberLineUpdatedRequester(this);
        }

        void OnDestroy()
        {
            // The controller is null if injection never ran, so unregistering is skipped in that
            // case.
            if (numberLineUpdatedRequesterController != null)
            {
                numberLineUpdatedRequesterController.UnRegisterNumberLineUpdatedRequester(this);
            }

            strategyManager.onAddStrategyPoint -= StrategyAddPoint;
            strategyManager.onRemoveStrategyPoint -= StrategyRemovePoint;
            strategyManager.onClearStrategyPoint -= StrategyClearPoints;
            strategyManager.onNewStrategySelected -= SelectNewStrategy;
            strategyManager.onStrategyUpdated -= StrategyUpdated;
        }

        private void StrategyAddPoint(NumberLinePoint point)
        {
            headMarkViewManager.AddView(point);
        }

        private void StrategyRemovePoint(NumberLinePoint point)
        {
            headMarkViewManager.RemoveView(point);
        }

        private void StrategyClearPoints(StrategyData data)
        {
            headMarkViewManager.ClearViews(data);
        }

        private void SelectNewStrategy()
        {
            // With no data, ClearViews removes every view instead of trimming.
            headMarkViewManager.ClearViews();
        }

        private void StrategyUpdated(StrategyData strategy)
        {
            // Target marks are added or removed before listeners receive the point list.
            targetHeadMarkerManager.RefreshPoints(strategy);
            RefreshGraduations();
        }

        #region INumberLineUpdatedRequester

        public void NumberLineUpdated(INumberLine _numberline)
        {
            RefreshGraduations();
        }

        #endregion

        private void RefreshGraduations()
        {
            // Reads the points from CurrentStrategy at call time rather than from an argument, so
            // strategy and number-line updates send the same list.
            var _points = strategyManager.CurrentStrategy.Points;
            if (onPointsUpdated != null)
            {
                onPointsUpdated(_points);
            }
        }
	}
}
