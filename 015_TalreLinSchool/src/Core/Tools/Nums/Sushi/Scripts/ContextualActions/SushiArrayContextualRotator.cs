/*
 * Offers a quick-time button beside a clicked sushi array and, if the player completes it, gives
 * the array a quarter turn around a temporary pivot. Each click that starts a rotation creates a
 * SushiArrayRotateOperation, which owns one button instance. Its coroutine moves the button with
 * the sushi each frame while the button runs, calls RotateSushi on success, and then leaves the
 * operations list. Drags, sushi destruction, clicks in division mode and CancelInteraction all end
 * operations by cancelling their buttons. While the tween runs, the sushi's box colliders are off,
 * and IRotationActionNotifier children are told when the turn starts and when it ends.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer;
using static TalreLin.School.Core.Tools.Nums.Sushi.Scripts.ContextualActions.SushiContextualActionsManager;
using TalreLin.School.Core.Tools.PlaceValueCube.View;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.ContextualActions
{
    public class SushiArrayContextualRotator : MonoBehaviour, ISushiClickHandler, ISushiDragHandler, ICancelWhenAnotherInteractionSucceeds, IInteractionController
    {
        [Header("Dependencies")]
        [SerializeField]
        private QuickTimeButton contextualButtonPrefab = null;
        [SerializeField]
        private Transform contextualButtonContainer = null;

        [SerializeField]
        private AudioClip rotateAudioClip = null;
        [SerializeField]
        private Sprite iconSprite;

        private const float RotateAnimationDuration = 0.35f;
        private List<SushiArrayRotateOperation> operations = new List<SushiArrayRotateOperation>();
        /// <summary>
        /// Holds one pivot per sushi while its tween runs: created in RotateSushi and removed in
        /// OnRotationComplete.
        /// </summary>
        private Dictionary<Sushi, GameObject> rotationsPivots = new Dictionary<Sushi, GameObject>();
        /// <summary>
        /// Kept so OnDestroy can unsubscribe from the same destructors that Awake found.
        /// </summary>
        private List<ISushiDestructor> sushiDestructors;

        public event InteractionEvent OnInteractionSuccess;

        private void Awake()
        {
            // Searches the whole scene, so only destructors that exist when Awake runs are heard.
            sushiDestructors = FindObjectsOfType<MonoBehaviour>().OfType<ISushiDestructor>().ToList();
            foreach(var destructor in sushiDestructors)
            {
                destructor.OnSushiDestroyed += OnSushiDestroyed;
            }
        }

        public void OnSushiClick(Sushi sushi)
        {
            if (!sushi.DivisionMode)
            {
                // A second click while this sushi's button still runs relaunches that button
                // instead of stacking a new one.
                var operation = FindRunningOperation(sushi);
                if (operation != null)
                {
                    operation.Restart();
                    return;
                }

                // Blocks a new button while an operation for this sushi is still listed or its
                // transform is still tweening.
                if (!IsRotating(sushi))
                {
                    // Only one sushi shows a button at a time; buttons on other sushis are
                    // cancelled, and their coroutines remove them from the list later.
                    CancelOperationsForOtherSushis(sushi);
                    StartCoroutine(StartRotateOperation(sushi));
                }
            }
            else
            {
                // In division mode a click closes every pending rotate button.
                CancelInteraction();
            }
        }

        private void CancelOperationsForOtherSushis(Sushi sushi)
        {
            foreach (SushiArrayRotateOperation operation in operations)
            {
                if (operation.Sushi != sushi)
                {
                    operation.Cancel();
                }
            }
        }

        public void OnSushiDrag(Sushi sushi)
        {
            var operation = FindRunningOperation(sushi);
            if (operation != null)
            {
                // Starting a drag dismisses the sushi's running button, so a drag never ends in a
                // rotation.
                operation.Cancel();
            }
        }

        public void OnSushiDestroyed(Sushi sushi)
        {
            foreach(var operation in operations)
            {
                if (operation.Contains(sushi))
                    operation.Cancel();
            }
        }

        private IEnumerator StartRotateOperation(Sushi sushi)
        {
            var instance = Instantiate(contextualButtonPrefab, contextualButtonContainer);
            instance.transform.Find("Icon").GetComponent<Image>().sprite = iconSprite;
            var operation = new SushiArrayRotateOperation(this, sushi, instance);
            operations.Add(operation);
            // The operation stays listed until the button leaves its Run state, and IsRotating
            // relies on that.
            yield return operation.Operation();
            operations.Remove(operation);
        }

        private bool IsRotating(Sushi sushi)
        {
            foreach(var operation in operations)
            {
                if (operation.Contains(sushi))
                    return true;
            }

            // After the operation leaves the list, the running tween still marks the sushi as busy
            // until the quarter turn ends.
            return DOTween.IsTweening(sushi.transform);
        }

        private SushiArrayRotateOperation FindRunningOperation(Sushi sushi)
        {
            foreach(var operation in operations)
            {
                // Matches only operations whose button is still in Run, so finished or cancelled
                // ones are skipped.
                if (operation.IsAlreadyShowingButton(sushi))
                    return operation;
            }
            return null;
        }

        private void ToggleColliders(Sushi sushi, bool value)
        {
            foreach (var collider in sushi.GetComponentsInChildren<BoxCollider>())
                collider.enabled = value;
        }

        private void RotateSushi(Sushi sushi)
        {
            
            // Raised before the animation, so the manager can cancel competing interactions at
            // once.
            if (OnInteractionSuccess != null)
                OnInteractionSuccess(this);

            SoundMgr.PlaySoundOnCam(rotateAudioClip);

            var positionBeforeRotation = sushi.transform.position;

            // Colliders stay off for the whole tween, so the array can't be clicked or dragged
            // mid-turn; OnRotationComplete turns them back on.
            ToggleColliders(sushi, false);
            foreach(var sushiChild in sushi.GetComponentsInChildren<IRotationActionNotifier>())
            {
                sushiChild.StartRotation();
            }

            var pivot = new GameObject("SushiRotationPivot");
            pivot.transform.SetParent(sushi.transform.parent);
            // The pivot sits Multiplicand/2 - 0.5 to the right and Multiplier/2 up from the sushi;
            // a 3 by 4 array gives an offset of (1, 2).
            pivot.transform.position = sushi.transform.position + new Vector3(sushi.Multiplicand * 0.5f - 0.5f, sushi.Multiplier * 0.5f);
            sushi.transform.SetParent(pivot.transform);
            rotationsPivots[sushi] = pivot;
            // Turns the pivot to -90 degrees around z over 0.35 s, and the sushi, as its child,
            // turns with it.
            pivot.transform.DORotate(new Vector3(0, 0, -90), RotateAnimationDuration).OnComplete(() => OnRotationComplete(sushi, positionBeforeRotation)).SetEase(Ease.InOutCubic);
        }



        private void OnRotationComplete(Sushi sushi, Vector3 positionBeforeRotation)
        {
            var pivot = rotationsPivots[sushi];
            // Moves the sushi back under its first parent before the pivot is destroyed.
            sushi.transform.SetParent(pivot.transform.parent);
            sushi.transform.localRotation = Quaternion.identity;
            sushi.SetValues(sushi.Multiplicand, sushi.Multiplier);
            // Multiplicand and Multiplier are read again after SetValues, so the offset from the
            // pivot uses whatever values SetValues leaves.
            sushi.transform.position = pivot.transform.position - new Vector3(sushi.Multiplicand * 0.5f - 0.5f, sushi.Multiplier * 0.5f);
            Destroy(pivot);
            rotationsPivots.Remove(sushi);

            ToggleColliders(sushi, true);
            foreach (var sushiChild in sushi.GetComponentsInChildren<IRotationActionNotifier>())
            {
                sushiChild.RotationComplete();
            }
        }

        /// <summary>
        /// Implemented by components under a sushi; StartRotation is called after colliders go off
        /// and RotationComplete after they come back on.
        /// </summary>
        public interface IRotationActionNotifier
        {
            void StartRotation();
            void RotationComplete();
        }

        public void CancelInteraction()
        {
            operations.ForEach(o=>o.Cancel());
        }

        private void OnDestroy()
        {
            foreach(var destructor in sushiDestructors)
            {
                destructor.OnSushiDestroyed -= OnSushiDestroyed;
            }
        }

        private class SushiArrayRotateOperation
        {
            private SushiArrayContextualRotator rotator;
            private QuickTimeButton button;
            private Sushi sushi;

            public Sushi Sushi { get => sushi; }

            public SushiArrayRotateOperation(SushiArrayContextualRotator rotator, Sushi sushi, QuickTimeButton button)
            {
                this.sushi = sushi;
                this.rotator = rotator;
                this.button = button;
            }

            /// <summary>
            /// Only cancels the button; the operation leaves the list when its Operation coroutine
            /// sees the button leave Run.
            /// </summary>
            public void Cancel()
            {
                button.Cancel();
            }

            public void UpdatePosition()
            {
                button.gameObject.SetActive(true);
                button.transform.position = sushi.transform.position;

                // Places the button Multiplicand units right of and Multiplier + 0.5 units above
                // the sushi's origin; a 3 by 4 array at (2, 1) puts it at (5, 5.5).
                var vector = new Vector3(sushi.Multiplicand, sushi.Multiplier + 0.5f, 0);
                button.transform.position += new Vector3(vector.x, vector.y);
                // Local z is zeroed so the button stays in its container's plane.
                var v3 = button.transform.localPosition;
                v3.z = 0;
                button.transform.localPosition = v3;
            }

            public void Restart()
            {
                button.Launch();
            }

            public IEnumerator Operation()
            {
                button.Launch();
                while (button.State == TalreLin.School.Utilities.QuickTimeButton.QuickTimeState.Run)
                {
                    UpdatePosition();
                    // Waits one frame per pass.
                    yield return 0;
                }

                // Any end state other than Success leaves the sushi unturned.
                if (button.State == TalreLin.School.Utilities.QuickTimeButton.QuickTimeState.Success)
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
                // Like Contains, but also requires the button to be running.
                return this.sushi == sushi && button.State == TalreLin.School.Utilities.QuickTimeButton.QuickTimeState.Run;
            }
        }
    }
}
