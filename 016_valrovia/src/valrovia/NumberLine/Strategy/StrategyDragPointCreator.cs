/*
 * Handle placed on the strategy's last point that opens a jump when dragged. Drag begin switches
 * the strategy to Jump mode and opens a creation in StrategyCreatorManager. Each drag step
 * forwards the pointer to SetSnapPoint, and drag end hands over to SnapEnd. The handle is
 * interactable only while the strategy has a point, and it moves back onto that point whenever the
 * strategy or the number line changes.
 */
using System.Linq;
using TalreLin;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace VALROVIA.NumberLine.Strategy {
    // Drag labled from the strategy equation or drag game providing the drag point of the strategy
    public class StrategyDragPointCreator : DraggableButton, INumberLineUpdatedRequester
    {
        [Inject] private ICancelableManager cancelableManager;
        [Inject] private INumberLine numberLine;
        [Inject] private StrategyManager strategyManager;
        [Inject] private StrategyCreatorManager creatorManager;
    
        [SerializeField] private NumberLinePoint originPoint; 
        private bool isEnabled = false;
    
        void Start() {
            // We are sure that this is a button
            onDragBegin += DragBegin;
            onDrag += Dragging;
            onDragEnd += DragEnd;
            // React to global event
            cancelableManager.onCancel += OnCancelLastAction;
            strategyManager.onStrategyUpdated += OnCurrentStrategyUpdated;
        }
    
        void OnDestroy() {
            onDragBegin -= DragBegin;
            onDrag -= Dragging;
            onDragEnd -= DragEnd;
            cancelableManager.onCancel -= OnCancelLastAction;
            strategyManager.onStrategyUpdated -= OnCurrentStrategyUpdated;
        }
        
        
        void DragBegin(PointerEventData eventData) {
            // Mode is set first so the creation starts as a jump.
            strategyManager.SetStrategyMode(StrategyMode.Jump);
            creatorManager.AddNewPoint();
        }
        void Dragging(PointerEventData eventData) => creatorManager.SetSnapPoint(eventData);

        void DragEnd(PointerEventData eventData) => creatorManager.SnapEnd();
        
        public override void Cancel() {
            OnCancelLastAction();
            RefreshPosition();
        }

        // Interface implementation
        public void NumberLineUpdated(INumberLine _numberline) {
            RefreshPosition();
        }

        void OnCurrentStrategyUpdated(StrategyData _strategy) {
            // The handle follows the last point, the same origin the creator uses.
            originPoint = _strategy.Points.Count < 1 ? null : _strategy.Points.Last();
            isEnabled = originPoint != null;
            Interactable = isEnabled;
            RefreshPosition();
        }

        void RefreshPosition() {
            if (originPoint != null) {
                transform.position = numberLine.GetPointPosition(originPoint);
            }
        }

        /// <summary>
        /// After a global cancel, restores interactivity only when a strategy point exists.
        /// </summary>
        void OnCancelLastAction() {
            if (isEnabled) {
                Interactable = originPoint != null;
            }
        }
    }
}
