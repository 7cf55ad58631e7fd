/*
 * Holds the on/off state of auto mode. Each click on the toggle flips the state, updates the
 * toggle and raises StatusChanged for any listener.
 */
namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View
{
    using System;
    using UnityEngine;

    public class GroupingPlatformAutoModeStateViewController : MonoBehaviour
    {
        [SerializeField] private GroupingPlatformAutoModeToggler toggle;
        public Action StatusChanged;

        private bool autoModeEnabled;

        public bool AutoModeEnabled
        {
            get => autoModeEnabled;
        }

        private void Start()
        {
            toggle.OnClick += OnClick;
        }

        public void Init(bool initialValue)
        {
            // Init does not raise StatusChanged, so listeners hear only about clicks.
            autoModeEnabled = initialValue;
            toggle.SetState(autoModeEnabled);
        }

        private void OnDestroy()
        {
            toggle.OnClick -= OnClick;
        }

        private void OnClick()
        {
            autoModeEnabled = !autoModeEnabled;
            Refresh();
        }

        private void Refresh()
        {
            toggle.SetState(autoModeEnabled);
            if (StatusChanged != null)
            {
                StatusChanged();
            }
        }
    }
}
