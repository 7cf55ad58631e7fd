/*
 * Shows timed buttons next to a clicked sushi and, when one ends in the Success state, changes how
 * that sushi is grouped, with an animation. A click starts a coroutine that creates one or two
 * operations. Each operation pairs a QuickTimeButton with the sushi, moves the button along with
 * the sushi every frame, and calls ChangeGrouping on success. A single button flips the sushi's
 * orientation behind a shrinking clone. Two buttons, used for DOTS and APPLE displayers, play a
 * belt animation on a clone that ends by switching the original to the MULT displayer. The shared
 * operations list ties clicks, drags, destruction and outside cancellation to the live buttons.
 */
using DG.Tweening;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer;
using TalreLin.School.Core.Tools.PlaceValueCube.View;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.ContextualActions
{
    public class SushiContextualGroupingChanger : MonoBehaviour, SushiContextualActionsManager.ISushiClickHandler, SushiContextualActionsManager.ISushiDragHandler, SushiContextualActionsManager.ICancelWhenAnotherInteractionSucceeds, SushiContextualActionsManager.IInteractionController
    {
        [Header("Dependencies")]
        [SerializeField] private QuickTimeButton contextualButtonPrefab = default;
        [SerializeField] private Transform contextualButtonContainer = default;
        [SerializeField] private AudioClip rotateAudioClip = default;
        [SerializeField] private Sprite iconSprite = default;
        /// <summary>
        /// Besides timing the quick-scale tween, UpdatePosition reuses this value as a 0.35-unit
        /// spacing distance for the two-button layout.
        /// </summary>
        private const float RotateAnimationDuration = .35f;
        private const float BeltAppearsTweenDuration = 1f;

        /// <summary>
        /// Holds the operations of every StartGroupingChangeOperation coroutine that has not
        /// finished. Cancelled operations stay here until their coroutine removes them, so the list
        /// can include buttons that are no longer running.
        /// </summary>
        private List<SushiGroupingChangeOperation> operations = new List<SushiGroupingChangeOperation>();

        /// <summary>
        /// Found once in Awake, so OnDestroy unsubscribes exactly this set; destructors that appear
        /// later are never subscribed.
        /// </summary>
        private List<ISushiDestructor> sushiDestructors;

        public event SushiContextualActionsManager.InteractionEvent OnInteractionSuccess;

        private void Awake()
        {
            sushiDestructors = FindObjectsOfType<MonoBehaviour>().OfType<ISushiDestructor>().ToList();
            foreach (var sushiDestructor in sushiDestructors)
            {
                sushiDestructor.OnSushiDestroyed += OnSushiDestroyed;
            }
        }

        public void OnSushiClick(Sushi sushi)
        {
            // A click on a sushi whose buttons are still running relaunches those buttons instead
            // of creating new ones.
            var operationsForCurrentSushi = FindRunningOperations(sushi);
            if(operationsForCurrentSushi.Length > 0)
            {
                foreach (var operation in operationsForCurrentSushi)
                {
                    operation.Restart();
                }
                return;
            }

            // Checks list membership regardless of button state, so an operation that has stopped
            // but has not yet been removed blocks a new start for that sushi.
            if (!IsChangingGrouping(sushi))
            {
                CancelOperationsForOtherSushis(sushi);
                StartCoroutine(StartGroupingChangeOperation(sushi));
            }
        }

        private void CancelOperationsForOtherSushis(Sushi sushi)
        {
            // Operations on the clicked sushi are left running; spacing is reset for the clicked
            // sushi and for each sushi whose operation is cancelled, but only if the list is
            // non-empty.
            foreach (var operation in operations)
            {
                ToggleDimensionsTextSpacing(sushi, false);
                if (operation.Sushi != sushi)
                {
                    ToggleDimensionsTextSpacing(operation.Sushi, false);
                    operation.Cancel();
                }
            }
        }

        public void OnSushiDrag(Sushi sushi)
        {
            // Dragging only cancels running buttons and never starts new ones.
            var operationsForCurrentSushi = FindRunningOperations(sushi);
            if (operationsForCurrentSushi.Length > 0)
            {
                foreach (var operation in operationsForCurrentSushi)
                {
                    ToggleDimensionsTextSpacing(operation.Sushi, false);
                    operation.Cancel();
                }
            }
        }

        public void OnSushiDestroyed(Sushi sushi)
        {
            // Spacing on the destroyed sushi is reset inside the loop, so it is reset only when at
            // least one operation exists.
            foreach (var operation in operations)
            {
                if(operation.Contains(sushi))
                {
                    operation.Cancel();
                }
                ToggleDimensionsTextSpacing(sushi, false);
            }
        }

        private IEnumerator StartGroupingChangeOperation(Sushi sushi)
        {
            // One button normally; DOTS and APPLE displayers get two, and their dimension texts
            // switch to the spacing that leaves room for the buttons.
            var amountOfButtons = 1;
            var displayerManager = sushi.GetComponentInChildren<SushiDisplayerManager>();
            if (displayerManager.CurrentDisplayer.DisplayerType == SushiDisplayerType.DOTS || displayerManager.CurrentDisplayer.DisplayerType == SushiDisplayerType.APPLE)
            {
                amountOfButtons = 2;
                ToggleDimensionsTextSpacing(sushi, true);
            }

            var operationsForCurrentSushi = new List<SushiGroupingChangeOperation>();
            Coroutine lastCoroutine = null;
            for (int buttonIndex = 0; buttonIndex < amountOfButtons; buttonIndex++)
            {
                var contextualActionInstance = Instantiate(contextualButtonPrefab, contextualButtonContainer);
                contextualActionInstance.transform.Find("Icon").GetComponent<Image>().sprite = iconSprite;
                // The button at index 0 is the top button, and the single-button flag is set only
                // when there is exactly one button.
                var operation = new SushiGroupingChangeOperation(this, sushi, contextualActionInstance, amountOfButtons == 1, buttonIndex == 0);
                operationsForCurrentSushi.Add(operation);
                operations.Add(operation);

                // Each button runs its own coroutine, but only the last one is awaited. With two
                // buttons, success on the top one makes ChangeGrouping cancel the bottom one, so
                // the awaited coroutine still ends.
                lastCoroutine = StartCoroutine(operation.Operation());
            }

            yield return lastCoroutine;

            // Cleanup runs only after the awaited coroutine finishes, which is why stopped
            // operations can linger in the list until then.
            foreach (var operationToRemove in operationsForCurrentSushi)
            {
                operations.Remove(operationToRemove);
            }

            ToggleDimensionsTextSpacing(sushi, false);
        }

        private bool IsChangingGrouping(Sushi sushi)
        {
            foreach (var operation in operations)
            {
                if (operation.Contains(sushi))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns only the operations whose button is still in the Run state, unlike
        /// IsChangingGrouping, which ignores state.
        /// </summary>
        private SushiGroupingChangeOperation[] FindRunningOperations(Sushi sushi)
        {
            return operations.Where(x => x.IsAlreadyShowingButton(sushi)).ToArray();
        }

        /// <summary>
        /// A collider-less clone covers the old layout while ChangeGrouping flips the original at
        /// once. The clone collapses to zero on one axis with Ease.InBack, slides toward the centre
        /// and is destroyed when done. Example: a vertical sushi with Multiplicand 4 moves by 4/2 -
        /// 0.5 = 1.5 along X over 0.35 s.
        /// </summary>
        private void AnimateGroupingChangeQuickScale(Sushi sushi)
        {
            var sushiClone = Instantiate(sushi);
            
            foreach (var collider in sushiClone.GetComponentsInChildren<Collider>())
            {
                collider.enabled = false;
            }

            var duration = RotateAnimationDuration;
            if (sushi.IsVertical)
            {               
                sushiClone.transform.DOScaleX(0f, duration).SetEase(Ease.InBack).OnComplete(() =>
                {
                    Destroy(sushiClone.gameObject);
                });
                sushiClone.transform.DOMoveX(sushiClone.transform.position.x + (sushi.Multiplicand / 2f - 0.5f), duration).SetEase(Ease.InBack);
            }
            else
            {
                sushiClone.transform.DOScaleY(0f, duration).SetEase(Ease.InBack).OnComplete(() =>
                {
                    Destroy(sushiClone.gameObject);
                });
                sushiClone.transform.DOMoveY(sushiClone.transform.position.y + sushi.Multiplicand / 2f, duration).SetEase(Ease.InBack);
            }
        }

        public void ChangeGrouping(Sushi sushi, bool singleButton, bool isTopButton)
        {
            // Raises the success event with this component as the source before any change is
            // applied.
            if (OnInteractionSuccess != null)
            {
                OnInteractionSuccess(this);
            }

            SoundMgr.PlaySoundOnCam(rotateAudioClip, 0.4f, false);

            if (singleButton)
            {
                AnimateGroupingChangeQuickScale(sushi);
                // Orientation is flipped first, and then the unchanged Multiplicand and Multiplier
                // are sent back through SetValues.
                sushi.SetIsVertical(!sushi.IsVertical);  
                sushi.SetValues(sushi.Multiplicand, sushi.Multiplier);
            }
            else
            {
                AnimateGroupingChangeBeltAppearing(sushi, isTopButton);
            }

            // Only one button of a pair may win: every listed operation whose top-button flag
            // differs from the winner's is cancelled, which ends the other button's loop.
            if(!singleButton)
            {
                foreach(var operation in operations)
                {
                    if(operation.IsTopButton != isTopButton)
                    {
                        operation.Cancel();
                    }
                }

                ToggleDimensionsTextSpacing(sushi, false);
            }
        }

        private void ToggleDimensionsTextSpacing(Sushi sushi, bool enabled)
        {
            foreach (var dimensionsText in sushi.GetComponentsInChildren<SushiBlockDisplayerDimensionsText>())
            {
                dimensionsText.GroupingChangeButtonsVisible = enabled;
            }
        }

        /// <summary>
        /// isTopButton arrives here as verticalChange. The original's drag colliders stay off until
        /// AnimationComplete turns them back on. The clone draws one sorting order above the
        /// original, has its colliders disabled, and is switched to MULT before its rotation is
        /// read.
        /// </summary>
        private void AnimateGroupingChangeBeltAppearing(Sushi sushi, bool verticalChange)
        {
            ToggleDragColliders(sushi, false);

            var sushiClone = Instantiate(sushi);
            sushiClone.SortingGroup.sortingOrder = sushi.SortingGroup.sortingOrder + 1;
            foreach (var collider in sushiClone.GetComponentsInChildren<Collider>())
            {
                collider.enabled = false;
            }
            var displayerManager = sushiClone.GetComponentInChildren<SushiDisplayerManager>();
            displayerManager.SetDisplayer(SushiDisplayerType.MULT);
            var multDisplayer = displayerManager.GetComponentInChildren<MultDisplayer>(true);

            // Case table: with rotation z 0, the top button transposes the clone and grows it
            // along Y, and the bottom button grows it along X without transposing. With any other
            // rotation, the top button grows along Y without transposing, and the bottom button
            // transposes and grows along X. The transposed flag is carried to AnimationComplete.
            if (Mathf.RoundToInt(displayerManager.transform.localEulerAngles.z) == 0)
            {
                if (verticalChange)
                {
                    Transpose(sushiClone, sushi);
                    HideBodyAndHead(multDisplayer);
                    ScaleBeltY(sushiClone, sushi, multDisplayer, true);
                }
                else
                {
                    HideBodyAndHead(multDisplayer);
                    ScaleBeltX(sushiClone, sushi, multDisplayer, false);
                }
            }
            else
            {
                if (verticalChange)
                {                    
                    HideBodyAndHead(multDisplayer);
                    ScaleBeltY(sushiClone, sushi, multDisplayer, false);
                }
                else
                {
                    Transpose(sushiClone, sushi);
                    HideBodyAndHead(multDisplayer);
                    ScaleBeltX(sushiClone, sushi, multDisplayer, true);
                }
            }
        }

        private void ScaleBeltX(Sushi sushiClone, Sushi originalSushi, MultDisplayer multDisplayer, bool cloneWasTransposed)
        {
            // The clone starts at zero width, grows to full width over one second, and then hands
            // over to the body animation.
            sushiClone.transform.localScale = new Vector3(0, 1, 1);
            sushiClone.transform.DOScaleX(1, BeltAppearsTweenDuration).SetEase(Ease.OutQuad).OnComplete(() =>
            {
                AnimateBodyAppearing(sushiClone, originalSushi, multDisplayer, cloneWasTransposed);
            });
        }

        private void ScaleBeltY(Sushi sushiClone, Sushi originalSushi, MultDisplayer multDisplayer, bool cloneWasTransposed)
        {
            // The start height comes from the original: Multiplier when it is vertical,
            // Multiplicand otherwise. Example: a horizontal sushi with Multiplicand 5 starts its
            // clone 5 units up with zero height, then slides down to the original's Y while
            // growing, so the belt unrolls downward.
            var yHeight = originalSushi.IsVertical ? originalSushi.Multiplier : originalSushi.Multiplicand;
            sushiClone.transform.position = originalSushi.transform.position + Vector3.up * yHeight;
            sushiClone.transform.localScale = new Vector3(1, 0, 1);
            sushiClone.transform.DOMoveY(originalSushi.transform.position.y, BeltAppearsTweenDuration).SetEase(Ease.OutQuad);
            sushiClone.transform.DOScaleY(1, BeltAppearsTweenDuration).SetEase(Ease.OutQuad).OnComplete(() =>
            {
                AnimateBodyAppearing(sushiClone, originalSushi, multDisplayer, cloneWasTransposed);
            });
        }

        private void HideBodyAndHead(MultDisplayer multDisplayer)
        {
            multDisplayer.Body.SetActive(false);
            // The head is parented under the now inactive body, so it stays hidden and follows the
            // body's scale and movement. AnimationComplete moves it back to the body's parent.
            multDisplayer.Head.transform.SetParent(multDisplayer.Body.transform);
        }

        private void Transpose(Sushi sushiToTranspose, Sushi originalSushi)
        {
            // Sets orientation opposite to originalSushi and copies its values. AnimationComplete
            // passes the same sushi twice, which flips that sushi in place.
            sushiToTranspose.SetIsVertical(!originalSushi.IsVertical);
            sushiToTranspose.SetValues(originalSushi.Multiplicand, originalSushi.Multiplier);
        }

        private void AnimateBodyAppearing(Sushi sushiClone, Sushi originalSushi, MultDisplayer multDisplayer, bool cloneWasTransposed)
        {
            var duration = 0.3f;
            // The body starts flat and offset upward by half the original's length, then grows and
            // slides to local Y 0 over 0.3 s. It is activated only after both tweens are set up.
            // Example: not transposed with Multiplier 4 gives a start at Y 2.
            multDisplayer.Body.transform.localScale = new Vector3(1, 0, 1);
            multDisplayer.Body.transform.DOScaleY(1, duration).SetEase(Ease.OutQuad).OnComplete(() =>
            {
                AnimationComplete(sushiClone, originalSushi, multDisplayer, cloneWasTransposed);
            });
            if (cloneWasTransposed)
            {
                multDisplayer.Body.transform.localPosition = new Vector3(0, originalSushi.Multiplicand / 2f, 0);
            }
            else
            {
                multDisplayer.Body.transform.localPosition = new Vector3(0, originalSushi.Multiplier / 2f, 0);
            }
            multDisplayer.Body.transform.DOLocalMoveY(0f, duration).SetEase(Ease.OutQuad);
            multDisplayer.Body.SetActive(true);
        }

        private void AnimationComplete(Sushi sushiClone, Sushi originalSushi, MultDisplayer multDisplayer, bool cloneWasTransposed)
        {
            // Order of teardown: the head is returned before the clone is destroyed, then the
            // original takes the MULT displayer. The original is transposed only if the clone was,
            // and its drag colliders are re-enabled last.
            multDisplayer.Head.transform.SetParent(multDisplayer.Body.transform.parent);
            Destroy(sushiClone.gameObject);
            originalSushi.GetComponentInChildren<SushiDisplayerManager>().SetDisplayer(SushiDisplayerType.MULT);
            if (cloneWasTransposed)
            {
                Transpose(originalSushi, originalSushi);
            }
            ToggleDragColliders(originalSushi, true);
        }

        private void ToggleDragColliders(Sushi sushi, bool value)
        {
            // Only BoxColliders under the DraggableSushi child are toggled; other colliders are
            // left unchanged.
            var draggable = sushi.GetComponentInChildren<DraggableSushi>();
            foreach (var collider in draggable.GetComponentsInChildren<BoxCollider>())
            {
                collider.enabled = value;
            }
        }

        /// <summary>
        /// Cancels every listed operation, including ones already stopped, but does not reset
        /// dimension text spacing.
        /// </summary>
        public void CancelInteraction()
        {
            foreach (var operation in operations)
            {
                operation.Cancel();
            }
        }

        private void OnDestroy()
        {
            foreach (var sushiDestructor in sushiDestructors)
            {
                sushiDestructor.OnSushiDestroyed -= OnSushiDestroyed;
            }
        }

        /// <summary>
        /// Binds one button to one sushi. The button's state decides whether the operation is still
        /// running and whether the grouping change fires.
        /// </summary>
        private class SushiGroupingChangeOperation
        {
            private SushiContextualGroupingChanger groupingChanger;
            private QuickTimeButton button;

            public Sushi Sushi => sushi;
            public bool IsSingleButton => isSingleButton;
            public bool IsTopButton => isTopButton;

            private Sushi sushi;            
            private bool isSingleButton;
            private bool isTopButton;

            public SushiGroupingChangeOperation(SushiContextualGroupingChanger groupingChanger, Sushi sushi, QuickTimeButton button, bool isSingleButton, bool isTopButton)
            {
                this.sushi = sushi;
                this.groupingChanger = groupingChanger;
                this.button = button;
                this.isSingleButton = isSingleButton;
                this.isTopButton = isTopButton;
            }

            public void Cancel()
            {
                button.Cancel();
            }

            /// <summary>
            /// Places the button at the sushi's position plus an offset chosen by layout. Example:
            /// single button, vertical, Multiplicand 3 and Multiplier 4 gives (1, 4.9). Two
            /// buttons, horizontal, top button with Multiplier 4 and Multiplicand 3 gives (1.5, 2.5
            /// + 0.35 = 2.85).
            /// </summary>
            public void UpdatePosition()
            {
                button.gameObject.SetActive(true);
                button.transform.position = sushi.transform.position;
                Vector3 offsetToCenter;
                if(isSingleButton)
                {
                    if (sushi.IsVertical)
                    {
                        offsetToCenter = new Vector3(sushi.Multiplicand / 2f - 0.5f, sushi.Multiplier + 0.9f, 0); 
                    }
                    else
                    {
                        offsetToCenter = new Vector3(-1.3f, sushi.Multiplicand / 2f, 0);
                    }
                }
                else
                {
                    var offset = RotateAnimationDuration;
                    if (sushi.IsVertical)
                    {
                        if(isTopButton)
                        {
                            offsetToCenter = new Vector3(sushi.Multiplicand / 2f - 0.5f, sushi.Multiplier - 0.5f + offset, 0);
                        }
                        else
                        {
                            offsetToCenter = new Vector3(-offset, sushi.Multiplier / 2f, 0);
                        }
                    }
                    else
                    {
                        if (isTopButton)
                        {
                            offsetToCenter = new Vector3(sushi.Multiplier / 2f - 0.5f, sushi.Multiplicand - 0.5f + offset, 0);
                        }
                        else
                        {
                            offsetToCenter = new Vector3(-offset, sushi.Multiplicand / 2f, 0);
                        }
                    }
                }
                button.transform.position += offsetToCenter;
                // Local Z is zeroed after moving in world space, keeping the button in its
                // container's plane whatever the sushi's depth.
                var position = button.transform.localPosition;
                position.z = 0;
                button.transform.localPosition = position;
            }

            /// <summary>
            /// Only relaunches the button; the existing Operation coroutine keeps polling it, so no
            /// second coroutine is started.
            /// </summary>
            public void Restart()
            {
                button.Launch();
            }

            /// <summary>
            /// Polls once per frame while the state is Run. Only Success triggers ChangeGrouping,
            /// and any other end state finishes the coroutine without a change.
            /// </summary>
            public IEnumerator Operation()
            {
                button.Launch();
                while (button.State == TalreLin.School.Utilities.QuickTimeButton.QuickTimeState.Run)
                {
                    UpdatePosition();
                    yield return 0;
                }
                if (button.State == TalreLin.School.Utilities.QuickTimeButton.QuickTimeState.Success)
                {
                    groupingChanger.ChangeGrouping(sushi, isSingleButton, isTopButton);
                }
            }

            public bool Contains(Sushi sushi)
            {
                return this.sushi == sushi;
            }

            public bool IsAlreadyShowingButton(Sushi sushi)
            {
                return this.sushi == sushi && button.State == TalreLin.School.Utilities.QuickTimeButton.QuickTimeState.Run;
            }
        }
    }
}
