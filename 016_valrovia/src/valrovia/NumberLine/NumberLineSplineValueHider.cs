using System.Collections.Generic;
using UnityEngine;
using VALROVIA.NumberLine.Strategy;
using Zenject;

namespace VALROVIA.NumberLine
{
    /// <summary>
    /// Spline's value can be hidden. This class allows to add and remove splines to the list of hidden values. 
    /// If the spline is hidden, it display the Hiding Value instead of the spline value. 
    /// Hiding value is removed from the hidden spline list when the strategy no longer contains the point selected for hiding. 
    /// </summary>
    public class NumberLineSplineValueHider : MonoBehaviour
    {
        [Inject]
        private StrategyManager strategyManager;

        [SerializeField]
        private NumberLineSplineManager numberLineSplineLiknManager;
        [SerializeField]
        private Sprite backgroundImage;
        [SerializeField]
        private Color backgroundColor;

        /// <summary>
        /// The text shown in place of a masked arc's difference.
        /// </summary>
        public string hidingValue = "!";

        [SerializeField]
        private List<NumberLinePoint> splinesToHide = new List<NumberLinePoint>();

        private void Awake()
        {
            numberLineSplineLiknManager.onSplinesRefreshed += OnSplinesRefreshed;
            strategyManager.onStrategyUpdated += OnStrategyUpdated;
        }

        /// <summary>
        /// Clear the list of hidden splines. 
        /// </summary>
        public void ClearSplinestoHide()
        {
            splinesToHide.Clear();
        }

        /// <summary>
        /// When the strategy has changes, check if there
        /// is too much points in the list of hiding points and scan to remove thoses points. 
        /// </summary>
        private void OnStrategyUpdated(StrategyData _strategy)
        {
            // Iterating forwards with i-- after RemoveAt keeps the index pointing at the element
            // that moved into the removed slot. Only the list changes, and labels are corrected on
            // the next redraw.
            for(int i =0; i < splinesToHide.Count; i++)
            {
                if (!_strategy.ContainsPoints(splinesToHide[i]))
                {
                    splinesToHide.RemoveAt(i);
                    i--;
                }
            }
        }

        public bool ContainSpline(NumberLinePoint _point)
        {
            return splinesToHide.Contains(_point);
        }

        /// <summary>
        /// Add the point as hiding point. 
        /// </summary>
        public void AddPointToHide(NumberLinePoint _point)
        {
            // Duplicates are ignored. If no arc ends at the point yet, it is still stored and gets
            // masked on the next redraw.
            if (!splinesToHide.Contains(_point))
            {
                splinesToHide.Add(_point);
                DisplayValue(_point, hidingValue);
            }
        }

        /// <summary>
        /// Remove the point as hiding point. 
        /// </summary>
        public void RemovePointToHide(NumberLinePoint _point)
        {
            if (splinesToHide.Contains(_point))
            {
                // The pair is looked up before removal. If no arc ends here, the default pair is
                // used, and DisplayValue then finds no arc and does nothing.
                var pointEndOrigin = numberLineSplineLiknManager.GetSplinePointsEndOrigin(_point);
                splinesToHide.Remove(_point);
                // The label restored here is the raw difference, without the rounding or sign
                // formatting the applier uses.
                DisplayValue(_point, (pointEndOrigin.Value.FullValue - pointEndOrigin.Key.FullValue).ToString());
            }
        }

        /// <summary>
        /// When spline manager announce that splines were updated. 
        /// </summary>
        private void OnSplinesRefreshed(NumberLineSplineManager _splinesManager)
        {
            // Masks are reapplied after each redraw because the applier has just written the real
            // values into every label.
            for (int i =0; i< splinesToHide.Count; i++)
            {
                DisplayValue(splinesToHide[i], hidingValue);
            }
        }

        private void DisplayValue(NumberLinePoint _point, string _value)
        {
            NumberLineSpline spline = numberLineSplineLiknManager.GetSplineFromEndPoint(_point);
            if (spline != null)
            {
                spline.DisplayInformation(_value);
            }
        }

        private void OnDestroy()
        {
            if(strategyManager != null)
            {
                strategyManager.onStrategyUpdated -= OnStrategyUpdated;
            }

            if(numberLineSplineLiknManager != null)
            {
                numberLineSplineLiknManager.onSplinesRefreshed -= OnSplinesRefreshed;
            }
        }
    }
}
