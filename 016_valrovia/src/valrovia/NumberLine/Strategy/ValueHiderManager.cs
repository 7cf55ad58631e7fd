/*
 * Manages which values are hidden on the number line through the injected head-mark and spline
 * value hiders. Hidden points can be cleared together, a clicked spline's point is unhidden, and a
 * validated point is hidden in the hider that matches the current strategy mode. After a change,
 * the equation view is refreshed from the current strategy and an update is requested on the
 * number line.
 */
using UnityEngine;
using Zenject;
using VALROVIA.NumberLine.HeadMarks;

namespace VALROVIA.NumberLine.Strategy
{
    public class ValueHiderManager : MonoBehaviour
    {
        [Inject] private INumberLineUpdatedRequesterController numberLineUpdatedRequesterController = null;     
        [Inject] private HeadMarkViewValueHider headMarkViewValueHider = null;
        [Inject] private NumberLineSplineValueHider numberLineSplineValueHider = null;
        [Inject] private StrategyManager strategyManager = null;

        [SerializeField] private NumberLineSplineManager numberLineSplineManager = null;
        [SerializeField] private StrategyEquationView strategyEquationView = null;
        [SerializeField] private bool isEnabled = true;
        
        /// <summary>
        /// Exposes the injected spline hider to other components.
        /// </summary>
        public NumberLineSplineValueHider NumberLineSplineValueHider { get { return numberLineSplineValueHider; } }

        void Awake()
        {
        }

        void OnDestroy()
        {
        }

        /// <summary>
        /// Empties both hiders.
        /// </summary>
        public void ClearAllHiddenValue()
        {
            headMarkViewValueHider.ClearPointstoHide();
            numberLineSplineValueHider.ClearSplinestoHide();
        }

        /// <summary>
        /// Equations are redrawn first, then a number line update is requested.
        /// </summary>
        private void Refresh()
        {
            strategyEquationView.RefreshEquations(strategyManager.CurrentStrategy);
            numberLineUpdatedRequesterController.TriggerUpdate();
        }

        /// <summary>
        /// The spline hider is keyed by the pair's Value point, so removing it shows that spline's
        /// value again; a null Value skips the removal, but the refresh still runs.
        /// </summary>
        private void OnSplineClicked(NumberLineSpline _spline)
        {
            var pointPair = numberLineSplineManager.GetPointsFromSpline(_spline);
            if(pointPair.Value != null)
            {
                numberLineSplineValueHider.RemovePointToHide(pointPair.Value);
            }
            strategyEquationView.RefreshEquations(strategyManager.CurrentStrategy);
            numberLineUpdatedRequesterController.TriggerUpdate();
        }

        /// <summary>
        /// Jump hides the head-mark value and Target hides the spline value; any other mode changes
        /// nothing.
        /// </summary>
        private void OnPointValidate(NumberLinePoint point)
        {
            switch(strategyManager.CurrentStrategy.mode)
            {
                case StrategyMode.Jump:

                    headMarkViewValueHider.AddPointToHide(point);
                    break;

                case StrategyMode.Target:

                    numberLineSplineValueHider.AddPointToHide(point);
                    break;
            }
        }
    }
}
