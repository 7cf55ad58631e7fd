/*
 * Connects the "Input" toggle group of the control panel to the pipe input controller. The toggle
 * that is selected chooses the input style, and the chosen style is mirrored back onto the group.
 * Initialize runs only once, from either Start or SetMaxValue, whichever comes first. If no pipe
 * controller was injected, the group is hidden.
 */
using TalreLin.School.Core.Menus.ControlPanel.View;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Core.Menus.ControlPanel
{
    [RequireComponent(typeof(ControlPanelManager))]
    public class ControlPanelInputController : MonoBehaviour
    {
        [Inject]
        private ControlPanelInputPipeController pipeController;

        /// <summary>
        /// Guards Initialize, because SetMaxValue can be called before Start has run.
        /// </summary>
        private bool initialized;

        private ControlPanelManager controller;
        private ControlPanelToggleGroupItemView inputToggleGroup;
        /// <summary>
        /// Defaults to the first enum value, Pipe, unless SetInputToolStartStyle is called before
        /// initialization.
        /// </summary>
        private ControlPanelInputPipeController.Style inputStartStyle;

        private void Start()
        {
            Initialize();
        }

        private void Initialize()
        {
            if (initialized)
            {
                return;
            }
            initialized = true;

            controller = GetComponent<ControlPanelManager>();
            inputToggleGroup = controller.GetControlPanelItem<ControlPanelToggleGroupItemView>("Input");
            inputToggleGroup.OnChange += OnInputToggleGroupChange;
            if (pipeController != null)
            {
                SetInputToolStyle(inputStartStyle);
            }
            else
            {
                SetActive(false);
            }
        }

        /// <summary>
        /// This runs every frame and keeps the group hidden for as long as there is no pipe
        /// controller, overriding anything that re-enabled it.
        /// </summary>
        private void Update()
        {
            // For the moment, since SetInputToolStyle can be called at Start, we have to delay the gameobject being deactivated
            if (pipeController == null)
            {
                SetActive(false);
            }
        }

        private void OnDestroy()
        {
            inputToggleGroup.OnChange -= OnInputToggleGroupChange;
        }

        /// <summary>
        /// The toggle's GameObject name must exactly match a Style member (Pipe, Write or
        /// Keyboard), otherwise Enum.Parse throws.
        /// </summary>
        private void OnInputToggleGroupChange(Toggle newActive)
        {
            var newStyle = (ControlPanelInputPipeController.Style)System.Enum.Parse(typeof(ControlPanelInputPipeController.Style), newActive.name);
            SetInputToolStyle(newStyle);
        }

        public void SetActive(bool active)
        {
            inputToggleGroup.gameObject.SetActive(active);
        }

        public void SetInputToolStyle(ControlPanelInputPipeController.Style style)
        {
            pipeController.SetStyle(style);
            ShowStyle(style);
        }

        /// <summary>
        /// Called before initialization, this only stores the style so that Initialize can apply
        /// it. Called afterwards, it applies the style at once.
        /// </summary>
        public void SetInputToolStartStyle(ControlPanelInputPipeController.Style style)
        {
            inputStartStyle = style;
            
            if (initialized && pipeController != null)
            {
                SetInputToolStyle(style);
            }
        }

        /// <summary>
        /// Selects the toggle whose name equals the enum name, so the UI reflects a style set from
        /// code.
        /// </summary>
        public void ShowStyle(ControlPanelInputPipeController.Style style)
        {
            string name = System.Enum.GetName(typeof(ControlPanelInputPipeController.Style), style);
            inputToggleGroup.SetActiveToggle(name, false);

        }

        public void SetMaxValue(int value)
        {
            Initialize();
            if (pipeController == null) return;
            
            pipeController.SetMaxValue(value);
        }
    }
}
