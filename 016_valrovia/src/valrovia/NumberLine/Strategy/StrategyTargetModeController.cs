/*
 * Runs target mode: two pointers on the number line joined by a line. A mode change to Target
 * calls Init. Init registers this as a cancelable, pins pointer0 to the first strategy point and
 * lets pointer1 follow the drag point until validation commits both through SetTargetPoints.
 * Selecting a pointer later starts an edit that makes its point the target start, and the next
 * validation marks the other pointer as the end. Reset detaches the drag-point handlers and
 * unregisters. Drag events are only forwarded while an edit is active.
 */
using System;
using System.Linq;
using UnityEngine;
using Zenject;
using UnityEngine.EventSystems;

namespace VALROVIA.NumberLine.Strategy
{
    public class StrategyTargetModeController : Cancelable, INumberLineUpdatedRequester
    {
        [Inject]
        private INumberLine numberLine;

        [Inject]
        private StrategyManager strategyManager;

        [SerializeField]
        private StrategyDragPoint dragPoint;

        [SerializeField]
        private StrategyTargetPointer pointer0;

        [SerializeField]
        private StrategyTargetPointer pointer1;

        [SerializeField]
        private LineRenderer line;

        /// <summary>
        /// The pointer chosen as the new start. Non-null while an edit is under way.
        /// </summary>
        private StrategyTargetPointer startTargetPointer;

        public event Action<NumberLinePoint> onTargetPointDragBegin;

        public event Action<PointerEventData> onTargetPointDrag;

        public event Action<PointerEventData> onTargetPointDragEnd;

        private bool isDragging;

        private bool isShown;

        void Start()
        {
        }

        void OnDestroy()
        {
            strategyManager.onStrategyModeChange -= StrategyModeChange;
            strategyManager.onStrategyUpdated -= OnCurrentStrategyUpdated;
            pointer0.onSelected -= TargetPointSelected;
            pointer1.onSelected -= TargetPointSelected;
            Reset();
        }

        private void TargetPointSelected(StrategyTargetPointer pointer)
        {
            // Any selection is ignored while an edit is under way.
            if (startTargetPointer != null || startTargetPointer == pointer) return;

            cancelableManager.AddCancelable(this);

            isDragging = true;
            startTargetPointer = pointer;

            strategyManager.SetTargetStartPoint(startTargetPointer.CurrentPoint);
            // The edit ends on the next validation, which marks the other pointer as the end.
            dragPoint.onClickValidate += DragPointValidateSetTargetStartEndPoint;

            if (onTargetPointDragBegin != null) onTargetPointDragBegin.Invoke(startTargetPointer.CurrentPoint);
        }

        /// <summary>
        /// Drag and drag-end are forwarded only during an edit, and drag-end clears the flag, so
        /// each edit forwards a single end.
        /// </summary>
        private void PointerDrag(PointerEventData eventData)
        {
            if (isDragging)
            {
                if (onTargetPointDrag != null) onTargetPointDrag(eventData);
            }
        }

        private void PointerDragEnd(PointerEventData eventData)
        {
            if (isDragging)
            {
                if (onTargetPointDragEnd != null) onTargetPointDragEnd(eventData);
                isDragging = false;
            }
        }

        /// <summary>
        /// Init and Reset run only when visibility actually changes, not on repeated events for the
        /// same mode.
        /// </summary>
        void StrategyModeChange(StrategyMode mode)
        {
            bool isTargetMode = (mode == StrategyMode.Target);
            if (isShown == isTargetMode) return;
            Show(isTargetMode);
            if (isShown)
            {
                Init();
            }
            else
            {
                Reset();
            }
        }

        void OnCurrentStrategyUpdated(StrategyData strategy)
        {
            // Called on every strategy update, so a mode set directly on the data still shows or
            // hides the pointers.
            Show(strategy.mode == StrategyMode.Target);

            //Target pointers are interactable when the mode is on, both target points are set and fewer than two points exist
            bool displayTargetPointer = isShown && !strategy.TargetModePoints.Contains(null) && strategy.Points.Count < 2;
            pointer0.SetInteractable(displayTargetPointer);
            pointer1.SetInteractable(displayTargetPointer);
        }

        void Show(bool show)
        {
            if (isShown == show) return;

            isShown = show;
            pointer0.Show(isShown);
            pointer1.Show(isShown);
            line.enabled = isShown;
        }

        /// <summary>
        /// Both pointers start non-interactive. pointer1 has no point, so RefreshPosition makes it
        /// track the drag point.
        /// </summary>
        void Init()
        {
            cancelableManager.AddCancelable(this);

            pointer0.SetInteractable(false);
            pointer1.SetInteractable(false);

            pointer0.SetCurrentPoint(strategyManager.FirstPoint);
            pointer1.SetCurrentPoint(null);

            dragPoint.onPositionUpdate += RefreshPosition;
            dragPoint.onClickValidate += DragPointValidateSetTargetPoint;

            RefreshPosition();
        }

        void RefreshPosition()
        {
            if (!isShown) return;

            Vector3 pos0 = numberLine.GetPointPosition(pointer0.CurrentPoint);
            // Without a point, pointer1 follows the drag point's transform.
            Vector3 pos1 = pointer1.CurrentPoint == null ? dragPoint.transform.position : numberLine.GetPointPosition(pointer1.CurrentPoint);
            // Pointers sit at y = 0 under their points, and the line joins the points' own
            // positions at z = -1.
            pointer0.transform.position = new Vector3(pos0.x, 0);
            pointer1.transform.position = new Vector3(pos1.x, 0);
            line.SetPositions(new Vector3[] { new Vector3(pos0.x, pos0.y, -1), new Vector3(pos1.x, pos1.y, -1) });
        }

        /// <summary>
        /// Commits the pair, then Reset detaches the handlers so later drags no longer move
        /// pointer1.
        /// </summary>
        void DragPointValidateSetTargetPoint()
        {
            pointer1.SetCurrentPoint(dragPoint.CurrentPoint);
            strategyManager.SetTargetPoints(pointer0.CurrentPoint, pointer1.CurrentPoint);
            Reset();
        }

        void DragPointValidateSetTargetStartEndPoint()
        {
            (pointer0 != startTargetPointer ? pointer0 : pointer1).SetAsEndPoint();
            Reset();
        }

        /// <summary>
        /// Removing a handler that isn't attached does nothing in C#, so Reset can run from any
        /// state.
        /// </summary>
        public void Reset()
        {
            startTargetPointer = null;
            dragPoint.onPositionUpdate -= RefreshPosition;
            dragPoint.onClickValidate -= DragPointValidateSetTargetPoint;
            dragPoint.onClickValidate -= DragPointValidateSetTargetStartEndPoint;
            cancelableManager.RemoveCancelable(this);
        }

        public void NumberLineUpdated(INumberLine _numberline)
        {
            RefreshPosition();
        }

        /// <summary>
        /// A cancel before any target pair exists returns to Jump mode and hides the pointers.
        /// Otherwise target mode stays and only the current edit stops.
        /// </summary>
        public override void Cancel()
        {
            if (!strategyManager.HasTargetPoints())
            {
                strategyManager.SetStrategyMode(StrategyMode.Jump);
                Show(false);
            }
            Reset();
        }

        /// <summary>
        /// Sorted ascending, so the left x comes first whichever pointer holds it.
        /// </summary>
        public float[] GetXPosList()
        {
            float[] arr = { pointer0.transform.position.x, pointer1.transform.position.x };
            Array.Sort(arr);
            return arr;
        }


    }
}
