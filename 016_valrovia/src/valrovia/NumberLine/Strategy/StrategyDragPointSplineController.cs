/*
 * Draws the spline between the creation's origin point and the drag point and shows the jump value
 * on it. StrategyCreatorManager feeds it a SnapDragResult and pointer position through SetPoint.
 * Position updates from the drag point redraw it while the controller is enabled. Point creation
 * and cancel both reset it: the result is dropped at once and the spline itself is cleared 0.05 s
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.NumberLine.Strategy.Snap;
using Zenject;

namespace VALROVIA.NumberLine.Strategy {
    /**
     * Create and manage the spline between strategy point and drag point
     */
    public class StrategyDragPointSplineController : MonoBehaviour {
        
        [Inject] private INumberLine numberLine;
        [Inject] private StrategyCreatorManager creatorManager;
        
        [SerializeField] private StrategyDragPoint strategyDragPoint;
        [SerializeField] private NumberLineSpline numberLineSpline;
        
        private SnapDragResult snapDragResult;
        /// <summary>
        /// Last known origin position, reused when a result arrives without an origin, such as one
        /// cleared because the pointer left every creator's range.
        /// </summary>
        private Vector3 lastOriginPoint;
        private Vector3 dragPos;
        private bool isEnabled = false;
        private bool isHideValue = false;

        [SerializeField] private string hideValueSign = "?";
        
        public Vector3 SplineCenter => numberLineSpline.Center;
        
        /// <summary>
        /// Subscribing in Awake registers the handlers before any Start method runs.
        /// </summary>
        void Awake() {
            strategyDragPoint.onEnableController += EnableController;
            strategyDragPoint.onPositionUpdate += DragPointPositionUpdate;
            creatorManager.onPointCreate += OnPointCreate;
            creatorManager.onCancel += Reset;
        }

        // Set information to display on the spline
        public void SetPoint(SnapDragResult _snapDragResult, Vector3 _dragPos) {
            snapDragResult = _snapDragResult;
            dragPos = _dragPos;
            Refresh();
        }

        void EnableController(bool _enable) {
            isEnabled = _enable;
        }

        public void SetColor(Color color) {
            numberLineSpline.SetColor(color);
        }
        
        public void SetTicknes(float val) {
            numberLineSpline.SetTicknes(val);
        }

        public void HideValue(bool hide) {
            isHideValue = hide;
        }
        
        void DragPointPositionUpdate() {
            if (isEnabled) {
                Refresh();
            }
        }
        
        void Refresh() {
            
            // There is no result before the first SetPoint or after a reset, so nothing is drawn.
            if (snapDragResult == null) {
                return;
            }
            
            Vector3 originPoint = lastOriginPoint;
            if (snapDragResult.originPoint != null) {
                originPoint = numberLine.GetPointPosition(snapDragResult.originPoint);
                lastOriginPoint = originPoint;
            }

            // Without a snapped point the spline ends at the raw pointer position.
            Vector3 dragPoint = snapDragResult.snapedPoint != null ? numberLine.GetPointPosition(snapDragResult.snapedPoint) : dragPos;
            
            // Shows hideValueSign instead of the value while hidden, which the creator sets in
            // Target mode.
            numberLineSpline.DisplayInformation(isHideValue ? hideValueSign : snapDragResult.SplineTextValue);
            numberLineSpline.SetPositions(originPoint, dragPoint);
        }
        
        void OnPointCreate(NumberLinePoint obj) {
            Reset();
        }

        // Reset the spline manager to default
        public void Reset() {
            StartCoroutine(ResetCoroutine());
        }

        IEnumerator ResetCoroutine() {
            EnableController(false);
            snapDragResult = null;
            // Clearing the result first stops further redraws while the spline waits to be reset.
            yield return new WaitForSeconds(0.05f);
            numberLineSpline.Reset();
        }

        void OnDestroy() {
            strategyDragPoint.onEnableController -= EnableController;
            strategyDragPoint.onPositionUpdate -= DragPointPositionUpdate;
            creatorManager.onPointCreate -= OnPointCreate;
            creatorManager.onCancel -= Reset;
        }

       
    }
}
