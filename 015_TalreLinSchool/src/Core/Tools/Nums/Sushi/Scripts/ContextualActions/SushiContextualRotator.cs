/*
 * Offers a rotate action on a clicked sushi through a quick-time button and gives the sushi a
 * quarter turn between vertical and horizontal when the button succeeds. A click either relaunches
 * the button already running for that sushi or, when the sushi has no operation and no tween,
 * cancels the other sushis' buttons and starts a coroutine. That coroutine creates a button, keeps
 * it listed while it runs and rotates on success. Drags, destruction reported by the destructors
 * found in Awake, and CancelInteraction all cancel buttons. The turn is animated, then undone on
 * the transform and recorded through the sushi's vertical flag.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TalreLin.School.Core.Tools.PlaceValueCube.View;
using TalreLin.School.Utilities;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using QuickTimeButton = TalreLin.School.Core.Tools.PlaceValueCube.View.QuickTimeButton;
using QuickTimeState = TalreLin.School.Utilities.QuickTimeButton.QuickTimeState;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.ContextualActions
{
    public class SushiContextualRotator : MonoBehaviour, SushiContextualActionsManager.ISushiClickHandler, SushiContextualActionsManager.ISushiDragHandler, SushiContextualActionsManager.ICancelWhenAnotherInteractionSucceeds, SushiContextualActionsManager.IInteractionController
    {
        [Header("Dependencies")]
        [SerializeField] private QuickTimeButton contextualButtonPrefab;
        [SerializeField] private Transform contextualButtonContainer;
        [SerializeField] private AudioClip rotateAudioClip;
        [SerializeField] private Sprite iconSprite;
        /// <summary>
        /// Both the move tween and the rotate tween use this duration, so they end together.
        /// </summary>
        private const float RotateAnimationDuration = .35f;
        
        /// <summary>
        /// An operation is added when its button is created and removed when its coroutine ends,
        /// whatever the button's end state.
        /// </summary>
        private List<SushiRotateOperation> operations = new List<SushiRotateOperation>();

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
        
        public void OnSushiClick(Sushi sushi)
        {
            // A second click while the button runs restarts that button instead of creating
            // another.
            SushiRotateOperation operation = FindRunningOperation(sushi);
            if (operation != null)
            {
                operation.Restart();
                return;
            }

            // Also blocks a sushi whose operation has left Run state but is still listed, or whose
            // transform is still tweening.
            if (IsRotating(sushi))
            {
                return;
            }

            // A click on a new sushi moves the offer to it by cancelling the buttons of all other
            // sushis.
            CancelOperationsForOtherSushis(sushi);
            StartCoroutine(StartRotateOperation(sushi));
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

        /// <summary>
        /// Only a button still in Run state is cancelled, so a turn that is already animating
        /// continues.
        /// </summary>
        public void OnSushiDrag(Sushi sushi)
        {
            SushiRotateOperation operation = FindRunningOperation(sushi);
            if (operation != null)
            {
                operation.Cancel();
            }
        }

        public void OnSushiDestroyed(Sushi sushi)
        {
            foreach (var operation in operations)
            {
                if (operation.Contains(sushi))
                {
                    operation.Cancel();
                }
            }
        }

        private IEnumerator StartRotateOperation(Sushi sushi)
        {
            // The prefab needs a child named Icon with an Image, or Find returns null and the next
            // call throws.
            QuickTimeButton quickTimeButton = Instantiate(contextualButtonPrefab, contextualButtonContainer);
            quickTimeButton.transform.Find("Icon").GetComponent<Image>().sprite = iconSprite;
            
            SushiRotateOperation operation = new SushiRotateOperation(this, sushi, quickTimeButton);
            operations.Add(operation);
            yield return operation.Operation();
            operations.Remove(operation);
        }

        private bool IsRotating(Sushi sushi)
        {
            foreach (var o in operations)
            {
                if (o.Contains(sushi))
                {
                    return true;
                }
            }

            // The rotate tweens keep this true until they finish, so clicks during a turn are
            // ignored.
            return DOTween.IsTweening(sushi.transform);
        }

        /// <summary>
        /// Matches only an operation whose button is still in Run state, so cancelled or finished
        /// operations that are still listed are skipped.
        /// </summary>
        private SushiRotateOperation FindRunningOperation(Sushi sushi)
        {
            foreach (var o in operations)
            {
                if (o.IsAlreadyShowingButton(sushi))
                {
                    return o;
                }
            }
            return null;
        }
        
        private void ToggleDragColliders(Sushi sushi, bool value)
        {
            // The sushi must have a DraggableSushi below it. Every BoxCollider under that
            // component is switched, so the sushi cannot be grabbed mid-turn.
            BoxCollider[] colliders = sushi.GetComponentInChildren<DraggableSushi>().GetComponentsInChildren<BoxCollider>();
            foreach (BoxCollider boxCollider in colliders)
            {
                boxCollider.enabled = value;
            }
        }

        private void RotateSushi(Sushi sushi)
        {
            OnInteractionSuccess?.Invoke(this);
            SoundMgr.PlaySoundOnCam(rotateAudioClip, 0.4f);

            Vector3 positionBeforeRotation = sushi.transform.position;
            ToggleDragColliders(sushi, false);
            // Example: a vertical sushi at (2, 3, 0) with Multiplicand 4 moves toward (1.5, 6.5,
            // 0) while turning -90 degrees. A horizontal one moves toward (x + Multiplicand - 0.5,
            // y + 0.5) while turning +90 degrees.
            if (sushi.IsVertical)
            {
                sushi.transform.DOMove(new Vector3(positionBeforeRotation.x - .5f, positionBeforeRotation.y + sushi.Multiplicand - .5f, positionBeforeRotation.z), RotateAnimationDuration).SetEase(Ease.OutBounce);
                sushi.transform.DORotate(new Vector3(0f, 0f, -90f), RotateAnimationDuration).OnComplete(() =>
                {
                    OnRotationComplete(sushi, positionBeforeRotation);
                }).SetEase(Ease.OutBounce);
            }
            else
            {
                sushi.transform.DOMove(new Vector3(positionBeforeRotation.x + sushi.Multiplicand - .5f, positionBeforeRotation.y + .5f, positionBeforeRotation.z), RotateAnimationDuration).SetEase(Ease.OutBounce);
                sushi.transform.DORotate(new Vector3(0f, 0f, 90f), RotateAnimationDuration).OnComplete(() =>
                {
                    OnRotationComplete(sushi, positionBeforeRotation);
                }).SetEase(Ease.OutBounce);
            }
        }
        
        /// <summary>
        /// The tweened pose is discarded: rotation returns to identity and position to its start.
        /// The new orientation is carried by SetIsVertical, and dragging is re-enabled only after
        /// that.
        /// </summary>
        private void OnRotationComplete(Sushi sushi, Vector3 positionBeforeRotation)
        {
            sushi.transform.localRotation = Quaternion.identity;
            sushi.transform.position = positionBeforeRotation;
            sushi.SetIsVertical(!sushi.IsVertical);
            ToggleDragColliders(sushi, true);
        }
        
        /// <summary>
        /// Ties one sushi to its quick-time button. The owning rotator runs Operation as a
        /// coroutine and calls back into RotateSushi.
        /// </summary>
        private class SushiRotateOperation
        {
            private SushiContextualRotator rotator;
            private QuickTimeButton button;
            private Sushi sushi;
            public Sushi Sushi => sushi;

            public SushiRotateOperation(SushiContextualRotator rotator, Sushi sushi, QuickTimeButton button)
            {
                this.sushi = sushi;
                this.rotator = rotator;
                this.button = button;
            }

            public void Cancel()
            {
                button.Cancel();
            }

            /// <summary>
            /// Follows the sushi with an offset built from Multiplicand and Multiplier, with each
            /// component at least 1.5, and a vertical sushi uses half the y. Example: vertical,
            /// Multiplicand 3, Multiplier 4 gives (2.5, 4), then (2.5, 2). Local z is forced to 0.
            /// </summary>
            public void UpdatePosition()
            {
                button.gameObject.SetActive(true);
                button.transform.position = sushi.transform.position;
                Vector3 pos;
                if (sushi.IsVertical)
                {
                    pos = new Vector3(sushi.Multiplicand - 0.5f, sushi.Multiplier, 0f);
                }
                else
                {
                    pos = new Vector3(sushi.Multiplier - 0.5f, sushi.Multiplicand, 0f);
                }
                    
                pos.x = Mathf.Max(1.5f, pos.x);
                pos.y = Mathf.Max(1.5f, pos.y);
                    
                button.transform.position += new Vector3(pos.x, sushi.IsVertical ? pos.y / 2 : pos.y);
                
                Vector3 p = button.transform.localPosition;
                p.z = 0f;
                button.transform.localPosition = p;
            }

            public void Restart()
            {
                button.Launch();
            }

            /// <summary>
            /// Polls each frame while the button runs. Only Success triggers RotateSushi, and any
            /// other end state simply ends the coroutine.
            /// </summary>
            public IEnumerator Operation()
            {
                button.Launch();
                while (button.State == QuickTimeState.Run)
                {
                    UpdatePosition();
                    yield return null;
                }
                if (button.State == QuickTimeState.Success)
                {
                    rotator.RotateSushi(sushi);
                }
            }

            public bool Contains(Sushi sushi)
            {
                return this.sushi == sushi;
            }

            public bool IsAlreadyShowingButton(Sushi sushi)
            {
                return this.sushi == sushi && button.State == QuickTimeState.Run;
            }
        }

        /// <summary>
        /// Cancels the button of every listed operation, for any sushi.
        /// </summary>
        public void CancelInteraction()
        {
            operations.ForEach(o => o.Cancel());
        }

        private void OnDestroy()
        {
            // Detaches from the same destructors gathered in Awake.
            foreach (var sushiDestructor in sushiDestructors)
            {
                sushiDestructor.OnSushiDestroyed -= OnSushiDestroyed;
            }
        }
    }
}
