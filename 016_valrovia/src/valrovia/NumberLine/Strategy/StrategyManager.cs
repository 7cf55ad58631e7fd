/*
 * Holds the one current StrategyData and is the route through which it is changed. Each mutator
 * forwards to the data object and then raises events so views can redraw. Awake creates an empty
 * strategy, so CurrentStrategy is non-null once Awake has run. Point-level events (add, remove,
 * clear) fire before onStrategyUpdated, so per-point listeners update before the whole-strategy
 * refresh. When the data object reports a change was not applied by returning false, no event
 * fires.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace VALROVIA.NumberLine.Strategy
{
    public class StrategyManager : MonoBehaviour
    {

        private StrategyData currentStrategy;

        public StrategyData CurrentStrategy { get { return currentStrategy; } }

        /// <summary>
        /// Returns 0 with no strategy, otherwise the point count as a float.
        /// </summary>
        public float PointCount { get { return currentStrategy == null ? 0 : currentStrategy.Points.Count; } }

        /// <summary>
        /// Null when there is no strategy or it has no points, and the same holds for LastPoint.
        /// </summary>
        public NumberLinePoint FirstPoint
        {
            get
            {
                NumberLinePoint point = null;
                if (currentStrategy != null && currentStrategy.Points.Count > 0)
                {
                    point = currentStrategy.Points.First();
                }
                return point;
            }
        }

        public NumberLinePoint LastPoint
        {
            get
            {
                NumberLinePoint point = null;
                if (currentStrategy != null && currentStrategy.Points.Count > 0)
                {
                    point = currentStrategy.Points.Last();
                }
                return point;
            }
        }

        public event Action<StrategyData> onStrategyUpdated;

        public event Action onNewStrategySelected;

        public event Action<StrategyMode> onStrategyModeChange;

        public event Action<NumberLinePoint> onAddStrategyPoint;

        public event Action<NumberLinePoint> onRemoveStrategyPoint;

        public event Action<StrategyData> onClearStrategyPoint;

        private void Awake()
        {
            CreateNewStrategy();
        }

        public void CreateNewStrategy()
        {
            StrategyData strategy = new StrategyData();
            SetCurrentStrategy(strategy);
        }

        /// <summary>
        /// After onNewStrategySelected, onAddStrategyPoint is replayed for each existing point, so
        /// listeners can clear their per-point views and rebuild them for the new strategy. A null
        /// argument throws at the foreach.
        /// </summary>
        public void SetCurrentStrategy(StrategyData _strategy)
        {
            currentStrategy = _strategy;

            if (onNewStrategySelected != null) onNewStrategySelected.Invoke();

            foreach (NumberLinePoint point in currentStrategy.Points)
            {
                if (onAddStrategyPoint != null) onAddStrategyPoint.Invoke(point);
            }

            if (onStrategyUpdated != null) onStrategyUpdated(currentStrategy);
        }

        /// <summary>
        /// Raises nothing when the mode is unchanged. The mode event fires before the general
        /// update.
        /// </summary>
        public void SetStrategyMode(StrategyMode mode)
        {
            if (currentStrategy == null) return;
            if (currentStrategy.mode == mode) return;
            currentStrategy.mode = mode;

            if (onStrategyModeChange != null) onStrategyModeChange.Invoke(currentStrategy.mode);

            if (onStrategyUpdated != null) onStrategyUpdated(currentStrategy);
        }

        public void SetTargetPoints(NumberLinePoint startPoint, NumberLinePoint endPoint)
        {
            if (currentStrategy == null) return;
            currentStrategy.SetTargetPoints(startPoint, endPoint);

            if (onStrategyUpdated != null) onStrategyUpdated(currentStrategy);
        }
        
        public void SetTargetStartPoint(NumberLinePoint startPoint)
        {
            if (currentStrategy == null) return;
            currentStrategy.SetStartPoint(startPoint);

            if (onStrategyUpdated != null) onStrategyUpdated(currentStrategy);
        }

        /// <summary>
        /// These point mutators don't check for a null strategy and rely on Awake having created
        /// one.
        /// </summary>
        public void AddNewStrategyPoint(NumberLinePoint _linePoint)
        {
            if (currentStrategy.AddPoint(_linePoint))
            {
                if (onAddStrategyPoint != null) onAddStrategyPoint.Invoke(_linePoint);
                if (onStrategyUpdated != null) onStrategyUpdated(currentStrategy);
            }
        }

        public void LockPoint(NumberLinePoint _linePoint, bool _lock)
        {
            if (currentStrategy.LockPoint(_linePoint, _lock))
            {
                if (onStrategyUpdated != null) onStrategyUpdated(currentStrategy);
            }
        }

        public void RemoveStrategyPoint(NumberLinePoint _linePoint)
        {
            if (currentStrategy.RemovePoint(_linePoint))
            {
                if (onRemoveStrategyPoint != null) onRemoveStrategyPoint.Invoke(_linePoint);
                if (onStrategyUpdated != null) onStrategyUpdated(currentStrategy);
            }
        }

        /// <summary>
        /// Points are cleared at once, but the clear and update events are delayed by 0.05 s
        /// through a coroutine. Listeners that read the strategy in that gap see an empty list with
        /// no notice. StartCoroutine needs this GameObject to be active.
        /// </summary>
        public void ClearCurrentStrategy()
        {
            currentStrategy.ClearPoints();
            StartCoroutine(ClearStrategyCoroutine());
        }

        IEnumerator ClearStrategyCoroutine()
        {
            yield return new WaitForSeconds(0.05f);
            if (onClearStrategyPoint != null) onClearStrategyPoint(currentStrategy);
            if (onStrategyUpdated != null) onStrategyUpdated(currentStrategy);
        }

        public bool HasTargetPoints()
        {
            return currentStrategy.HasTargetPoints();
        }

        /// <summary>
        /// True when the last placed point is one of the target-mode points. With no points
        /// LastPoint is null, so the result then says whether a target slot is still null.
        /// </summary>
        public bool IsTargetFormulaComplete()
        {
            return currentStrategy.TargetModePoints.Contains(LastPoint);
        }
    }
}
