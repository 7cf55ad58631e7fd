/*
 * A trigger handler that hides the listed GameObjects and disables the listed components whenever
 * no input controller is selected in the input event system, and restores them once one is.
 * Zenject calls Register, which hooks the selection change event and applies the current selection
 * at once. OnDestroy detaches the handler and removes it from the manager.
 */
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.InputEventSystem;
using Zenject;

namespace TalreLin.School.Activities.FractionShape_Sandbox.InputTools
{
    public class InputEventTriggerHandlerPlus : InputEventTriggerHandlerMono
    {
        [SerializeField]
        private List<GameObject> gameObjectsToDisbale = null;

        [SerializeField]
        private List<MonoBehaviour> componentsToDisbale = null;

        bool disabled = false;

        /// <summary>
        /// Method injection: Zenject calls Register with the bound input event system.
        /// </summary>
        [Inject]
        public override void Register(IInputEventSystem _manager)
        {
            base.Register(_manager);
            _manager.onSelectedInputHandlerChange += OnSelectedInputHandlerChange;
            // Applies the current selection right away, so the objects match it before any change
            // event arrives.
            OnSelectedInputHandlerChange(_manager.SelectedInputHandler);
        }

        public override void Unregister(IInputEventSystem _manager)
        {
            base.Unregister(_manager);
            _manager.onSelectedInputHandlerChange -= OnSelectedInputHandlerChange;
        }

        protected virtual void OnSelectedInputHandlerChange(List<IInputEventController> _selected)
        {
            if (_selected.Count == 0)
            {
                gameObjectsToDisbale.ForEach(x => x.SetActive(false));
                componentsToDisbale.ForEach(x => x.enabled = false);
                disabled = true;
            }
            else
            {
                // Objects are re-enabled only if this handler disabled them, so a change between
                // two non-empty selections leaves them untouched.
                if (disabled)
                {
                    disabled = false;
                    gameObjectsToDisbale.ForEach(x => x.SetActive(true));
                    componentsToDisbale.ForEach(x => x.enabled = true);
                }
            }
        }

        void OnDestroy()
        {
            // Uses the manager reference held by the base class; if it is not set, nothing is
            // detached.
            if (inputEventHandlerManager != null)
            {
                inputEventHandlerManager.onSelectedInputHandlerChange -= OnSelectedInputHandlerChange;
                inputEventHandlerManager.RemoveInputEventController(this);
            }
        }
    }
}
