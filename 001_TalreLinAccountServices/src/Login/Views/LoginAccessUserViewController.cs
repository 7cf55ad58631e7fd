/*
 * Keeps a login status view in step with the login access controller, and makes the status menu's
 * logout button start a teacher-access request. Initialize paints the view, subscribes to user
 * changes and starts a session check that repaints when done. Dispose undoes these steps and
 * cancels all three token sources. RefreshStateAsync shows Progress, then either logs out through
 * a dialog when the session is valid or refreshes an expired session, and it always repaints at
 * the end. Refresh is the only place that writes login state to the view, and it is virtual so
 * subclasses can add to it.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Login.Utilities;
using TalreLin.AccountServices.StatusMenu.Views;
using TalreLin.AccountServices.TeacherAccess;
using TalreLin.AccountServices.UserDialog;
using VALROVIA.LoginAccess;
using UniRx;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Login.Views
{
    public class LoginAccessUserViewController : IInitializable, System.IDisposable
    {
        protected readonly VALROVIA.LoginAccess.ILoginAccessController loginAccess;
        private readonly LoginAccessSimpleDialogView simpleDialogView;
        private readonly IUserDialogManager userDialog;
        private readonly TeacherModeViewController teacherAccess;
        private readonly LoginAccessStatusMenuView loginAccessStatusMenuView;

        private readonly CompositeDisposable compositeDisposable = new CompositeDisposable();

        /// <summary>
        /// Lifetime token for the whole controller. It is cancelled only in Dispose, and Refresh
        /// checks it to stop touching the view afterwards.
        /// </summary>
        protected CancellationTokenSource CancellationTokenSource { get; } = new CancellationTokenSource();
        /// <summary>
        /// Replaced on each RefreshStateAsync call, and the previous one is cancelled so an earlier
        /// request is abandoned when a new one starts.
        /// </summary>
        private CancellationTokenSource requestCancellation;
        private CancellationTokenSource requestAccessCancellation;
        
        public LoginAccessUserViewController(
            VALROVIA.LoginAccess.ILoginAccessController loginAccess,
            LoginAccessUserView loginAccessUserView,
            LoginAccessSimpleDialogView simpleDialogView,
            IUserDialogManager userDialog,
            TeacherModeViewController teacherAccess,
            LoginAccessStatusMenuView loginAccessStatusMenuView)
        {
            this.loginAccess = loginAccess;
            UserView = loginAccessUserView;
            this.simpleDialogView = simpleDialogView;
            this.userDialog = userDialog;
            this.teacherAccess = teacherAccess;
            this.loginAccessStatusMenuView = loginAccessStatusMenuView;
        }
        
        protected LoginAccessUserView UserView { get; }
        /// <summary>
        /// Inferred from the view itself: a Progress status is taken to mean a request is running.
        /// </summary>
        protected bool IsRequestInProgress => UserView.Status.State == LoginAccessStatusView.ViewState.Progress;

        public virtual void Initialize()
        {
            Refresh();

            loginAccess.OnCurrentUserChanged += OnCurrentUserChanged;
            
            loginAccess.CheckOrRefreshSession(CancellationTokenSource.Token)
                .ContinueWith(_ => Refresh());
            
            loginAccessStatusMenuView.LogoutButton.onClick.AddListener(OnLoginAccessUserViewActioned);
        }

        public void Dispose()
        {
            if (loginAccess != null)
            {
                loginAccess.OnCurrentUserChanged -= OnCurrentUserChanged;
            }

            if (loginAccessStatusMenuView != null)
            {
                loginAccessStatusMenuView.LogoutButton.onClick.RemoveListener(OnLoginAccessUserViewActioned);
            }

            requestCancellation?.Cancel();
            requestCancellation?.Dispose();

            CancellationTokenSource.Cancel();
            CancellationTokenSource.Dispose();
            compositeDisposable.Dispose();

            requestAccessCancellation?.Cancel();
            requestAccessCancellation?.Dispose();
        }

        private void OnLoginAccessUserViewActioned()
        {
            TeacherAccessRequestAsync().Forget();
        }

        private async UniTask TeacherAccessRequestAsync()
        {
            // Cancelling the previous token before replacing it means repeated presses leave only
            // the latest request live.
            requestAccessCancellation?.Cancel();
            requestAccessCancellation = new CancellationTokenSource();
            // SuppressCancellationThrow turns cancellation into a result instead of an exception.
            // The state refresh runs only when the awaited value is false.
            if (!await teacherAccess.RequestAccess(requestAccessCancellation.Token).SuppressCancellationThrow())
            {
                RefreshStateAsync().Forget();
            }
        }

        private void RefreshState() => RefreshStateAsync().Forget();

        private async UniTask RefreshStateAsync()
        {
            requestCancellation?.Cancel();
            requestCancellation = new CancellationTokenSource();

            // Caps the request at 2000 seconds. The token is also cancelled by the next call or by
            // Dispose.
            requestCancellation.CancelAfterSlim(System.TimeSpan.FromSeconds(2000));
            
            // The linked token ends the logout when the controller is disposed, or when this
            // request is superseded or times out.
            var tokenSource = CancellationTokenSource.CreateLinkedTokenSource(CancellationTokenSource.Token, requestCancellation.Token);
            try
            {
                UserView.Status.State = LoginAccessStatusView.ViewState.Progress;

                if (loginAccess.LoggedInAndSessionValid())
                {
                    // The method returns here, but the finally block still repaints the view.
                    await loginAccess.LogoutWithUserDialog(simpleDialogView, userDialog, 1, true, tokenSource.Token);
                    return;
                }

                if (loginAccess.LoggedIn && loginAccess.SessionExpired)
                {
                    await loginAccess.CheckOrRefreshSession(requestCancellation.Token);
                }
            }
            finally
            {
                // Runs on success, failure and cancellation alike, and replaces the Progress
                // status set above.
                Refresh();
            }
        }

        private void OnCurrentUserChanged(VALROVIA.Backend.UserBackend.IUserInfo currentUser) => Refresh();

        protected virtual void Refresh()
        {
            // Events and the session-check continuation can arrive after Dispose or after the
            // Unity view is destroyed, so those cases stop here.
            if (CancellationTokenSource.IsCancellationRequested || !UserView)
            {
                return;
            }
            
            UserView.ExplanationEnabled = !loginAccess.LoggedIn;
            if (loginAccess.LoggedIn)
            {
                UserView.UserName = loginAccess.CurrentUser.UserName;
                UserView.Status.State = LoginAccessStatusView.ViewState.Ok;
            }
            else
            {
                UserView.UserName = string.Empty;
                UserView.Status.State = LoginAccessStatusView.ViewState.Error;
            }
        }
    }
}
