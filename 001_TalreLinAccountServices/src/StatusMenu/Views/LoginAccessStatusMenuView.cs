/*
 * A status menu panel that opens from a login-access button or user view and sends each of its
 * buttons to another screen. Most button handlers hide this menu and show a dialog or view in its
 * place. The class-code and change-profile buttons raise events for outside code instead. Start
 * subscribes to every button and to teacher-mode changes, and records the frame's initial layout.
 * Refresh restores that layout when teacher mode is on and the user is not a student, and
 * OnDestroy removes each subscription.
 */
using System;
using System.Linq;
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Login.Controllers;
using TalreLin.AccountServices.Login.Views;
using TalreLin.AccountServices.Profiles.Views;
using TalreLin.AccountServices.TeacherAccess;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.StatusMenu.Views
{
    public class LoginAccessStatusMenuView : View, IProfileView
    {
        /// <summary>
        /// Raised by the change-profile button. The menu itself stays visible.
        /// </summary>
        public event Action OnChangeProfile;
        /// <summary>
        /// Raised only when the profile has exactly one group, with that group as argument.
        /// </summary>
        public event Action<ProfileViewData.Group> OnDisplayClassCode;

        [global::Zenject.Inject] private IUserTypeManager userTypeManager;
        [global::Zenject.Inject] private TeacherMode teacherMode;
        /// <summary>
        /// May be absent. Start hides the setting button in that case.
        /// </summary>
        [global::Zenject.Inject(Optional = true)] private ISettingsMenuView settingsMenuView;

        [SerializeField] private LoginAccessButton loginAccessButton;
        [SerializeField] private LoginAccessUserView loginAccessUserView;
        [SerializeField] protected Button closeButton;
        [SerializeField] private Button displayClassCodeButton;
        [SerializeField] private Button changeProfileButton;
        [SerializeField] private Button goToClassManagementButton;
        [SerializeField] private Button goToAccountManagementButton;
        [SerializeField] private Button goToTeacherGuideButton;
        [SerializeField] private Button joinNewClassButton;
        [SerializeField] private Button logoutButton;
        [SerializeField] private Button settingMenuButton;
        [SerializeField] private Button accessibilityMenuButton;
        [SerializeField] private Button applicationQuitButton;
        [SerializeField] private LoginAccessSimpleDialogView classManagementDialog;
        [SerializeField] private LoginAccessSimpleDialogView accountManagementDialog;
        [SerializeField] private LoginAccessSimpleDialogView teacherGuideDialog;
        [SerializeField] private LoginAccessSimpleDialogView applicationQuitDialog;
        [SerializeField] private View waitingView;
        [SerializeField] private View classesListDialog;
        [SerializeField] private View joinANewClassDialog;
        [SerializeField] private View accessibilityMenuView;
        [SerializeField] private LoginAccessSimpleDialogView logoutDialog;
        [SerializeField] private RectTransform frame;

        /// <summary>
        /// Set from outside. The class-code handler reads its groups list.
        /// </summary>
        public ProfileViewData Profile { get; set; }

        public Button LogoutButton => logoutButton;
        
        private void OnChangeProfileButtonClicked()
        {
            // Handlers decide what happens next; nothing here hides the menu.
            OnChangeProfile?.Invoke();
        }

        /// <summary>
        /// Captured in Start from the frame as set in the inspector, and written back by Refresh.
        /// </summary>
        private Vector2 initialFrameAnchorMax;
        private Vector2 initialFrameAnchorMin;
        private Vector2 initialFrameSizeDelta;

        public override void Start()
        {
            base.Start();

            if (loginAccessButton != null)
            {
                // Both open sources are optional and route to OnOpen.
                loginAccessButton.onClick += OnOpen;
            }

            if (loginAccessUserView != null)
            {
                loginAccessUserView.onActioned += OnOpen;
            }

            // Any change in teacher mode re-runs Refresh.
            teacherMode.onTeacherModeChanged += OnTeacherModeChanged;

            closeButton.onClick.AddListener(OnClose);
            displayClassCodeButton.onClick.AddListener(OnDisplayClassCodeButtonClicked);
            changeProfileButton.onClick.AddListener(OnChangeProfileButtonClicked);
            goToClassManagementButton.onClick.AddListener(OnGoToClassManagementButtonClicked);
            // The account-management button is optional, as is the accessibility button below.
            if(goToAccountManagementButton)
                goToAccountManagementButton.onClick.AddListener(OnGoToAccountManagementButtonClicked);
            goToTeacherGuideButton.onClick.AddListener(OnGoToTeacherGuideButtonClicked);
            applicationQuitButton.onClick.AddListener(OnQuitButtonClicked);
            joinNewClassButton.onClick.AddListener(OnJoinNewClassButtonClicked);
            logoutButton.onClick.AddListener(OnLogoutButtonClicked);
            settingMenuButton.onClick.AddListener(OnSettingButtonClicked);
            accessibilityMenuButton?.onClick.AddListener(OnAccessibilityButtonClicked);
            
            // Captured before the Refresh call below, so Refresh restores the inspector layout and
            // not a layout changed at runtime.
            initialFrameAnchorMax  = frame.anchorMax;
            initialFrameAnchorMin = frame.anchorMin;
            initialFrameSizeDelta = frame.sizeDelta;
            // The setting button is shown only when a settings menu was injected, so its click
            // handler is reachable only when settingsMenuView is set.
            settingMenuButton.gameObject.SetActive(settingsMenuView != null);
            Refresh();
        }

        /// <summary>
        /// The flag is ignored; Refresh reads the current teacher mode and user type itself.
        /// </summary>
        private void OnTeacherModeChanged(bool teacherMode)
        {
            Refresh();
        }

        private void OnDisplayClassCodeButtonClicked()
        {
            // With exactly one group, the menu stays open, shows the waiting view and hands that
            // group to listeners. With 0 or 3 groups, the menu hides and shows the classes list.
            if (Profile.groups.Count == 1)
            {
                DisplayWaitingView(true);
                OnDisplayClassCode?.Invoke(Profile.groups.First());
                return;
            }

            SetVisible(false);
            classesListDialog.SetVisible(true);
        }

        /// <summary>
        /// Public so that listeners of OnDisplayClassCode can hide the waiting view when their work
        /// ends.
        /// </summary>
        public void DisplayWaitingView(bool display)
        {
            waitingView.SetVisible(display);
        }

        private void OnGoToClassManagementButtonClicked()
        {
            SetVisible(false);
            classManagementDialog.SetVisible(true);
        }
        
        private void OnGoToAccountManagementButtonClicked()
        {
            SetVisible(false);
            accountManagementDialog.SetVisible(true);
        }

        private void OnGoToTeacherGuideButtonClicked()
        {
            SetVisible(false);
            teacherGuideDialog.SetVisible(true);
        }

        private void OnJoinNewClassButtonClicked()
        {
            SetVisible(false);
            joinANewClassDialog.SetVisible(true);
        }

        private void OnQuitButtonClicked()
        {
            SetVisible(false);
            applicationQuitDialog.SetVisible(true);
        }

        private void OnLogoutButtonClicked()
        {
            SetVisible(false);
            // The logout dialog may be unassigned. The menu still hides.
            logoutDialog?.SetVisible(true);
        }

        private void OnSettingButtonClicked()
        {
            SetVisible(false);
            settingsMenuView.SetVisible(true);
        }

        private void OnAccessibilityButtonClicked()
        {
            SetVisible(false);
            accessibilityMenuView.SetVisible(true);
        }

        private void Refresh()
        {
            // Only restores the layout and never changes it otherwise. For a student, or with
            // teacher mode off, the frame keeps whatever layout it has.
            if (userTypeManager.UserType != UserType.Student && teacherMode.Active)
            {
                frame.anchorMax = initialFrameAnchorMax ;
                frame.anchorMin = initialFrameAnchorMin;
                frame.sizeDelta = initialFrameSizeDelta;
            }
        }

        private void OnClose()
        {
            SetVisible(false);
        }

        private void OnOpen()
        {
            // Requests that arrive while this object is inactive in the hierarchy are ignored.
            if (gameObject.activeInHierarchy)
            {
                SetVisible(true);
            }
        }

        private void OnDestroy()
        {
            if (loginAccessButton != null)
            {
                loginAccessButton.onClick -= OnOpen;
            }

            if (loginAccessUserView != null)
            {
                loginAccessUserView.onActioned -= OnOpen;
            }

            // Each removal is guarded so teardown continues when a reference is missing.
            if (teacherMode != null)
            {
                teacherMode.onTeacherModeChanged -= OnTeacherModeChanged;
            }

            closeButton?.onClick.RemoveListener(OnClose);
            displayClassCodeButton?.onClick.RemoveListener(OnDisplayClassCodeButtonClicked);
            changeProfileButton?.onClick.RemoveListener(OnChangeProfileButtonClicked);
            goToClassManagementButton?.onClick.RemoveListener(OnGoToClassManagementButtonClicked);
            goToAccountManagementButton?.onClick.RemoveListener(OnGoToAccountManagementButtonClicked);
            goToTeacherGuideButton?.onClick.RemoveListener(OnGoToTeacherGuideButtonClicked);
            applicationQuitButton?.onClick.RemoveListener(OnQuitButtonClicked);
            joinNewClassButton?.onClick.RemoveListener(OnJoinNewClassButtonClicked);
            logoutButton?.onClick.RemoveListener(OnLogoutButtonClicked);
            settingMenuButton?.onClick.RemoveListener(OnSettingButtonClicked);
            accessibilityMenuButton?.onClick.RemoveListener(OnAccessibilityButtonClicked);
        }
    }
}
