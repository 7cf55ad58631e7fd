/*
 * Wires the option toggles of the control panel — hand visibility, the two help overlays and the
 * rubber — to the objects they control. Start looks up the toggles by name, syncs the hand toggle
 * from teacher mode, then adds the listeners. Each help overlay turns its toggle back off through
 * an OnHide subscription that is added on every show and removed on every hide.
 */
using TalreLin.School.Core.Tools;
using Zenject;
using UnityEngine;
using UnityEngine.Events;
using TalreLin.School.Helps;

namespace TalreLin.School.Core.Menus.ControlPanel
{
    [RequireComponent(typeof(ControlPanelManager))]
    public class ControlPanelOptionController : MonoBehaviour
    {
        [Inject]
        private AccountServices.TeacherAccess.TeacherMode teacherMode;

        [SerializeField]
        private Rubber rubber;

        private ControlPanelManager controller;
        private View.ControlPanelToggleItemView handToggle;
        private View.ControlPanelToggleItemView helpToggle;
        private View.ControlPanelToggleItemView helpToolsToggle;
        private View.ControlPanelToggleItemView rubberToggle;
        private HelpDisplayer helpDisplayer;
        private HelpDisplayer helpToolsDisplayer;

        /// <summary>
        /// A displayer assigned through these properties before Start is kept. Otherwise, Start
        /// looks one up in the scene.
        /// </summary>
        public HelpDisplayer HelpDisplayer { get => helpDisplayer; set => helpDisplayer = value; }
        public HelpDisplayer HelpToolsDisplayer { get => helpToolsDisplayer; set => helpToolsDisplayer = value; }

        private void Start()
        {
            controller = GetComponent<ControlPanelManager>();
            handToggle = controller.GetControlPanelItem<View.ControlPanelToggleItemView>("Hand");
            helpToggle = controller.GetControlPanelItem<View.ControlPanelToggleItemView>("Help");
            helpToolsToggle = controller.GetControlPanelItem<View.ControlPanelToggleItemView>("HelpTools");
            rubberToggle = controller.GetControlPanelItem<View.ControlPanelToggleItemView>("Rubber");

            // This is set before the listener is added, so the initial sync does not write the
            // value back to teacherMode.
            handToggle.Toggle.isOn = teacherMode.AllowSeeHand;

            handToggle.Toggle.onValueChanged.AddListener(OnHandToggleChanged);
            helpToggle.Toggle.onValueChanged.AddListener(OnHelpToggleChanged);
            helpToolsToggle.Toggle.onValueChanged.AddListener(OnHelpToolsToggleChanged);
            rubberToggle.Toggle.onValueChanged.AddListener(OnRubberToggleChanged);

            var allHelpTool = FindObjectsOfType<HelpDisplayer>();
            // The first displayer whose name lacks "Tool" becomes the main help, and the first
            // whose name contains "Tool" becomes the tools help. Either one stays null if no name
            // matches.
            helpDisplayer = helpDisplayer ? helpDisplayer : System.Linq.Enumerable.FirstOrDefault(allHelpTool, h => !h.name.Contains("Tool"));
            helpToolsDisplayer = helpToolsDisplayer ? helpToolsDisplayer : System.Linq.Enumerable.FirstOrDefault(allHelpTool, h => h.name.Contains("Tool"));
        }

        /// <summary>
        /// With no displayer found, the toggle changes state but shows nothing.
        /// </summary>
        private void OnHelpToggleChanged(bool isOn)
        {
            if (helpDisplayer == null)
            {
                return;
            }

            if (isOn)
            {
                helpDisplayer.ShowHelp();
                helpDisplayer.OnHide += OnHelpDisplayerHide;
            }
            else
            {
                helpDisplayer.HideHelp();
            }
        }

        /// <summary>
        /// It unsubscribes before clearing the toggle. Turning the toggle off calls
        /// OnHelpToggleChanged(false), which calls HideHelp, and the early unsubscribe keeps this
        /// handler from running again if HideHelp raises OnHide.
        /// </summary>
        private void OnHelpDisplayerHide()
        {
            if (helpDisplayer != null)
            {
                helpDisplayer.OnHide -= OnHelpDisplayerHide;
            }
            helpToggle.Toggle.isOn = false;
        }

        private void OnHelpToolsToggleChanged(bool isOn)
        {
            if (helpToolsDisplayer == null)
            {
                return;
            }

            if (isOn)
            {
                helpToolsDisplayer.ShowHelp();
                helpToolsDisplayer.OnHide += OnHelpToolsDisplayerHide;
            }
            else
            {
                helpToolsDisplayer.HideHelp();
            }
        }

        /// <summary>
        /// This works the same way as OnHelpDisplayerHide, but for the tools help and its toggle.
        /// </summary>
        private void OnHelpToolsDisplayerHide()
        {
            if (helpToolsDisplayer != null)
            {
                helpToolsDisplayer.OnHide -= OnHelpToolsDisplayerHide;
            }
            helpToolsToggle.Toggle.isOn = false;
        }

        private void OnHandToggleChanged(bool isOn)
        {
            teacherMode.AllowSeeHand = isOn;
        }

        private void OnRubberToggleChanged(bool isOn)
        {
            rubber.IsActive = isOn;
        }
    }
}
