/*
 * Drives the teacher login screen. Zenject calls Initialize, which starts Play. Play shows a
 * spinner for half a second, then the view, and then tries to check or refresh an existing
 * session. Success starts the play session. Any other failure puts the view into login mode and
 * subscribes to its buttons. A login click waits 350 ms and logs in. Cancel stops the pending
 * login, and a failed login shows an error dialog. Dispose unsubscribes the buttons, cancels and
 * disposes both token sources, and closes the dialog subscription.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Login.Views;
using TalreLin.AccountServices.UserDialog;
using TalreLin.AccountServices.UserDialog.Choice;
using TalreLin.AccountServices.UserSession;
using TalreLin.Views.Spinners;
using UniRx;
using VALROVIA.Backend.UserBackend;
using VALROVIA.Glocalization;
using VALROVIA.LoginAccess;
using Zenject;

namespace TalreLin.AccountServices.Login.Controllers
{
    public class ScreenTeacherFlowController : IDisposable, IInitializable, IScreenFlowController
    {
        [Inject]
        private IUserPlaySessionManager userPlaySessionManager;

        [Inject]
        private ILoginAccessController loginAccessController;

        [Inject]
        private LoginAccessTeacherMenuView view;

        [Inject]
        private IUserDialogManager userDialog;

        [Inject]
        private LocalizationManager localizationManager;

        [Inject]
        private SpinnerView introSpinnerView;

        private readonly SerialDisposable userDialogSubscription = new SerialDisposable();

        private CancellationTokenSource refreshCancellation;
        private CancellationTokenSource loginCancellation;

        public void Initialize()
        {
            // The returned task is not awaited, and Play is called with the default token.
            Play();
        }

        public async UniTask Play(CancellationToken cancellationToken = default)
        {
            introSpinnerView.SetVisible(true);
            await UniTask.Delay(TimeSpan.FromSeconds(0.5), cancellationToken: cancellationToken);
            introSpinnerView.SetVisible(false);
            view.SetVisible(true);

            refreshCancellation = new CancellationTokenSource();
            try
            {
                // A cancelled refresh is only logged. It does not fall back to login mode.
                var firstAccessUser = await loginAccessController.CheckOrRefreshSession(refreshCancellation.Token);
                HandleSuccessfulLogin(firstAccessUser);
            }
            catch (OperationCanceledException)
            {
                UnityEngine.Debug.Log("Refresh cancelled");
            }
            catch (Exception)
            {
                // Any failure other than cancellation switches the view to manual login.
                SetupLogin();
            }
        }

        public void Dispose()
        {
            view.onLoginClicked -= OnLoginClicked;
            view.onCancelClicked -= OnCancelClicked;

            refreshCancellation?.Cancel();
            loginCancellation?.Cancel();

            refreshCancellation?.Dispose();
            loginCancellation?.Dispose();

            userDialogSubscription.Dispose();
        }

        private void SetupLogin()
        {
            view.StartLogin();
            // The button handlers are attached only here, after the refresh fails. Removing them
            // in Dispose has no effect if they were never attached.
            view.onLoginClicked += OnLoginClicked;
            view.onCancelClicked += OnCancelClicked;
        }

        private void OnLoginClicked()
        {
            Login();
        }

        private async void Login()
        {
            // Each click creates a new source, and Cancel and Dispose act on the latest one.
            loginCancellation = new CancellationTokenSource();
            var cancellationToken = loginCancellation.Token;

            // The 350 ms wait uses the same token as the login call.
            await UniTask.Delay(350, cancellationToken: cancellationToken);

            try
            {
                var userInfo = await loginAccessController.Login(cancellationToken);
                HandleSuccessfulLogin(userInfo);
            }
            catch (OperationCanceledException)
            {
                UnityEngine.Debug.Log("Login cancelled");
            }
            catch (Exception ex)
            {
                HandleFailedLogin(ex);
            }
        }

        private void OnCancelClicked()
        {
            loginCancellation?.Cancel();
        }

        private void HandleSuccessfulLogin(IUserInfo userInfo)
        {
            // The user info is not used. Success only starts the play session.
            userPlaySessionManager.Start();
        }

        private void HandleFailedLogin(Exception e)
        {
            view.HandleError();
            // Assigning a new subscription disposes the previous one, so repeated failed logins in
            // one lifetime each show their dialog.
            userDialogSubscription.Disposable = userDialog.RequestChoice("", e.Message, localizationManager.Get<string>("TalreLin.Ok")).CatchIgnore().Subscribe();
        }
    }
}
