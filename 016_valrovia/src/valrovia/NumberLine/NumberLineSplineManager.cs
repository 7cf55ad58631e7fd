/*
 * Keeps a pool of spline instances and redraws them each time the head-marks manager reports a new
 * point list, using one spline per consecutive pair of points. The pool grows through the Zenject
 * container when more points arrive and never shrinks. Every redraw resets all pooled splines,
 * then reassigns the first count−1 of them through the parameters applier. It records each (start,
 * end) pair → spline link in a dictionary that the lookup methods search. onSplinesRefreshed fires
 * only when at least one spline was drawn.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace VALROVIA.NumberLine
{
    public class NumberLineSplineManager : MonoBehaviour
    {
        [Inject]
        private DiContainer zenjectContainer;

        [SerializeField]
        private NumberLineSplineParametersApplier numberLineSplineParametersApplier;
        [SerializeField]
        private NumberLineSplineParameters splineResetParameters;

        [SerializeField]
        private NumberLine.HeadMarks.HeadMarksManager headMarksManager;

        [SerializeField]
        private NumberLineSpline splinePrefab;
        [SerializeField]
        private Transform splinesContainers;
        /// <summary>
        /// splinesPools holds every instance ever created, while currentSplines holds only those
        /// assigned in the latest draw.
        /// </summary>
        [SerializeField]
        private List<NumberLineSpline> splinesPools = new List<NumberLineSpline>();
        [SerializeField]
        private List<NumberLineSpline> currentSplines = new List<NumberLineSpline>();

        public event System.Action<NumberLineSplineManager> onSplinesRefreshed;

        /// <summary>
        /// Keys are (start, end) pairs of consecutive points. Dictionary.Add throws if the same
        /// pair appears twice in one point list.
        /// </summary>
        private Dictionary<KeyValuePair<NumberLinePoint, NumberLinePoint>, NumberLineSpline> pointsSplines = new Dictionary<KeyValuePair<NumberLinePoint, NumberLinePoint>, NumberLineSpline>();

        /// <summary>
        /// Access to the currently active splines. Those which are instantiate are not returned. 
        /// </summary>
        public List<NumberLineSpline> CurrentSplines => currentSplines;

        private void Awake()
        {
            headMarksManager.onPointsUpdated += DrawSplines;
        }

        private void RefreshSplinesPools(int _count)
        {
            // The pool is grown to the point count, one more than the splines needed. Example: 4
            // points with a pool of 2 creates 2 instances, giving 4, of which 3 are used.
            int count = _count - splinesPools.Count; 
            if(count > 0)
            {
                for(int i =0; i < count; i++)
                {
                    // Instantiating through the container fills the prefab's [Inject] fields.
                    NumberLineSpline newSpline = zenjectContainer.InstantiatePrefab(splinePrefab).GetComponent<NumberLineSpline>();
                    // Passing false keeps the prefab's local position, rotation and scale under
                    // the container.
                    newSpline.transform.SetParent(splinesContainers, false);
                    newSpline.Reset();
                    splinesPools.Add(newSpline);
                }
            }
        }

        private void DrawSplines(List<NumberLinePoint> _points)
        {
            RefreshSplinesPools(_points.Count); 

            // Clearing and resetting happen before the early return, so a list with 0 or 1 point
            // leaves every spline blank and raises no event.
            pointsSplines.Clear();

            currentSplines.Clear();
            for(int i =0; i < splinesPools.Count; i++)
            {
                splinesPools[i].Reset();
            }

            if (_points.Count < 2)
            {
                return;
            }

            // Points are paired in list order: for [a, b, c], spline 0 links a→b and spline 1
            // links b→c.
            for (int i = 0; i < _points.Count -1; i++)
            {
                NumberLinePoint start = _points[i];
                NumberLinePoint end = _points[i+1];
                // Each spline gets a fresh copy of the inspector template, so modifiers that
                // rewrite color or other fields act on the copy and not on splineResetParameters.
                NumberLineSplineParameters splineParameter = new NumberLineSplineParameters(splineResetParameters);
                splineParameter.From = start;
                splineParameter.To = end;
                KeyValuePair<NumberLinePoint, NumberLinePoint> key = new KeyValuePair<NumberLinePoint, NumberLinePoint>(start, end);
                pointsSplines.Add(key, splinesPools[i]);
                currentSplines.Add(splinesPools[i]);
                numberLineSplineParametersApplier.ApplyParameters(splineParameter, splinesPools[i]);
            }

            onSplinesRefreshed?.Invoke(this);
        }

        /// <summary>
        /// Search in the dictionary the spline linked to the Key.
        /// </summary>
        public NumberLineSpline GetSplineFromEndPoint(NumberLinePoint _point)
        {
            NumberLineSpline answer = null;
            // This is a linear search that returns the first spline whose key ends at the point,
            // or null when none matches.
            foreach(var key in pointsSplines.Keys)
            {
                if (key.Value.Equals(_point))
                {
                    answer = pointsSplines[key];
                    break;
                }
            }
            return answer;
        }

        /// <summary>
        /// Search in the dictionary the keys (start and end points) of the spline ending at the point passed in the parameters.
        /// </summary>
        public KeyValuePair<NumberLinePoint, NumberLinePoint> GetSplinePointsEndOrigin(NumberLinePoint _point)
        {
            // When no key ends at the point, the default KeyValuePair is returned.
            KeyValuePair<NumberLinePoint, NumberLinePoint> answer = new KeyValuePair<NumberLinePoint, NumberLinePoint>();
            foreach (var key in pointsSplines.Keys)
            {
                if (key.Value.Equals(_point))
                {
                    answer = key;
                    break;
                }
            }
            return answer;
        }

        /// <summary>
        /// Search in the dictionary the keys (start and end points) linked to the spline passes in the parameters.
        /// </summary>
        public KeyValuePair<NumberLinePoint, NumberLinePoint> GetPointsFromSpline(NumberLineSpline _spline)
        {
            KeyValuePair<NumberLinePoint, NumberLinePoint> answer = new KeyValuePair<NumberLinePoint, NumberLinePoint>();
            foreach (var key in pointsSplines.Keys)
            {
                // The spline is matched by reference equality; if none matches, the default pair
                // is returned.
                if (pointsSplines[key] == _spline)
                {
                    answer = key;
                    break;
                }
            }
            return answer;
        }

        private void OnDestroy()
        {
            // Unity's null check also catches a manager that was already destroyed.
            if (headMarksManager != null)
            {
                headMarksManager.onPointsUpdated -= DrawSplines;
            }
        }
    }
}
