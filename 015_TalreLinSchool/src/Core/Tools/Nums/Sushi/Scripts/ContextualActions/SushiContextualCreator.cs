/*
 * Shows one draggable quick-time button next to a clicked sushi and, if the user completes it,
 * runs the drag creator tool's validation. Each click starts a coroutine that adds a
 * SushiCreatorOperation to the shared operations list and removes it only after the whole
 * operation, including validation, has finished. While the button is in Run, the operation moves
 * it beside the sushi every frame and forwards drag positions to the tool. A new click relaunches
 * a running button; drags cancel it, and so do sushi destruction and CancelInteraction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.ContextualActions;
using TalreLin.School.Utilities.QuickTimeButton;
using TalreLin.Zenject;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using System.Linq;
using Cysharp.Threading.Tasks;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.ContextualActions
{
    public class SushiContextualCreator : MonoBehaviour, SushiContextualActionsManager.ISushiClickHandler, SushiContextualActionsManager.ISushiDragHandler, SushiContextualActionsManager.ICancelWhenAnotherInteractionSucceeds, SushiContextualActionsManager.IInteractionController
    {
        /// <summary>
        /// Chooses which side of the sushi the button sits on; UpdatePosition turns this into an
        /// offset built from the sushi's Multiplicand and Multiplier.
        /// </summary>
        public enum ContextualAnchor
        {
            UP, DOWN, RIGHT, LEFT
        }
        
        [Header("Dependencies")]
        [SerializeField]
        private QuickTimeButtonDrag contextualButtonPrefab;
        [SerializeField]
        private Transform contextualButtonContainer;
        [SerializeField]
        private Sprite iconSprite;
        [SerializeField]
        private SushiDragCreatorTool sushiCreatorDragingTool;
        [SerializeField]
        private ContextualAnchor anchor;
            
        private List<ISushiDestructor> sushiDestructors;
        /// <summary>
        /// An entry stays here from StartCreateOperation until its coroutine returns, even after
        /// its button has left the Run state.
        /// </summary>
        private List<SushiCreatorOperation> operations = new List<SushiCreatorOperation>();
        public event SushiContextualActionsManager.InteractionEvent OnInteractionSuccess;

        private void Awake()
        {
            // FindObjectsOfType only sees objects that are active when Awake runs, so destructors
            // created later are not subscribed.
            sushiDestructors = FindObjectsOfType<MonoBehaviour>().OfType<ISushiDestructor>().ToList();
            foreach (var sushiDestructor in sushiDestructors)
            {
                sushiDestructor.OnSushiDestroyed += OnSushiDestroyed;
            }
        }
        
        private void CancelOperationsForOtherSushis(Sushi sushi)
        {
            foreach (var operation in operations)
            {
                // Operations for the clicked sushi itself are left running.
                if (operation.Sushi == sushi) continue;

                operation.Cancel();
            }
        }

        /// <summary>
        /// A button already running for this sushi is relaunched. Otherwise nothing happens while
        /// the sushi still has a listed operation or is tweening. In any other case, buttons for
        /// other sushis are cancelled and a new operation starts.
        /// </summary>
        public void OnSushiClick(Sushi sushi)
        {
            // First try to restart the current operation on the sushi
            var runningOperation = FindRunningOperation(sushi);
            if (runningOperation != null)
            {
                runningOperation.Restart();
                return;
            }
            
            // This catches operations that have left Run but are still listed, for example while
            // CreateSushi waits on Validate.
            if (IsOperating(sushi)) return;
            CancelOperationsForOtherSushis(sushi);
            StartCoroutine(StartCreateOperation(sushi));
        }
        
        public void OnSushiDrag(Sushi sushi)
        {
            var runningOperation = FindRunningOperation(sushi);
            // When no button for this sushi is in Run, the result is null and the drag does
            // nothing.
            runningOperation?.Cancel();
        }

        /// <summary>
        /// Listeners are told first. The tool's sushi is cleared only after its Validate coroutine
        /// has fully finished.
        /// </summary>
        private IEnumerator CreateSushi()
        {
            OnInteractionSuccess?.Invoke(this);
            
            yield return sushiCreatorDragingTool.Validate();
            
            sushiCreatorDragingTool.SetSushi(null);
        }

        private IEnumerator StartCreateOperation(Sushi sushi)
        {
            var alphaButton = Instantiate(contextualButtonPrefab, contextualButtonContainer);
            // The prefab must have a child named "Icon" with an Image; otherwise Find or
            // GetComponent yields null and this line throws.
            alphaButton.transform.Find("Icon").GetComponent<Image>().sprite = iconSprite;

            var operation = new SushiCreatorOperation(sushiCreatorDragingTool, this, sushi, alphaButton);
            operations.Add(operation);
            
            // This corutine make the operation. When the user either clicks or dragging the button, the button ends and so does the courutine
            yield return operation.Operation();

            // Because removal comes after the full Operation coroutine, IsOperating keeps
            // reporting this sushi as busy during validation.
            operations.Remove(operation);
        }

        private bool IsOperating(Sushi sushi)
        {
            foreach (var operation in operations)
            {
                if (operation.Contains(sushi))
                {
                    return true;
                }
            }

            // A sushi whose transform is being moved by a DOTween tween also counts as busy, so
            // clicks on it are ignored.
            return DOTween.IsTweening(sushi.transform);
        }

        private SushiCreatorOperation FindRunningOperation(Sushi sushi)
        {
            foreach (var operation in operations)
            {
                // Only buttons still in Run match, so finished operations are never restarted.
                if(operation.IsAlreadyShowingButton(sushi))
                {
                    return operation;
                }
            }

            return null;
        }

        public void CancelInteraction()
        {
            // Every listed operation is cancelled, including the one for the current sushi, and
            // the tool loses its target.
            operations.ForEach(o => o.Cancel());
            
            sushiCreatorDragingTool.SetSushi(null);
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
        }

        /// <summary>
        /// Ties one sushi to one button. The drag handler is attached in the constructor and
        /// detached either by Cancel or when Operation ends; removing a handler twice with -= is
        /// harmless.
        /// </summary>
        public class SushiCreatorOperation
        {
            private SushiContextualCreator creatorContextual;
            private QuickTimeButtonDrag button;
            private Sushi sushi;
            private SushiDragCreatorTool sushiCreatorDragingTool;

            public Sushi Sushi => sushi;

            public SushiCreatorOperation(SushiDragCreatorTool sushiCreatorDragingTool, SushiContextualCreator creatorContextual, Sushi sushi, QuickTimeButtonDrag button)
            {
                this.sushi = sushi;
                this.creatorContextual = creatorContextual;
                this.button = button;
                this.sushiCreatorDragingTool = sushiCreatorDragingTool;

                button.OnDragEvent += OnDrag;
            }

            public bool Contains(Sushi sushi)
            {
                return this.sushi == sushi;
            }
            
            private void OnDrag(Vector3 position)
            {
                sushiCreatorDragingTool.SetCursorPosition(position);
            }

            public void UpdatePosition()
            {
                button.gameObject.SetActive(true);
                button.transform.position = sushi.transform.position;

                switch (creatorContextual.anchor)
                {
                    case ContextualAnchor.UP:
                        // For example, with Multiplicand 3 and Multiplier 2, UP gives an offset of
                        // (1, 3, 0), DOWN gives (1, -0.5, 0), RIGHT gives (3, 1, 0) and LEFT gives
                        // (-1, 1, 0).
                        button.transform.position += new Vector3(sushi.Multiplicand * 0.5f - 0.5f, sushi.Multiplier + 1, 0);
                        break;
                    case ContextualAnchor.DOWN:
                        button.transform.position += new Vector3(sushi.Multiplicand * 0.5f - 0.5f, -0.5f, 0);
                        break;
                    case ContextualAnchor.RIGHT:
                        button.transform.position += new Vector3(sushi.Multiplicand, sushi.Multiplier * 0.5f, 0);
                        break;
                    case ContextualAnchor.LEFT:
                        button.transform.position += new Vector3(-1, sushi.Multiplier * 0.5f, 0);
                        break;
                }
                
                // The world-space placement can carry the sushi's depth, so z is zeroed in local
                // space to keep the button on its container's plane.
                var position = button.transform.localPosition;
                position.z = 0;
                button.transform.localPosition = position;
            }

            public IEnumerator Operation()
            {
                button.Launch();
                sushiCreatorDragingTool.SetSushi(sushi);

                // The button is polled once per frame and follows the sushi as long as it stays in
                // Run.
                while (button.State == QuickTimeState.Run)
                {
                    UpdatePosition();
                    yield return 0;
                }

                // Any end state other than Success skips creation.
                if (button.State == QuickTimeState.Success)
                {
                    yield return creatorContextual.CreateSushi();
                }

                button.OnDragEvent -= OnDrag;
            }

            public void Restart()
            {
                // This is only reached through IsAlreadyShowingButton, so the button is in Run and
                // the existing Operation loop keeps polling it.
                button.Launch();
            }

            public void Cancel()
            {
                button.Cancel();
                button.OnDragEvent -= OnDrag;
            }

            public bool IsAlreadyShowingButton(Sushi sushi)
            {
                return this.sushi == sushi && button.State == QuickTimeState.Run;
            }
        }
    }
}
