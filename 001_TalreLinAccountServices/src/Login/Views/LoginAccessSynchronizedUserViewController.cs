/*
 * Extends the base login view controller so that the status indicator follows profile
 * synchronization state as well as login state. After the base setup, RefreshStatus reads the
 * manager's state stream until the shared token is cancelled. Before it maps each state onto the
 * view, it waits out any base-class request that is still in progress. Refresh re-applies the
 * current synchronization state after every base repaint, so that state overrides the base's
 * Ok/Error choice.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using TalreLin.AccountServices.StatusMenu.Views;
using TalreLin.AccountServices.TeacherAccess;
using TalreLin.AccountServices.UserDialog;
using Ralvania.Profiles;
using Ralvania.Synchronization;
using UnityEngine;

namespace TalreLin.AccountServices.Login.Views
{
    public class LoginAccessSynchronizedUserViewController : LoginAccessUserViewController
    {
        private readonly ISynchronizerManager<IProfile> profileSynchronizerManager;
        
        public LoginAccessSynchronizedUserViewController(
            VALROVIA.LoginAccess.ILoginAccessController loginAccess,
            LoginAccessUserView loginAccessUserView,
            ISynchronizerManager<IProfile> profileSynchronizerManager, 
            LoginAccessSimpleDialogView simpleDialogView,
            IUserDialogManager userDialog,
            TeacherModeViewController teacherAccess,
            LoginAccessStatusMenuView loginAccessStatusMenuView)
            : base(loginAccess, loginAccessUserView, simpleDialogView, userDialog, teacherAccess, loginAccessStatusMenuView)
        {
            this.profileSynchronizerManager = profileSynchronizerManager;
        }

        public override void Initialize()
        {
            base.Initialize();
            // Fire-and-forget: the stream loop runs until Dispose cancels the shared token.
            RefreshStatus().Forget();
        }

        private async UniTaskVoid RefreshStatus()
        {
            await profileSynchronizerManager.GetStateStream().ForEachAwaitAsync(
                async state =>
                {
                    if (CancellationTokenSource.IsCancellationRequested)
                    {
                        return;
                    }

                    // While a base-class request shows Progress and the user is not logged in, the
                    // state is held back so it doesn't hide the spinner. Once the user is logged
                    // in, the state is applied even mid-request.
                    await UniTask.WaitWhile(
                        () => IsRequestInProgress && !loginAccess.LoggedIn,
                        cancellationToken: CancellationTokenSource.Token);
                    
                    SetUserViewStateFromSynchronizationState(state);
                },
                CancellationTokenSource.Token
            );
        }

        private void SetUserViewStateFromSynchronizationState(SynchronizationState state)
        {
            // The Unity null check on UserView skips updates once the view object has been
            // destroyed.
            if (CancellationTokenSource.IsCancellationRequested || !UserView)
            {
                return;
            }
            
            // Any state not listed here leaves the status as it is.
            switch (state)
            {
                case SynchronizationState.Detecting:
                    UserView.Status.State = LoginAccessStatusView.ViewState.Progress;
                    break;
                case SynchronizationState.Disabled:
                case SynchronizationState.Error:
                    UserView.Status.State = LoginAccessStatusView.ViewState.Error;
                    break;
                case SynchronizationState.Synchronized:
                    UserView.Status.State = LoginAccessStatusView.ViewState.Ok;
                    break;
            }
        }

        protected override void Refresh()
        {
            base.Refresh();
            SetUserViewStateFromSynchronizationState(profileSynchronizerManager.GetState());
        }
    }
}
