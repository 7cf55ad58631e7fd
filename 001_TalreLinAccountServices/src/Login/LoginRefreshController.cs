/*
 * Checks the login session when the app resumes after enough idle time or when a listed scene
 * loads, and forces a logout when that check throws LoginAccessException. The installers bind
 * Settings only for LoginRefreshController and bind it by its interfaces as a singleton, so
 * Zenject calls Initialize to subscribe to scene loads and Dispose to unsubscribe. The
 * cancellationTokenSource field doubles as a busy flag, so a check started while another is
 * running returns at once. A spinner covers slow checks and is hidden again in the finally block
 * whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.ApplicationEvents;
using TalreLin.SceneFieldUtility;
using TalreLin.Views.Spinners;
using UnityEngine;
using UnityEngine.SceneManagement;
using VALROVIA.LoginAccess;
using Zenject;

namespace TalreLin.AccountServices.Login
{
    public class LoginRefreshController : IApplicationResumeHandler, IInitializable, IDisposable
    {
        /// <summary>
        /// simulateExpired makes every check wait simulateExpiredDelay seconds and then fail,
        /// exercising the forced logout path; the delays and interval are in seconds.
        /// </summary>
        [Serializable]
        public class Settings
        {
            public bool simulateExpired;
            public float simulateExpiredDelay = 2;
            public int onResumeIntervalSeconds = 10;
            public int refreshLoginSceneLogoutDelay = 2;
            public List<SceneField> refreshLoginScenes;
            public bool debugLog = true;
        }

        /// <summary>
        /// LazyInject defers resolving the controller until Login first reads Value.
        /// </summary>
        private readonly LazyInject<ILoginAccessController> loginAccessController;
        private readonly SpinnerView spinnerView;
        private readonly Settings settings;
        /// <summary>
        /// Non-null exactly while CheckLogoutRefresh is running; it is both the running check's
        /// token source and the guard against overlapping checks.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        public ILoginAccessController Login => loginAccessController.Value;

        public LoginRefreshController(
            LazyInject<ILoginAccessController> loginAccessController,
            SpinnerView spinnerView,
            Settings settings)
        {
            this.loginAccessController = loginAccessController;
            this.spinnerView = spinnerView;
            this.settings = settings;
        }

        /// <summary>
        /// logoutDelay is the number of seconds waited before the forced logout: 0 from a resume,
        /// refreshLoginSceneLogoutDelay from a scene load.
        /// </summary>
        private async UniTask CheckLogoutRefresh(int logoutDelay = 0)
        {
            if (!Login.LoggedIn)
            {
                DebugLog("===> CheckLogoutRefresh returns because not logged in");
                return;
            }

            // A second trigger during a running check is dropped rather than queued, e.g. a scene
            // load right after a resume.
            if (cancellationTokenSource != null)
            {
                DebugLog("===> CheckLogoutRefresh returns because already checking");
                return;
            }

            cancellationTokenSource = new CancellationTokenSource();
            DebugLog($"===> Login session check. User: {Login.CurrentUser.Id}");
            try
            {
                // The simulated path throws LoginAccessException on purpose so the catch below
                // runs the same logout as a real expiry.
                if (settings.simulateExpired)
                {
                    if (settings.simulateExpiredDelay > 0)
                    {
                        spinnerView.SetVisible(true, this);
                    }
                    await UniTask.Delay(TimeSpan.FromSeconds(settings.simulateExpiredDelay));
                    throw new LoginAccessException("simulated kick out");
                }

                // The spinner is shown only when the session is already known to be expired; a
                // plain check runs without it.
                if (Login.SessionExpired)
                {
                    spinnerView.SetVisible(true, this);
                }
                await Login.CheckOrRefreshSession(cancellationTokenSource.Token);
                DebugLog("===> CheckLogoutRefresh, check or refresh ended");
            }
            catch (LoginAccessException e)
            {
                // This message logs the CurrentUser object, not its Id as the start message does.
                DebugLog($"===> Login session expired, logging out. User: {Login.CurrentUser}");
                await UniTask.Delay(TimeSpan.FromSeconds(logoutDelay)); // Remove ProfileLockSystem log noise when refreshing scenes
                // forceLogout is true, and the student and teacher controllers in this document
                // skip their pre-logout synchronization in that case.
                await Login.Logout(cancellationTokenSource.Token, forceLogout: true);
                DebugLog("===> CheckLogoutRefresh, logout finalized");
            }
            catch (Exception other)
            {
                Debug.LogException(other);
            }
            finally
            {
                // Clearing the field here lets the next trigger start a new check; hiding the
                // spinner is harmless when it was never shown.
                cancellationTokenSource.Dispose();
                cancellationTokenSource = null;
                spinnerView.SetVisible(false, this);
                DebugLog("===> CheckLogoutRefresh finally");
            }
        }

        private void DebugLog(string message)
        {
            if (settings.debugLog)
            {
                Debug.Log($"{message}");
            }
        }

        public void OnApplicationResume(TimeSpan inactivity)
        {
            DebugLog($"===> {GetType().Name} OnApplicationResume: inactivity {inactivity.TotalSeconds} > settings.interval {settings.onResumeIntervalSeconds}");
            // Strictly greater: with an interval of 10, an inactivity of 12 s starts a check,
            // exactly 10 s does not.
            if (inactivity.TotalSeconds > settings.onResumeIntervalSeconds)
            {
                // Fire-and-forget; failures are handled inside CheckLogoutRefresh.
                CheckLogoutRefresh().Forget();
            }
        }

        public void Initialize()
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Scenes are matched by name only, so any load mode, additive included, triggers the
            // check.
            if (settings.refreshLoginScenes.Any((s) => s.SceneName == scene.name))
            {
                CheckLogoutRefresh(settings.refreshLoginSceneLogoutDelay).Forget();
            }
        }

        public void Dispose()
        {
            // Unsubscribing stops the singleton from reacting to scene loads after its container
            // is disposed.
            SceneManager.sceneLoaded -= OnSceneLoaded;
            cancellationTokenSource?.Dispose();
        }
    }

    /// <summary>
    /// Exposes Settings in the Unity inspector and hands them to the plain installer.
    /// </summary>
    public class LoginRefreshControllerMonoInstaller : MonoInstaller
    {
        [SerializeField] public LoginRefreshController.Settings settings;
        public override void InstallBindings()
        {
            LoginRefreshControllerInstaller.Install(Container, settings);
        }
    }

    public class LoginRefreshControllerInstaller : Installer<LoginRefreshController.Settings, LoginRefreshControllerInstaller>
    {
        private readonly LoginRefreshController.Settings settings;

        public LoginRefreshControllerInstaller(LoginRefreshController.Settings settings)
        {
            this.settings = settings;
        }

        public override void InstallBindings()
        {
            // WhenInjectedInto keeps this Settings instance from satisfying any other Settings
            // request in the container.
            Container.BindInstance(settings).WhenInjectedInto<LoginRefreshController>();
            // Binding by interfaces registers IApplicationResumeHandler, IInitializable and
            // IDisposable, which is how Initialize and Dispose get called.
            Container.BindInterfacesTo<LoginRefreshController>().AsSingle();
        }
    }
}
