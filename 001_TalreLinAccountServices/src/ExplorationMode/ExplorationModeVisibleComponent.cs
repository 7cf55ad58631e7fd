/*
 * When exploration mode is on, dims a UI object and reroutes clicks inside it. The EventTriggers
 * and Buttons in its children lose their normal actions and instead raise
 * onExplorationModeVisibleComponentSelection. That event is forwarded to an
 * ExplorationModeDialogController found in the scene. Setup runs in Start, the input rewiring is
 * delayed to the end of the frame, and OnDestroy clears the handlers and unsubscribes the
 * controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.AccountServices.ExplorationMode
{
    public class ExplorationModeVisibleComponent : MonoBehaviour
    {
        [UnityEngine.SerializeField]
        private float alpha = .45f;

        [Inject]
        private ExplorationMode explorationMode;
        [Inject]
        private ExplorationModeDialogController explorationModeDialogController;

        public event Action onExplorationModeVisibleComponentSelection;

        protected void Start()
        {
            Initialize();
        }

        protected virtual void Initialize()
        {
            // When the mode is disabled, nothing changes and no rewiring is scheduled. The flag is
            // read only here, so later toggles have no effect on this object.
            if (!explorationMode.Enabled) return;

            // This replaces the injected controller with a scene search. If none is found, the
            // field is null and clicks raise the event with no dialog subscriber.
            explorationModeDialogController = FindObjectOfType<ExplorationModeDialogController>();
            if (explorationModeDialogController != null) onExplorationModeVisibleComponentSelection += explorationModeDialogController.OnExplorationModeVisibleComponentSelection;

            var canvasGroup = gameObject.GetComponent<CanvasGroup>();
            // An existing CanvasGroup is reused so its other settings stay as they are; only alpha
            // is overwritten, 0.45 by default.
            if (canvasGroup == null)
            {
                canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
            canvasGroup.alpha = alpha;

            StartCoroutine(LateInitializeCoroutine());
        }

        IEnumerator LateInitializeCoroutine()
        {
            // This runs after the current frame's Start calls, so handlers that other scripts add
            // there are stripped too.
            yield return new WaitForEndOfFrame();
            LateInitialize();
        }

        void LateInitialize()
        {
            var eventTriggers = gameObject.GetComponentsInChildren<EventTrigger>(true).ToList();
            foreach (var trigger in eventTriggers)
            {
                // Clearing the entries removes every trigger type, not just clicks, so
                // PointerClick is left as the only one.
                trigger.triggers.RemoveRange(0, trigger.triggers.Count);
                EventTrigger.Entry entry = new EventTrigger.Entry
                {
                    eventID = EventTriggerType.PointerClick
                };
                entry.callback.AddListener((data) => OnExplorationModeComponentSelection());
                trigger.triggers.Add(entry);
            }

            var buttons = gameObject.GetComponentsInChildren<Button>(true);
            foreach (var button in buttons)
            {
                button.onClick.RemoveAllListeners();
                // A new ButtonClickedEvent also drops the persistent listeners set in the
                // Inspector, which RemoveAllListeners leaves in place.
                button.onClick = new Button.ButtonClickedEvent();
                // Buttons that have an EventTrigger on the same object get no listener, because
                // that trigger already raises the event and a second listener would fire it twice
                // per click.
                if (button.gameObject.GetComponent<EventTrigger>() == null) button.onClick.AddListener(OnExplorationModeComponentSelection);
            }
        }

        void OnExplorationModeComponentSelection()
        {
            onExplorationModeVisibleComponentSelection?.Invoke();
        }

        private void OnDestroy()
        {
            // Without the includeInactive argument, only active children are found here, so
            // inactive ones keep their rerouted handlers.
            var eventTriggers = gameObject.GetComponentsInChildren<EventTrigger>().ToList();
            var buttons = gameObject.GetComponentsInChildren<Button>();

            foreach (var trigger in eventTriggers)
            {
                trigger.triggers.RemoveRange(0, trigger.triggers.Count);
            }

            foreach (var button in buttons)
            {
                button.onClick.RemoveAllListeners();
            }

            if (explorationModeDialogController != null) onExplorationModeVisibleComponentSelection -= explorationModeDialogController.OnExplorationModeVisibleComponentSelection;
        }
    }
}
