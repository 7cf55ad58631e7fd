/*
 * Drives the creation of one new strategy point on the number line. A creation opens with
 * AddNewPoint. Each drag then goes through SetSnapPoint, where the pointer's vertical world
 * distance from y = 0 picks a snap creator that yields a SnapDragResult. It closes either in
 * ValidatePoint, which adds the point directly or opens a keyboard challenge in quiz mode, or in
 * Cancel. The strategy's last point is the origin, and with no origin the drag point snaps freely
 * through the ruler. Both exits run Reset, which drops drag handlers, keyboard handlers and the
 * cancelable registration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin;
using UnityEngine;
using UnityEngine.EventSystems;
using VALROVIA.NumberLine.Strategy.Snap;
using Zenject;

namespace VALROVIA.NumberLine.Strategy {
    /* Handle creation of new number points based on the SnapSystem
     * A new view section for "Original Strategy point" and "Current drag point" are implemented through StrategyCreatorPointsView
     * It manages:
     * - New point creation
     * - Spline + Text of the drag point
     * - Validate of new strategy point
     */
    public class StrategyCreatorManager : Cancelable, INumberLineUpdatedRequester
    {
    
        [Inject] private NumberLineManager numberLineManager;
        [Inject] private ICancelableManager cancelableManager;
        [Inject] private INumberLine numberLine;
        [Inject] private StrategyManager strategyManager;
        /// <summary>
        /// Raised with true when graduation values should show: with no origin, in Target mode, and
        /// once a creation ends.
        /// </summary>
        public event System.Action<bool> onShowGraduationValue;
        public event System.Action<NumberLinePoint> onPointCreate;
        public event System.Action onCancel; // On this event the creator didn't create any point
          
        [SerializeField] private SnapDistanceDragCreatorManager snapDragCreatorManager;
        [SerializeField] private StrategyCreatorCurrentPointView currentPointView;
        [SerializeField] private NumberKeyboardValidator keyboardValidator;
        /// <summary>
        /// When enabled, these are applied in list order to each snap result before it reaches the
        /// spline.
        /// </summary>
        [SerializeField] private List<SnapDragResultModifier> snapDragResultModifiers = new List<SnapDragResultModifier>();
        
        // Current active SnapRuler
        [SerializeField] private SnapRuler currentSnapRuler;
        /// <summary>
        /// Result of the last snap. Its fields are cleared between snaps rather than the object
        /// being replaced, and SnapTargetPoint, ValidatePoint and the keyboard check all read it.
        /// </summary>
        [SerializeField] private SnapDragResult snapDragResult;

        // Spline Controller
        [SerializeField] private StrategyDragPointSplineController splineController;
        
        // Drag point contorller
        [SerializeField] private StrategyDragPoint dragPoint;
        /// <summary>
        /// True from AddNewPoint until Reset; while true, the current point view follows the drag
        /// point instead of the origin.
        /// </summary>
        private bool isDragPointEnabled = false;

        /// <summary>
        /// Spline color shown whenever no snap creator covers the pointer, because
        /// ResetSnapDragResult writes it.
        /// </summary>
        [SerializeField] private Color colorCancel;
        // Snap drag currently in use
        private SnapContextDragCreator<float> currentSnapCreator = null;
        
        
        // Origin number line point if none don't display it
        private NumberLinePoint originPoint;
        /// <summary>
        /// Copied from the strategy on every update; it decides value hiding, the validate button
        /// and which value the quiz asks for.
        /// </summary>
        private StrategyMode strategyMode;
        
        /// <summary>
        /// World position of the last pointer with z flattened to 0; its absolute y picks a snap
        /// creator and is read again by SnapEnd and DragPointDragEnd.
        /// </summary>
        private Vector3 snapPosition;

        /// <summary>
        /// Falls back to the origin when the last snap found no point, so closing the keyboard can
        /// still place the drag point somewhere valid.
        /// </summary>
        public NumberLinePoint SnapTargetPoint {
            get {
                if (snapDragResult.snapedPoint == null) {
                    return originPoint;
                }

                return snapDragResult.snapedPoint;
            }
        }

        /// <summary>
        /// Drag and drag-end handlers are not added here; SnapEnd adds them only once a drag ends
        /// inside a creator's range.
        /// </summary>
        void Start() {
            strategyManager.onStrategyUpdated += OnCurrentStrategyUpdated;
            dragPoint.onPositionUpdate += DragPointPositionUpdate;
            dragPoint.onClickValidate += ValidatePoint;
        }
        
        /// <summary>
        /// Also removes the drag handlers SnapEnd may have added; removing a handler that was never
        /// added does nothing.
        /// </summary>
        void OnDestroy() {
            strategyManager.onStrategyUpdated -= OnCurrentStrategyUpdated;
            ResetKeyboard();
            dragPoint.onPositionUpdate -= DragPointPositionUpdate;
            dragPoint.onDrag -= SetSnapPoint;
            dragPoint.onDragEnd -= DragPointDragEnd;
            dragPoint.onClickValidate -= ValidatePoint;
        }
        
        /// <summary>
        /// Opens a creation from a pointer event only if some snap creator covers the pointer's
        /// distance from y = 0; otherwise it returns false and only snapPosition has changed.
        /// </summary>
        public bool AddNewPoint(PointerEventData eventData) {

            snapPosition = Camera.main.ScreenToWorldPoint(eventData.pointerCurrentRaycast.screenPosition);
            snapPosition.z = 0;
            float distanceFromReference = Mathf.Abs(snapPosition.y);

            if (snapDragCreatorManager.GetSnapContextDragCreator(distanceFromReference) == null) {
                return false;
            }
            
            AddNewPoint();
            return true;
        }
        
        /// <summary>
        /// Enables the drag point and registers this object as cancelable. With no origin, the
        /// control UI shows for free placement and the value stays visible. With an origin, the
        /// snap creators are initialised from it, the drag point value hides in Jump mode and the
        /// spline value hides in Target mode.
        /// </summary>
        public void AddNewPoint() {
            isDragPointEnabled = true;
            dragPoint.EnableController(true);
            dragPoint.ShowControlUI(originPoint == null);
            dragPoint.SetValidateButtonMode(strategyMode);
            if (originPoint == null) {
                dragPoint.HideValue(false);
            }
            else {
                snapDragCreatorManager.Initialize(numberLine, originPoint);
                dragPoint.HideValue(strategyMode == StrategyMode.Jump);
                splineController.HideValue(strategyMode == StrategyMode.Target);
            }

            // Example: an origin in Jump mode gives false, so graduation values hide while
            // jumping.
            onShowGraduationValue?.Invoke(originPoint == null || strategyMode == StrategyMode.Target);
            cancelableManager.AddCancelable(this);
        }

        public void SetSnapPoint(PointerEventData eventData) {
            var pos = eventData.pointerCurrentRaycast.screenPosition;
            SetSnapPoint(pos);
        }

        public void SetSnapPoint(Vector2 screenPos, bool ignoreDistance = false) {

            // Without an origin the ruler snaps the screen position directly, and no spline,
            // selection or feedback is updated.
            if (originPoint == null) {
                dragPoint.SetNumberLinePoint(currentSnapRuler.GetSnapValue(numberLine, screenPos));
                return;
            }
            
            snapPosition = Camera.main.ScreenToWorldPoint(screenPos);
            snapPosition.z = 0f;
            
            // Clearing first means a pointer outside every creator's range leaves snapedPoint null
            // and the cancel color for the drag point and spline to show.
            ResetSnapDragResult();
            
            // ignoreDistance passes 0, a distance right on the line, to the creator lookup.
            float distanceFromReference = ignoreDistance ? 0 : Mathf.Abs(snapPosition.y);
            var snapDistanceDragCreator = snapDragCreatorManager.GetSnapContextDragCreator(distanceFromReference);
            if (snapDistanceDragCreator != null) {
                snapDragResult = snapDistanceDragCreator.GetSnapDragResult(numberLine, screenPos);
            }

            // A null snap clears the drag point's current point without moving the marker.
            dragPoint.SetNumberLinePoint(snapDragResult.snapedPoint);

            
            // Moves selection to the new creator, or drops it when the lookup returned null.
            HandleSelection(snapDistanceDragCreator);
            RefreshFeedbacks(snapDragResult);
        }

        /// <summary>
        /// The parameter is passed by ref to each enabled modifier, which may alter it; the spline
        /// then gets the result plus the raw pointer position as a fallback end.
        /// </summary>
        void RefreshFeedbacks(SnapDragResult _snapDragResult) {

            for (int i = 0; i < snapDragResultModifiers.Count; i++) {
                if (snapDragResultModifiers[i].ModifierEnabled) {
                    snapDragResultModifiers[i].ModifyData(ref _snapDragResult);
                }
            }
            
            splineController.SetPoint(_snapDragResult, snapPosition);
            splineController.SetColor(_snapDragResult.splineColor);
        }

        /// <summary>
        /// Called when the first drag ends. Released inside a creator's range, the drag point shows
        /// its control UI and starts forwarding its own drags here so the jump can be adjusted.
        /// Released outside, the whole creation is cancelled.
        /// </summary>
        public void SnapEnd() {

            if (originPoint == null) {
                return;
            }
            
            float distanceFromReference = Mathf.Abs(snapPosition.y);
            
            if (snapDragCreatorManager.GetSnapContextDragCreator(distanceFromReference) != null) {
                dragPoint.ShowControlUI(true);
                dragPoint.onDrag += SetSnapPoint;
                dragPoint.onDragEnd += DragPointDragEnd;
            }
            else {
                Cancel();
            }
            
        }

        /**
         * This method supposed that the drag is still dragging and that we are out of range of the creator tunnel
         */
        private void DragPointDragEnd(PointerEventData eventData) {
            // Uses snapPosition from the last SetSnapPoint, so releasing the adjusted drag outside
            // every creator's range cancels the creation.
            float distanceFromReference = Mathf.Abs(snapPosition.y);
            
            if (snapDragCreatorManager.GetSnapContextDragCreator(distanceFromReference) == null) {
                Cancel();
            }
        }
        
        /// <summary>
        /// Mutates the shared result in place, so objects that were handed it see the cleared
        /// values.
        /// </summary>
        void ResetSnapDragResult() {
            snapDragResult.originPoint = null;
            snapDragResult.snapedPoint = null;
            snapDragResult.pointValue = "";
            snapDragResult.splineColor = colorCancel;
        }

        /**
         * Handle snap selection based on current and next snap
         * Select/UnSelect handling
         */
        void HandleSelection(SnapContextDragCreator<float> _snapDistanceDragCreator) {
            // Runs only when the creator changes, so UnSelect on the old one and Select on the new
            // one each fire once per transition, in that order.
            if (currentSnapCreator != _snapDistanceDragCreator) {
                if (currentSnapCreator != null) {
                    currentSnapCreator.UnSelect();
                }

                currentSnapCreator = _snapDistanceDragCreator;
                
                if (currentSnapCreator != null) {
                    currentSnapCreator.Select();
                }
            }
        }
        
        /**
         * Handle new point creation
         * If there is no point it's a free drag
         * Otherwise a number challenge / input will be triggered
         */
        void ValidatePoint() {

            // The strategy's first point needs no jump, so the drag point's own point is added
            // directly.
            if (strategyManager.LastPoint == null) {
                CreateNewPoint(dragPoint.CurrentPoint);
                return;
            }
            
            switch (numberLineManager.NumberLineMode) {
                case NumberLineGameMode.Sandbox:
                    // Sandbox accepts the snapped point without a question.
                    CreateNewPoint(snapDragResult.snapedPoint);
                    break;
                case NumberLineGameMode.Quiz:
                    // In Target mode the learner types the spline value, asked at the spline
                    // centre; in Jump mode they type the snapped point's value, asked at the drag
                    // point.
                    bool targetMode = strategyMode == StrategyMode.Target;
                    decimal targetValue = targetMode ? snapDragResult.SplineValue : snapDragResult.snapedPoint.DecimalValue;
                    Vector3 targetPosition = targetMode ? splineController.SplineCenter : dragPoint.transform.position;
                    // Ends up true when the asked value is zero or positive.
                    bool incrementative = true;
                    if (targetMode) {
                        incrementative = snapDragResult.SplineValue >= 0;
                    }
                    else {
                        incrementative = snapDragResult.snapedPoint.DecimalValue >= 0;
                    }
                    keyboardValidator.SetupTarget(targetValue, targetPosition, incrementative, targetMode);
                    keyboardValidator.SetEquation(snapDragResult.originPoint.DecimalValue, snapDragResult.SplineValue, snapDragResult.snapedPoint.DecimalValue, targetMode);
                    // The point is created only once CheckKeyboardValidate gets a correct answer;
                    // ResetKeyboard removes these handlers.
                    keyboardValidator.onValidateValue += CheckKeyboardValidate;
                    keyboardValidator.onClose += KeyboardClose;
                    break;
            }
        }

        /// <summary>
        /// Puts the drag point back on the snapped point, or on the origin when nothing was
        /// snapped, then drops the keyboard handlers.
        /// </summary>
        void KeyboardClose() {
            dragPoint.SetNumberLinePoint(SnapTargetPoint);
            ResetKeyboard();
        }
        
        void CheckKeyboardValidate(bool correct) {

            // A wrong answer creates nothing and leaves the keyboard handlers attached.
            if (correct) {
                CreateNewPoint(snapDragResult.snapedPoint);
            }
        }
        
        /// <summary>
        /// Tears down drag state before passing the point to the strategy manager. It then shows
        /// graduation values and raises onPointCreate, which makes the spline controller reset.
        /// </summary>
        void CreateNewPoint(NumberLinePoint point) {
            Reset();
            strategyManager.AddNewStrategyPoint(point);
            onShowGraduationValue?.Invoke(true);
            onPointCreate?.Invoke(point);
        }

        // Help current state to reset
        public override void Cancel() {
            // Lets the snap creators clear their own state first.
            snapDragCreatorManager.Cancel();
            Reset();
            // Reset has already cleared isDragPointEnabled, so the current point view animates
            // back to the origin rather than to the drag point.
            RefreshPosition(true);
            onShowGraduationValue?.Invoke(true);
            onCancel?.Invoke();
        }

        /// <summary>
        /// Shared teardown for creating and for cancelling: unselects the creator, leaves the
        /// cancelable list, clears the snap result, thins the spline, removes keyboard and drag
        /// handlers, and disables the drag point.
        /// </summary>
        void Reset() {
            // Reset snap handling
            if (currentSnapCreator != null) {
                currentSnapCreator.UnSelect();
            }
            cancelableManager.RemoveCancelable(this);
            currentSnapCreator = null;
            ResetSnapDragResult();
            splineController.SetTicknes(0.1f);
            // Reset drag control point
            ResetKeyboard();
            isDragPointEnabled = false;
            dragPoint.EnableController(false);
            dragPoint.ShowControlUI(false);
            dragPoint.onDrag -= SetSnapPoint;
            dragPoint.onDragEnd -= DragPointDragEnd;
        }

        void ResetKeyboard() {
            keyboardValidator.onValidateValue -= CheckKeyboardValidate;
            keyboardValidator.onClose -= KeyboardClose;
        }
        
        // Interface implementation
        public void NumberLineUpdated(INumberLine _numberline) {
            // Repositions the current point view without animation after any number line change.
            RefreshPosition(false);
        }
        
        private void OnCurrentStrategyUpdated(StrategyData _strategy) {
            strategyMode = _strategy.mode;
            // The origin is always the strategy's last point, or null for an empty strategy.
            var point = _strategy.Points.Count < 1 ? null : _strategy.Points.Last();
            // Mode is copied on every update, but the view is shown, hidden and moved only when
            // the origin actually changes.
            if (originPoint != point) {
                originPoint = point;
                currentPointView.SetVisible(originPoint != null);
                RefreshPosition(true);
            }
        }

        void RefreshPosition(bool animate) {
            if (originPoint == null) {
                return;
            }
            // While a creation is open the view follows the drag point; otherwise it sits on the
            // origin.
            var posTarget = isDragPointEnabled ? dragPoint.transform.position : numberLine.GetPointPosition(originPoint);
            currentPointView.MoveToTarget(posTarget, animate);
        }
        
        private void DragPointPositionUpdate() {
            RefreshPosition(false);
        }
        
    }
}
