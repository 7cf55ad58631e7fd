/*
 * Runs the user type selection screen after refreshing the minimal app version. When the app is
 * current, a selection is stored in the user type manager and sets complete, and Flow returns that
 * stored value after Play finishes. When the app is outdated, the event is logged to analytics and
 * selections only open the outdated-app dialog.
 */
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.AppVersion;
using TalreLin.AccountServices.Login.Views;
using TalreLin.AccountServices.StatusMenu.Controllers;
using TalreLin.Analytics;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Login.Controllers
{
    public class UserTypeSelectionMenuController : ScreenController<UserTypeSelectionMenuView>
    {
        [Inject] private IUserTypeManager userTypeManager;
        [Inject] private AppVersionManager appVersionManager;
        [Inject] private IAnalytics analytics;

        [SerializeField] OutdatedAppDialogController outdatedAppDialogController = default;


        /// <summary>
        /// Hides the base Flow with a version that returns the stored user type. The version
        /// refresh is awaited first, so IsOutdated decides which handler is attached.
        /// </summary>
        public new async UniTask<UserType> Flow(CancellationToken cancellationToken = default)
        {
            await appVersionManager.RefreshMinimalVersionAsync();

            if (appVersionManager.IsOutdated)
            {
                OnOutdatedApp();
            }
            else
            {
                Screen.OnUserTypeSelection += OnUserTypeSelection;
            }

            await base.Play(cancellationToken);

            return userTypeManager.UserType;
        }

        private void OnDestroy()
        {
            // Both handlers are removed because which one was attached depends on the version
            // check.
            Screen.OnUserTypeSelection -= OnUserTypeSelection;
            Screen.OnUserTypeSelection -= OnOutdatedAppControlAttempt;
        }

        private void OnOutdatedAppControlAttempt(UserType userType)
        {
            outdatedAppDialogController.DisplayDialog();
        }

        private void OnUserTypeSelection(UserType userType)
        {
            // Loading stays on until Refresh turns it off.
            Screen.ToggleLoading(true);
            userTypeManager.UserType = userType;
            complete = true;
        }

        public void Refresh()
        {
            Screen.ToggleLoading(false);
        }
        
        public void SetVisible(bool visible)
        {
            screen.SetVisible(visible);
        }

        private void OnOutdatedApp()
        {
            Debug.Log($"App is outdated. Current version: {appVersionManager.CurrentVersion.Value}. Minimal version required: {appVersionManager.MinimalVersion.Value}");
            analytics.LogEvent("Use Outdated App", new Dictionary<string, object>
            {
                {"current_app_version", appVersionManager.CurrentVersion.Value},
                {"minimal_app_version", appVersionManager.MinimalVersion.Value},
            });
            Screen.OnUserTypeSelection += OnOutdatedAppControlAttempt;
        }
    }
}
