/*
 * Wraps a ToggleGroup and listens to every child Toggle, raising OnChange with the group's active
 * toggle whenever one turns on. SetActiveToggle chooses a toggle by GameObject name while this
 * class's listener is detached, so OnChange fires only if the caller asks for notification through
 * the group.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using valrovia.ViewSystem;

namespace TalreLin.School.Core.Menus.ControlPanel.View
{
    public class ControlPanelToggleGroupItemView : ControlPanelItemView
    {
        [SerializeField]
        private ToggleGroup toggleGroup;
        /// <summary>
        /// Returns null when no toggle in the group is on.
        /// </summary>
        public Toggle Active => toggleGroup.ActiveToggles().FirstOrDefault();

        private Toggle[] toggles;
        public delegate void ChangedEventHandler(Toggle newActive);
        public event ChangedEventHandler OnChange;

        public override void Awake()
        {
            base.Awake();
            toggles = GetComponentsInChildren<Toggle>();
            foreach (var t in toggles)
            {
                t.onValueChanged.AddListener(OnToggleValueChanged);
            }
        }

        private void OnToggleValueChanged(bool isOn)
        {
            // Switching toggles reports one going off and another going on. Ignoring the off calls
            // raises OnChange once per switch.
            if (!isOn)
            {
                return;
            }

            DoOnChange(Active);
        }

        private void OnDestroy()
        {
            // toggles stays null if Awake never ran, for example on an object that was never
            // active.
            if (toggles == null)
            {
                return;
            }

            foreach (var t in toggles)
            {
                if (t)
                {
                    t.onValueChanged.RemoveListener(OnToggleValueChanged);
                }
            }
        }

        protected virtual void DoOnChange(Toggle newActive)
        {
            OnChange?.Invoke(newActive);
        }

        /// <summary>
        /// If several toggles share the name, the last one wins. If none match, no toggle changes
        /// state.
        /// </summary>
        public void SetActiveToggle(string name, bool notify = false)
        {
            // disable listeners before
            foreach(var t in toggles)
            {
                t.onValueChanged.RemoveListener(OnToggleValueChanged);
            }

            Toggle newActive = null;
            foreach(var t in toggles)
            {
                if (t.name == name)
                {
                    newActive = t;
                }
            }

            if (newActive)
            {
                // The listener is detached at this point, so turning everything off and the match
                // on does not raise OnChange here.
                toggleGroup.SetAllTogglesOff(true);
                newActive.isOn = true;
            }

            if (notify && newActive)
            {
                toggleGroup.NotifyToggleOn(newActive, true);
            }

            // activate listeners afterwards
            toggles.ToList().ForEach(t => t.onValueChanged.AddListener(OnToggleValueChanged));
        }
    }
}
