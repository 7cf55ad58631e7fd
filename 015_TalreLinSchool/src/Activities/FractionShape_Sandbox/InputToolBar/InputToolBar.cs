/*
 * Makes a row of InputHandlerButtons act as a single-choice tool selector. On Start it gathers the
 * buttons below it, subscribes to their clicks, unselects them all and selects the first. Each
 * later selection unselects the previous button's controller in the input event system and
 * recolors both buttons.
 */
using TalreLin.School.Utilities;
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.InputEventSystem;
using Zenject;

namespace TalreLin.School.Activities.FractionShape_Sandbox.InputToolBar
{
    public class InputToolBar : MonoBehaviour
    {
        [SerializeField]
        private List<InputHandlerButton> inputHandlerButtons = new List<InputHandlerButton>();
        [SerializeField]
        private Color selectedColor = Color.green;
        [SerializeField]
        private Color unselectedColor = Color.white;

        [Inject]
        private IInputEventSystem inputEventHandlerManager = null;

        private InputHandlerButton currentInputHandler = null;

        private void Start()
        {
            Init();
        }

        private void Init()
        {
            // Buttons found in the hierarchy are appended to any already assigned in the
            // Inspector.
            List<InputHandlerButton> handlerButtons = gameObject.GetComponentsRecu<InputHandlerButton>();
            inputHandlerButtons.AddRange(handlerButtons);
            inputHandlerButtons.ForEach(x => x.onSelected += SelecteButton);

            UnselectedAll();

            if (inputHandlerButtons.Count > 0)
            {
                // With no buttons, nothing is selected.
                SelecteButton(inputHandlerButtons[0]);
            }
        }

        private void SelecteButton(InputHandlerButton _button)
        {
            if (currentInputHandler != null)
            {
                // The previous tool is unselected first so only one controller stays selected.
                // Clicking the selected button again unselects it and then selects it again.
                UnselecteButton(currentInputHandler);
            }
            currentInputHandler = null;

            // A button without a controller is still highlighted, but no handler is selected in
            // the system.
            if (_button.InputEventHandler != null)
            {
                inputEventHandlerManager.SelectInputHandler(_button.InputEventHandler);
            }
            _button.SetButtonColor(selectedColor);
            currentInputHandler = _button;
        }

        private void UnselecteButton(InputHandlerButton _button)
        {
            if (_button.InputEventHandler != null)
            {
                inputEventHandlerManager.UnselectInputHandler(_button.InputEventHandler);
            }
            _button.SetButtonColor(unselectedColor);
        }

        public void UnselectedAll()
        {
            inputHandlerButtons.ForEach(x => UnselecteButton(x));
        }
    }
}
