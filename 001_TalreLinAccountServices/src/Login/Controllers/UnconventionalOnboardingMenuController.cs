/*
 * Drives an onboarding screen that sends the user to the backend's classes page in a browser, then
 * waits until the user belongs to at least one group. OnGoToTalreLinAccount opens the page and
 * starts calling GetGroupsInfo every four seconds while loopRequest is set. It also shows a wait
 * dialog whose cancel choice stops the polling. Once a check finds a group, the screen completes.
 */
using System;
using TalreLin.AccountServices.Backend;
using TalreLin.AccountServices.Login.Views;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.UserDialog;
using TalreLin.AccountServices.UserDialog.Choice;
using UniRx;
using UnityEngine;
using VALROVIA.Backend.UserBackend;
using VALROVIA.Glocalization;
using Zenject;

namespace TalreLin.AccountServices.Login.Controllers
{
    public class UnconventionalOnboardingMenuController : ScreenController<UnconventionalOnboardingMenuView>
    {
        [Inject] private BackendSettings backendSettings;
        [Inject] private IUserDialogManager userDialog;
        [Inject] private LocalizationManager localizationManager;
        [Inject] private IGroupService groupService;

        private readonly float delayBetweenLoopIterations = 4.0f;
        /// <summary>
        /// Set when the browser is opened and cleared on cancel or destroy. Each pending check
        /// reads it before it schedules another.
        /// </summary>
        private bool loopRequest;
        private IDisposable userDialogDisposable;

        private void Start()
        {
            Screen.OnGoToTalreLinAccount += OnGoToTalreLinAccount;
        }

        private void OnDestroy()
        {
            Screen.OnGoToTalreLinAccount -= OnGoToTalreLinAccount;
            loopRequest = false;
            userDialogDisposable?.Dispose();
        }

        private void CancelVerification()
        {
            // One more check starts before the flag is cleared. A check that resumes after its
            // request sees the flag off and does not reschedule, but it still completes if groups
            // now exist.
            Screen.Refresh();
            UserGroupCountVerification().Forget();
            loopRequest = false;
        }

        private async UniTask UserGroupCountVerification()
        {
            try
            {
                var groupsInfo = await groupService.GetGroupsInfo();

                if (groupsInfo.Length == 0 && loopRequest)
                {
                    await UniTask.Delay(TimeSpan.FromSeconds(delayBetweenLoopIterations), ignoreTimeScale: false,
                        PlayerLoopTiming.Update);
                    // Unity's null comparison is true once the component is destroyed, so no new
                    // check starts after OnDestroy.
                    if (loopRequest && this != null)
                    {
                        UserGroupCountVerification();
                    }
                }

                if (groupsInfo.Length != 0 && this != null)
                {
                    Complete();
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
        }

        private void OnGoToTalreLinAccount()
        {
            Application.OpenURL(backendSettings.host + "/classes");
            loopRequest = true;
            UserGroupCountVerification();

            userDialogDisposable = userDialog
                .RequestChoice(null, localizationManager.Get<string>(
                    "TalreLin.UnconventionalOnboardingMenu.WaitMessage"), localizationManager.Get<string>("TalreLin.Cancel"))
                .CatchIgnore()
                .Subscribe(_ => { CancelVerification(); });
        }
    }
}
