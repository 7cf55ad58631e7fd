/*
 * Keeps two Text labels showing the current strategy's equation, rebuilding them when the strategy
 * manager reports a change, when a cancel fires, or while the drag point moves. Handlers are
 * attached in Start and detached in OnDestroy. Committed states go through the two-argument-free
 * refresh using the jump-mode generators. Drag previews pick generators by the strategy's mode.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace VALROVIA.NumberLine.Strategy
{
    public class StrategyEquationView : MonoBehaviour
    {
        [Inject]
        private StrategyManager strategyManager;

        [Inject]
        private ICancelableManager cancelableManager;

        [SerializeField]
        private StrategyDragPoint dragPoint;

        [SerializeField]
        private Text fullEquation;

        [SerializeField]
        private Text shortEquation;

        [SerializeField]
        private StrategyEquationGenerator fullEquationGennerator;

        [SerializeField]
        private StrategyEquationGenerator shortEquationGennerator;
        
        [SerializeField]
        private StrategyEquationGenerator fullEquationTargetModeGennerator;

        [SerializeField]
        private StrategyEquationGenerator shortEquationTargetModeGennerator;

        void Start()
        {
            strategyManager.onStrategyUpdated += OnstrategyUpdated;
            cancelableManager.onCancel += OnCancel;
            dragPoint.onPositionUpdate += DragPointPositionUpdate;
        }
        
        void OnDestroy()
        {
            strategyManager.onStrategyUpdated -= OnstrategyUpdated;
            cancelableManager.onCancel -= OnCancel;
            dragPoint.onPositionUpdate -= DragPointPositionUpdate;
        }

        void OnstrategyUpdated(StrategyData _strategy)
        {
            RefreshEquations(_strategy);
        }

        /// <summary>
        /// A cancel drops any drag preview, so the labels are rebuilt from the committed strategy
        /// alone.
        /// </summary>
        void OnCancel()
        {
            RefreshEquations(strategyManager.CurrentStrategy);
        }

        /// <summary>
        /// Each drag-point move previews the equation as if its current point were placed next.
        /// </summary>
        void DragPointPositionUpdate()
        {
            StrategyData strategy = strategyManager.CurrentStrategy;
            RefreshEquations(strategy, dragPoint.CurrentPoint);
        }

        /// <summary>
        /// A null point leaves both labels as they were. In any mode other than Jump, only the full
        /// label is rewritten, so the short label keeps its last committed text during the preview.
        /// </summary>
        public void RefreshEquations(StrategyData _strategy, NumberLinePoint newPoint)
		{
            if (newPoint == null) return;
            if (_strategy.mode == StrategyMode.Jump)
            {
                fullEquation.text = fullEquationGennerator.GenerateEquation(_strategy, newPoint);
                shortEquation.text = shortEquationGennerator.GenerateEquation(_strategy, newPoint);
            }
            else
            {
                fullEquation.text = fullEquationTargetModeGennerator.GenerateEquation(_strategy, newPoint);
            }
		}
		
		/// <summary>
		/// Uses the jump-mode generators for both labels whatever the strategy's mode is.
		/// </summary>
		public void RefreshEquations(StrategyData _strategy)
		{
            shortEquation.text = shortEquationGennerator.GenerateEquation(_strategy);
            fullEquation.text = fullEquationGennerator.GenerateEquation(_strategy);
        }
    }
}
