/*
 * Presents three buttons, each of which raises OnUserTypeSelection with the matching UserType and
 * leaves what happens next to subscribers. Listeners are added in Start and removed in OnDestroy.
 * ToggleLoading lets the subscriber show or hide the overlay and spinner together while it works.
 */
using System;
using TalreLin.AccountServices.Login.Controllers;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.AccountServices.Login.Views
{
    public class UserTypeSelectionMenuView : View
    {
        [Inject]
        private IInstantiator instantiator;

        [SerializeField]
        private Button studentButton;

        [SerializeField]
        private Button teacherButton;

        [SerializeField]
        private Button parentButton;
        
        [SerializeField]
        private View spinner;

        [SerializeField]
        private View overlay;

        /// <summary>
        /// Raised synchronously from the button handlers. Nothing here disables the buttons, so
        /// repeated clicks raise it repeatedly.
        /// </summary>
        public event Action<UserType> OnUserTypeSelection;

        private void OnStudentButtonClicked()
        {
            OnUserTypeSelection?.Invoke(UserType.Student);
        }

        private void OnTeacherButtonClicked()
        {
            OnUserTypeSelection?.Invoke(UserType.Teacher);
        }

        private void OnParentButtonClicked()
        {
            OnUserTypeSelection?.Invoke(UserType.Parent);
        }

        public override void Start()
        {
            base.Start();
            studentButton.onClick.AddListener(OnStudentButtonClicked);
            teacherButton.onClick.AddListener(OnTeacherButtonClicked);
            parentButton.onClick.AddListener(OnParentButtonClicked);
        }

        private void OnDestroy()
        {
            RemoveListeners();
        }

        private void RemoveListeners()
        {
            studentButton.onClick.RemoveListener(OnStudentButtonClicked);
            teacherButton.onClick.RemoveListener(OnTeacherButtonClicked);
            parentButton.onClick.RemoveListener(OnParentButtonClicked);
        }

        /// <summary>
        /// Both views follow the same flag, so callers pass true before a slow step and false after
        /// it.
        /// </summary>
        public void ToggleLoading(bool value)
        {
            overlay.SetVisible(value);
            spinner.SetVisible(value);
        }
    }
}
