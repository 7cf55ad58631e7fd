/*
 * In Negative place-value mode, rewrites the on-screen text of a uint numerical input as that
 * number divided by 1000 with three decimals, while the control panel shows the input for the cube
 * pipe; in any other case it stops listening.
 */
using System.Globalization;
using TalreLin.NumericalInput;
using TalreLin.NumericalInput.InputType;
using TalreLin.NumericalInput.Inputs;
using TalreLin.School.Core.Menus.ControlPanel;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using TalreLin.School.Core.Tools.PlaceValueCube.Installers;
using UnityEngine;
using VALROVIA.Glocalization;
using Zenject;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Controllers {
    public class PlaceValueInputTextOverrider : MonoBehaviour {
        [SerializeField] NumericalInputType inputType;
        [Inject] ControlPanelInputPipeController pipeController;
        [Inject] NumericalInputMultiplexer inputMultiplexer;
        [Inject] PlaceValueMode placeValueMode;
        [Inject] LocaleManager localeManager;
        private NumericalTextInputBase<uint> input;
        private void Start() {
            input = inputMultiplexer.GetInput<uint>(inputType) as NumericalTextInputBase<uint>;
            pipeController.onInputVisibleChanged += PipeControllerInputVisibleChanged;
        }
        private void OnDestroy() {
            // Unhooks both subscriptions so no handler runs after this component is gone.
            pipeController.onInputVisibleChanged -= PipeControllerInputVisibleChanged;
            if(input != null) {
                input.onValueChanged -= OnValueChanged;
            }
        }
        private void PipeControllerInputVisibleChanged(bool visible) {
            if(placeValueMode == PlaceValueMode.Negative
                && visible
                && pipeController.CurrentPipe.pipeType == typeof(Entity.PlaceValueCube)) {
                // Writes 0.000 at once so the text has the new format before any value change
                // arrives.
                input.onValueChanged += OnValueChanged;
                OnValueChanged(0);
            }
            else {
                input.onValueChanged -= OnValueChanged;
            }
        }
        private void OnValueChanged(uint value) {
            // Uses the current UI locale's culture, so 1234 shows as 1.234 or 1,234 depending on
            // its decimal separator.
            input.ScreenText.text = string.Format(localeManager.CurrentLocaleUI.CultureInfo, "{0:0.000}", value / 1000f);
        }
    }
}
