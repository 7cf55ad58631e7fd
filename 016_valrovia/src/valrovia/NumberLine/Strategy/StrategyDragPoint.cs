/*
 * Draggable marker holding the number-line point being placed. Dragging snaps the pointer to a
 * point through the snap ruler and moves the marker horizontally onto it. SetNumberLinePoint and
 * CurrentPointAddNumber set or change the point from outside, the latter with a short tween. Every
 * reposition ends in PositionRefreshed, which re-enables interaction, shows the value, records
 * whether the marker is on screen and raises onPositionUpdate. While a tween runs, Interactable is
 * false, which also blocks number-line refreshes and add-number clicks.
 */
using System;
using DG.Tweening;
using TalreLin;
using UnityEngine;
using UnityEngine.EventSystems;
using VALROVIA.NumberLine.Strategy.Snap;
using Zenject;

namespace VALROVIA.NumberLine.Strategy {
    /**
     * The strategy controller provides a drag point on a number line
     * It is composed of a view, spline, feedback and snap handling
     */
    public class StrategyDragPoint : DraggableButton, INumberLineUpdatedRequester {
        
        [Inject] private INumberLine numberLine;
        [Inject] private INumberLineController numberLineController;
        public event System.Action<bool> onEnableController; // Fired when controller become active or not

        [SerializeField] private SnapRuler snapRuler;
        [SerializeField] private StrategyPointFeedback pointFeedback;
        
        private NumberLinePoint currentPoint = null;
        
        /// <summary>
        /// Kept so a number-line change during a drag can re-snap under the same pointer position.
        /// </summary>
        private PointerEventData lastPointerEventData;

        public event System.Action onPositionUpdate;
        public event System.Action onClickValidate;
        
        /// <summary>
        /// Set only in PositionRefreshed, so it lags behind during a tween.
        /// </summary>
        public bool IsInScreen { get; private set; }
        
        public NumberLinePoint CurrentPoint => currentPoint;
        
        
        void Start() {
            onDrag += Drag;
            onDragEnd += DragEnd;
        }

        void OnDestroy() {
            onDrag -= Drag;
            onDragEnd -= DragEnd;
        }
        
        public void EnableController(bool _enable) {
            Interactable = _enable;
            pointFeedback.SetVisible(_enable);
            onEnableController?.Invoke(_enable);
        }
        
        /// <summary>
        /// The control UI stays hidden for the whole drag and returns in DragEnd.
        /// </summary>
        public void Drag(PointerEventData eventData) {
            lastPointerEventData = eventData;
            SetCurrentPoint(snapRuler.GetSnapValue(numberLine, eventData.position));
            RefreshPosition(false);
            ShowControlUI(false);
        }

        void DragEnd(PointerEventData eventData) {
            ShowControlUI(true);
        }

        public void ShowControlUI(bool _showControlUI) {
            pointFeedback.ShowControlUI(_showControlUI);
        }

        public void HideValue(bool hide) {
            pointFeedback.HideValue(hide);
        }

        public void SetNumberLinePoint(NumberLinePoint _point) {
            // The same reference does nothing, so repeated snaps to one point cause no movement; a
            // null point is stored but the marker stays put.
            if (currentPoint == _point) {
                return;
            }
            
            SetCurrentPoint(_point);
            RefreshPosition();
        }

        public void CurrentPointAddNumber(double num) {
            if (!Interactable || currentPoint == null) {
                return;
            }
            
            // Changes the point object itself, so every holder of that reference sees the new
            // value.
            currentPoint.AddNumber(num);
            RefreshPosition(true);
        }

        void SetCurrentPoint(NumberLinePoint _point) {
            currentPoint = _point;
            
            // It no point corresponds create a new one
            if (currentPoint != null) {
                // BornPoint receives the reference by ref and may replace it.
                NumberLineUtils.BornPoint(numberLineController, ref currentPoint);
            } 
        }

        void RefreshPosition(bool animate = false) {

            if (currentPoint == null) {
                return;
            }
            
            // Only x follows the number line; the marker keeps its own height and depth.
            Vector3 newPosition = new Vector3(numberLine.GetPointPosition(currentPoint).x, transform.position.y, transform.position.z);
            if (animate) {
                // Interaction stays off for the 0.08 s tween and is restored in PositionRefreshed.
                Interactable = false;
                transform.DOMove(newPosition, 0.08f).OnComplete(PositionRefreshed);
            }
            else {
                transform.position = newPosition;
                PositionRefreshed();
            }
        }
        
        private void PositionRefreshed() {
            Interactable = true;
            pointFeedback.DisplayValue(currentPoint.DecimalValue.ToString());
            IsInScreen = numberLine.IsInScreenArea(transform.position.x);
            onPositionUpdate?.Invoke();
        }

        public void NumberLineUpdated(INumberLine _numberline) {
            // Skipped while disabled or mid-tween.
            if (!Interactable) {
                return;
            }

            if (IsDragging) {
                // During a drag the point is re-snapped from the last pointer position, so the
                // marker follows the line under a still finger.
                SetCurrentPoint(snapRuler.GetSnapValue(numberLine, lastPointerEventData.position));
            }
            RefreshPosition();
        }

        // Validate button
        public void OnClickValidate() {
            // Listeners read CurrentPoint during this call, and it is cleared only afterwards.
            onClickValidate?.Invoke();
            currentPoint = null;
        }
        
        // Validation button active when on target mode
        public void SetValidateButtonMode(StrategyMode mode) {
            pointFeedback.SetValidateButtonActive(mode == StrategyMode.Target);
        }
            
    }
}
