/*
 * Ties a mode component to teacher mode and re-evaluates it through the base Refresh whenever the
 * mode changes. The handler is attached in Awake and removed in OnDestroy.
 */
using TalreLin.AccountServices.ModeComponents;
using Ralvania.Synchronization;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.TeacherAccess
{
    public class TeacherModeComponent : ModeComponent
    {
        [Inject]
        private TeacherMode mode;

        [SerializeField] private bool shouldDisableWithTeacherMode;

        protected override bool ShouldBeActive()
        {
            // With the flag false, the component is active while teacher mode is on; with it true,
            // only while teacher mode is off.
            return mode.Active == !shouldDisableWithTeacherMode;
        }

        protected void Awake()
        {
            mode.onTeacherModeChanged += OnTeacherModeChanged;
        }

        private void OnDestroy()
        {
            mode.onTeacherModeChanged -= OnTeacherModeChanged;
        }

        private void OnTeacherModeChanged(bool _activated)
        {
            Refresh();
        }
    }
}
