/*
 * Offers a row of quick-time buttons below a clicked sushi, one for each configured displayer type
 * other than the sushi's current one. Each button is tracked by its own operation coroutine in the
 * shared operations list. A button that ends in Success fires the interaction event, plays the
 * click sound, switches the sushi's displayer and cancels every listed button of another type. The
 * coroutine that starts a set removes all of its entries together, once the last-started button
 * coroutine returns. Clicks relaunch running buttons; drags, sushi destruction and
 * CancelInteraction cancel them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalreLin.School.Core.Tools.PlaceValueCube.View;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer;
using TalreLin.School.Utilities.QuickTimeButton;
using TalreLin.Zenject;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using System.Linq;
using Quaternion = UnityEngine.Quaternion;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.ContextualActions
{
    public class SushiContextualDisplaySwitcher : MonoBehaviour, SushiContextualActionsManager.ISushiClickHandler, SushiContextualActionsManager.ISushiDragHandler, SushiContextualActionsManager.ICancelWhenAnotherInteractionSucceeds, SushiContextualActionsManager.IInteractionController
    {
        /// <summary>
        /// Pairs a displayer type with its icon in the inspector. Array order sets the
        /// left-to-right order of the buttons, because the offset grows for each entry that is not
        /// skipped.
        /// </summary>
        [Serializable]
        public class DisplayerOptionsData
        {
            public SushiDisplayerType displayerType;
            public Sprite iconSprite;
        }
        
        [Header("Dependencies")]
        [SerializeField]
        private QuickTimeButton contextualButtonPrefab;
        [SerializeField]
        private Transform contextualButtonContainer;
        [SerializeField]
        private AudioClip clickAudioClip;

        [SerializeField]
        private DisplayerOptionsData[] displayerOptionsData;
        
        private List<SushiContextualDisplaySwitchOperation> operations = new List<SushiContextualDisplaySwitchOperation>();
        /// <summary>
        /// This is a fraction, not a world distance; UpdatePosition scales it by orthographicSize
        /// times aspect. For example, 0.11 × 5 × 0.5625 ≈ 0.31 world units.
        /// </summary>
        private float distanceBetweenButtons = 0.11f;

        private List<ISushiDestructor> sushiDestructors;
        private Camera mainCamera;

        public event SushiContextualActionsManager.InteractionEvent OnInteractionSuccess;

        private void Awake()
        {
            mainCamera = Camera.main;
            
            sushiDestructors = FindObjectsOfType<MonoBehaviour>().OfType<ISushiDestructor>().ToList();
            foreach (var sushiDestructor in sushiDestructors)
            {
                sushiDestructor.OnSushiDestroyed += OnSushiDestroyed;
            }
        }

        /// <summary>
        /// If any button for this sushi is in Run, all of them are relaunched. Otherwise buttons
        /// for other sushis are cancelled and a fresh set is spawned.
        /// </summary>
        public void OnSushiClick(Sushi sushi)
        {
            var runningOperations = FindRunningOperations(sushi);
            if (runningOperations.Length > 0)
            {
                foreach (var operation in runningOperations)
                {
                    operation.Restart();
                }

                return;
            }
            
            CancelOperationsForOtherSushis(sushi);
            StartCoroutine(StartDisplaySwitchOperation(sushi));
        }

        private void CancelOperationsForOtherSushis(Sushi sushi)
        {
            foreach (var operation in operations)
            {
                if (operation.Sushi == sushi) continue;

                operation.Cancel();
            }
        }

        public void OnSushiDrag(Sushi sushi)
        {
            var runningOperations = FindRunningOperations(sushi);
            if (runningOperations.Length > 0)
            {
                foreach (var operation in runningOperations)
                {
                    operation.Cancel();
                }
            }
        }
        
        /// <summary>
        /// Cancelling a destroyed sushi's buttons ends their coroutines before UpdatePosition would
        /// read the destroyed transform again.
        /// </summary>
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

        private IEnumerator StartDisplaySwitchOperation(Sushi sushi)
        {
            // Starting at minus one spacing centers three buttons: offsets -0.11, 0 and 0.11.
            var offset = -distanceBetweenButtons;
            
            var operationsForCurrentSushi = new List<SushiContextualDisplaySwitchOperation>();

            // The sushi must have a SushiDisplayerManager among its children; the current
            // displayer's type decides which option is skipped.
            var displayerManager = sushi.GetComponentInChildren<SushiDisplayerManager>();

            // If every option matches the current type, this stays null; yielding null waits one
            // frame, and the cleanup then has nothing to remove.
            Coroutine lastOperationCorouine = null;
            
            foreach (var displayerOption in displayerOptionsData)
            {
                // The skipped option does not advance the offset, so the row has no gap.
                if (displayerManager.CurrentDisplayer.DisplayerType == displayerOption.displayerType) continue;

                // As in the creator, the prefab needs an "Icon" child with an Image.
                var alphaButton = Instantiate(contextualButtonPrefab, contextualButtonContainer);
                alphaButton.transform.Find("Icon").GetComponent<Image>().sprite = displayerOption.iconSprite;

                var operation = new SushiContextualDisplaySwitchOperation(
                    this,
                    sushi,
                    alphaButton,
                    offset,
                    displayerOption.displayerType,
                    mainCamera
                );

                operationsForCurrentSushi.Add(operation);
                operations.Add(operation);
                
                offset += distanceBetweenButtons;

                // This corutine make the operation. When the user either clicks or dragging the button, the button ends and so does the courutine
                lastOperationCorouine = StartCoroutine(operation.Operation());
            }

            // Will store in last corotuine, because this corutine will be the longest as the player needs more time to interact with it
            yield return lastOperationCorouine;

            // Clean up
            foreach (var operation  in operationsForCurrentSushi)
            {
                // An earlier coroutine that ended first stays listed until now, but it no longer
                // counts as running because its button has left Run.
                operations.Remove(operation);
            }
        }

        private SushiContextualDisplaySwitchOperation[] FindRunningOperations(Sushi sushi)
        {
             // Only this sushi's buttons still in Run match; an empty array means there is nothing
             // to restart or cancel.
             return operations.Where(x => x.IsAlreadyShowingButton(sushi)).ToArray();
        }

        /// <summary>
        /// The cancel loop skips by type, not by sushi. It therefore cancels other-type buttons for
        /// every sushi, and it leaves same-type buttons of other sushis untouched.
        /// </summary>
        private void SwitchDisplay(Sushi sushi, SushiDisplayerType displayerType)
        {
            if (OnInteractionSuccess != null) OnInteractionSuccess(this);

            SoundMgr.PlaySoundOnCam(clickAudioClip, 0.4f);

            sushi.GetComponentInChildren<SushiDisplayerManager>().SetDisplayer(displayerType);

            foreach (var operation in operations)
            {
                if (operation.DisplayerType == displayerType) continue;
                operation.Cancel();
            }
        }

        public void CancelInteraction()
        {
            operations.ForEach(o => o.Cancel());
        }

        /// <summary>
        /// Detaches from the same destructor list gathered in Awake.
        /// </summary>
        private void OnDestroy()
        {
            foreach (var sushiDestructor in sushiDestructors)
            {
                sushiDestructor.OnSushiDestroyed -= OnSushiDestroyed;
            }
        }

        private class SushiContextualDisplaySwitchOperation
        {
            private SushiContextualDisplaySwitcher displaySwitcher;
            private Sushi sushi;
            private Camera mainCamera;
            private QuickTimeButton button;
            private float iconXOffset;
            private SushiDisplayerType displayerType;

            public Sushi Sushi => sushi;
            
            public SushiDisplayerType DisplayerType => displayerType;

            public SushiContextualDisplaySwitchOperation(SushiContextualDisplaySwitcher displaySwitcher, Sushi sushi, QuickTimeButton button, float iconXOffset, SushiDisplayerType displayerType, Camera mainCamera)
            {
                this.sushi = sushi;
                this.displaySwitcher = displaySwitcher;
                this.button = button;
                this.iconXOffset = iconXOffset;
                this.displayerType = displayerType;
                this.mainCamera = mainCamera;
            }

            public void Cancel()
            {
                button.Cancel();
            }
            
            public void UpdatePosition()
            {
                button.gameObject.SetActive(true);
                button.transform.position = sushi.transform.position;
                
                // The 9:16 is wider, so that aspect ratio will be used to calibrate the scale to the camera @iconXOffset
                var xOffset = iconXOffset == 0 ? 0 : mainCamera.orthographicSize * iconXOffset * mainCamera.aspect;
                
                Vector3 offsetVector;
                // The width used depends on orientation. For a vertical sushi with Multiplicand 4,
                // 4/2 − 0.5 = 1.5, so the middle button sits 1.5 right of the sushi's origin and,
                // after the next step, 0.95 below it.
                if (sushi.IsVertical)
                {
                    offsetVector = new Vector3(sushi.Multiplicand / 2f - 0.5f + xOffset, 0, 0);
                }
                else
                {
                    offsetVector = new Vector3(sushi.Multiplier / 2f - 0.5f + xOffset, 0, 0);
                }

                button.transform.position += offsetVector;
                button.transform.position += Vector3.down * 0.95f;
                
                // z is zeroed in local space so the button stays on its container's plane.
                var position = button.transform.localPosition;
                position.z = 0;
                button.transform.localPosition = position;
            }

            public void Restart()
            {
                button.Launch();
            }
            
            public IEnumerator Operation()
            {
                button.Launch();
                
                while (button.State == QuickTimeState.Run)
                {
                    UpdatePosition();
                    yield return 0;
                }
                
                // Only Success switches the display; cancelled buttons end silently.
                if (button.State == QuickTimeState.Success)
                {
                    displaySwitcher.SwitchDisplay(sushi, displayerType);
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
    }
}
