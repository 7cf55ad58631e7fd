/*
 * Offers a slice action on a clicked sushi through a draggable quick-time button and hands the cut
 * to a SushiScissorDraggingTool on success. A click relaunches a running button for the same
 * sushi, is ignored while that sushi has a listed operation or a tween, and otherwise cancels the
 * other sushis' buttons and starts an operation. While the operation runs, the tool holds the
 * sushi and each drag position of the button becomes the tool's cursor. The tool's sushi is
 * cleared after the cut, on CancelInteraction and whenever any sushi is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TalreLin.School.Core.Tools.PlaceValueCube.View;
using TalreLin.School.Utilities;
using UnityEngine;
using UnityEngine.UI;
using QuickTimeButtonDrag = TalreLin.School.Utilities.QuickTimeButton.QuickTimeButtonDrag;
using QuickTimeState = TalreLin.School.Utilities.QuickTimeButton.QuickTimeState;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.ContextualActions
{
    public class SushiContextualSlicer : MonoBehaviour, SushiContextualActionsManager.ISushiClickHandler, SushiContextualActionsManager.ISushiDragHandler, SushiContextualActionsManager.ICancelWhenAnotherInteractionSucceeds, SushiContextualActionsManager.IInteractionController
    {
        [Header("Dependencies")]
        [SerializeField] private QuickTimeButtonDrag contextualButtonPrefab;
        [SerializeField] private Transform contextualButtonContainer;
        [SerializeField] private Sprite iconSprite;
        [SerializeField] private SushiScissorDraggingTool sushiScissorDraggingTool;
        /// <summary>
        /// An operation stays listed from button creation until its coroutine ends, including the
        /// cut.
        /// </summary>
        private List<SushiSlicerOperation> operations = new List<SushiSlicerOperation>();

        private List<ISushiDestructor> sushiDestructors;
        public event SushiContextualActionsManager.InteractionEvent OnInteractionSuccess;

        private void Awake()
        {
            // Only destructors on objects found when Awake runs are subscribed.
            sushiDestructors = FindObjectsOfType<MonoBehaviour>().OfType<ISushiDestructor>().ToList();
            foreach (var sushiDestructor in sushiDestructors)
            {
                sushiDestructor.OnSushiDestroyed += OnSushiDestroyed;
            }
        }
        
        private void CancelOperationsForOtherSushis(Sushi sushi)
        {
            foreach(var o in operations)
            {
                if (o.Sushi != sushi)
                {
                    o.Cancel();
                }
            }
        }

        public void OnSushiClick(Sushi sushi)
        {
            SushiSlicerOperation operation = FindRunningOperation(sushi);
            if (operation != null)
            {
                operation.Restart();
                return;
            }

            if (IsSlicing(sushi))
            {
                return;
            }

            CancelOperationsForOtherSushis(sushi);
            StartCoroutine(StartSliceOperation(sushi));
        }

        public void OnSushiDrag(Sushi sushi)
        {
            SushiSlicerOperation operation = FindRunningOperation(sushi);
            if (operation != null)
            {
                operation.Cancel();
            }
        }

        /// <summary>
        /// Raises OnInteractionSuccess before cutting, waits for the tool's Cut coroutine, then
        /// clears the tool's sushi.
        /// </summary>
        private IEnumerator SliceSushi()
        {
            OnInteractionSuccess?.Invoke(this);
            yield return sushiScissorDraggingTool.Cut();
            sushiScissorDraggingTool.SetSushi(null);
        }

        private IEnumerator StartSliceOperation(Sushi sushi)
        {
            // The prefab needs a child named Icon with an Image, or Find returns null and the next
            // call throws.
            QuickTimeButtonDrag quickTimeButton = Instantiate(contextualButtonPrefab, contextualButtonContainer);
            quickTimeButton.transform.Find("Icon").GetComponent<Image>().sprite = iconSprite;
            
            SushiSlicerOperation operation = new SushiSlicerOperation(sushiScissorDraggingTool, this, sushi, quickTimeButton);
            operations.Add(operation);
            yield return operation.Operation();
            operations.Remove(operation);
        }

        private bool IsSlicing(Sushi sushi)
        {
            foreach (var o in operations)
            {
                if (o.Contains(sushi))
                {
                    return true;
                }
            }

            // A sushi that is still tweening cannot start a slice.
            return DOTween.IsTweening(sushi.transform);
        }

        private SushiSlicerOperation FindRunningOperation(Sushi sushi)
        {
            foreach (var o in operations)
            {
                // Only a button still in Run state counts.
                if (o.IsAlreadyShowingButton(sushi))
                {
                    return o;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Attaches to the button's drag event when constructed and detaches both on Cancel and at
        /// the end of Operation, so either path releases it.
        /// </summary>
        public class SushiSlicerOperation
        {
            private SushiContextualSlicer slicer;
            private QuickTimeButtonDrag button;
            private Sushi sushi;
            public Sushi Sushi => sushi;
            private SushiScissorDraggingTool _sushiScissorDraggingTool;

            public SushiSlicerOperation(SushiScissorDraggingTool sushiScissorDraggingTool, SushiContextualSlicer slicer, Sushi sushi, QuickTimeButtonDrag button)
            {
                this.sushi = sushi;
                this.slicer = slicer;
                this.button = button;
                _sushiScissorDraggingTool = sushiScissorDraggingTool;
                button.OnDragEvent += OnDrag;
            }

            public bool Contains(Sushi sushi)
            {
                return this.sushi == sushi;
            }

            private void OnDrag(Vector3 position)
            {
                _sushiScissorDraggingTool.SetCursor(position);
            }

            public void UpdatePosition()
            {
                button.gameObject.SetActive(true);
                button.transform.position = sushi.transform.position;
                // The button sits one unit left of the sushi and Multiplier + 0.5 above it
                // whatever the orientation. Example: Multiplier 3 gives (-1, 3.5). Local z is then
                // forced to 0.
                Vector3 pos = new Vector3(-1, sushi.Multiplier + .5f, 0f);

                button.transform.position += new Vector3(pos.x, pos.y);
                
                Vector3 p = button.transform.localPosition;
                p.z = 0f;
                button.transform.localPosition = p;
            }

            public IEnumerator Operation()
            {
                button.Launch();
                // The tool receives the sushi as soon as the button launches, so drags during the
                // run move its cursor.
                _sushiScissorDraggingTool.SetSushi(sushi);
                while (button.State == QuickTimeState.Run)
                {
                    UpdatePosition();
                    yield return null;
                }
                
                if (button.State == QuickTimeState.Success)
                {
                    // The cut runs inside this coroutine, so the operation stays listed, and
                    // IsSlicing stays true, until the cut finishes.
                    yield return slicer.SliceSushi();
                }

                button.OnDragEvent -= OnDrag;
            }

            public void Restart()
            {
                button.Launch();
            }

            public void Cancel()
            {
                button.Cancel();
                // Removing a handler that is no longer attached, after Operation has already
                // detached it, leaves the event unchanged.
                button.OnDragEvent -= OnDrag;
            }
            
            public bool IsAlreadyShowingButton(Sushi sushi)
            {
                return this.sushi == sushi && button.State == QuickTimeState.Run;
            }
        }
        
        public void CancelInteraction()
        {
            // Cancels every listed button, for any sushi, and takes the sushi away from the
            // scissor tool.
            operations.ForEach(o => o.Cancel());
            sushiScissorDraggingTool.SetSushi(null);
        }

        private void OnSushiDestroyed(Sushi sushi)
        {
            foreach (var operation in operations)
            {
                if (operation.Contains(sushi))
                {
                    operation.Cancel();
                }
            }
            // Cancels all remaining operations too, so destroying any sushi ends every slice in
            // progress and clears the tool.
            CancelInteraction();
        }
    }
}
