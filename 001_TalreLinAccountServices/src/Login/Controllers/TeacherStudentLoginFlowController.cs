/*
 * Runs the login screens when the app starts. Zenject calls Initialize, which starts Play. Play
 * refreshes any existing session. A signed-in student is resumed through the welcome-back screen,
 * another signed-in user starts a session directly, and everyone else is sent to the user-type
 * selection flow. That flow picks a user type and logs in through the user dialog. It then takes
 * students through class joining and avatar choice, and takes teachers with no groups through
 * onboarding, before starting the play session. Screens wait on a token linked to
 * flowCancellation, which Dispose cancels, and failed selection attempts restart the flow unless
 * that token was cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.ExplorationMode;
using TalreLin.AccountServices.Login.Utilities;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.Profiles.Views;
using TalreLin.AccountServices.UserDialog;
using TalreLin.AccountServices.UserSession;
using TalreLin.Analytics;
using TalreLin.Views.Spinners;
using VALROVIA.Glocalization;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization;
using UnityEngine;
using VALROVIA.Backend.UserBackend;
using VALROVIA.LoginAccess;
using Zenject;
using Object = UnityEngine.Object;

namespace TalreLin.AccountServices.Login.Controllers
{
    /// <summary>
    /// Teacher and student login flow controller.
    /// </summary>
    public class TeacherStudentLoginFlowController : IInitializable, IDisposable, IScreenFlowController
    {
        /// <summary>
        /// Time for intern transitions between member method invocations.
        /// For example: TransitionDuration between PlayUserTypeSelection and UserDialog.
        /// </summary>
        private readonly float transitionDuration = 0.2f;

        /// <summary>
        /// Zenject fills these fields by injection before Initialize is called, and none of them is
        /// checked for null here.
        /// </summary>
        [Inject]
        private LocaleManager localeManager;
        [Inject]
        private SpinnerView spinnerView;
        [Inject]
        private IUserPlaySessionManager userPlaySessionManager;
        [Inject]
        private ISyncProfileManager profileManager;
        [Inject]
        private ILoginAccessController loginAccess;
        [Inject]
        private ILoginAccessForceLogoutController loginAccessForceLogout;
        [Inject]
        private IUserTypeManager userTypeManager;
        [Inject]
        private IUserDialogManager userDialog;
        [Inject]
        private IGroupService groupService;
        [Inject]
        private IExplorationClaimController explorationClaimController;
        [Inject]
        private ProfileAvatarBundle profileAvatarBundle;

        /// <summary>
        /// These are the menu controllers for the single screens that the flow shows and awaits one
        /// after another.
        /// </summary>
        [Inject]
        private UserTypeSelectionMenuController userTypeSelectionController;
        [Inject]
        private WelcomeBackMenuController welcomeBackController;
        [Inject]
        private AvatarSelectionMenuController avatarSelectionMenuController;
        [Inject]
        private JoinClassMenuController joinClassMenuController;
        [Inject]
        private UnconventionalOnboardingMenuController unConventionalOnBoardingMenuController;
        [Inject]
        private IAnalytics analytics;
        
        private CancellationTokenSource loginCancellation = null;
        /// <summary>
        /// Play creates a new one each time it is called, and Dispose cancels it, which stops any
        /// screen waiting on the linked token.
        /// </summary>
        private CancellationTokenSource flowCancellation = null;
        private IDisposable userDialogDisposable = null;
        private IDisposable cancelLoginDialogDisposable = null;
        private int playCount = 0;

        /// <summary>
        /// Play is not awaited here, so Initialize returns before the login flow finishes.
        /// </summary>
        public void Initialize()
        {
            Play();
        }

        public async UniTask Play(CancellationToken cancellationToken = default)
        {
            // Each call replaces flowCancellation, so Dispose reaches only the flow started by the
            // most recent Play.
            flowCancellation = new CancellationTokenSource();
            // The linked source cancels when either the caller's token or flowCancellation
            // cancels.
            var composite = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, flowCancellation.Token);
            Debug.Log($"===> Play: flow start. Request token {composite.Token.GetHashCode()}");
            try
            {
                spinnerView.SetVisible(true);

                // Judging by the log messages in the catches below, this throws LoginException
                // when there is no session and LoginAccessException when the refresh fails, and
                // both lead to the user-type selection flow.
                await loginAccess.CheckOrRefreshSession(composite.Token);

                await explorationClaimController.Refresh(cancellationToken: composite.Token);

                Debug.Log($"===> user is already logged in {loginAccess.CurrentUser}");
                // Only students get the profile checks and the welcome-back screen, and every
                // other user type skips to StartTeacherSession.
                if (userTypeManager.UserType == UserType.Student)
                {
                    // in case of students, the current profile may be missing
                    // we will force logout to regenerate it
                    if (profileManager.Current == null)
                    {
                        // The generic catch below handles this exception: it logs it and starts
                        // the user-type selection flow.
                        throw new InvalidOperationException("The current profile is null, forcing re-logging");
                    }

                    var profile = profileManager.Current;
                    // A cancellation is rethrown to the outer catch, which ends the flow, while
                    // any other sync failure is logged and the flow goes on with the local
                    // profile.
                    try
                    {
                        await profileManager.Synchronize(profile, cancellationToken: composite.Token);
                        profileManager.Update(profile);
                    }
                    catch (Exception e) when (!(e is OperationCanceledException))
                    {
                        Debug.Log($"Cannot synchronize after checkOrRefresh session, launch anyways. Exception({e.GetType()}): {e.Message}");
                    }

                    // dirty is set when a missing field gets a fallback, so the profile is pushed
                    // only if it changed. For example, an avatar of "none" becomes a random avatar
                    // name and dirty becomes true.
                    bool dirty = false;
                    if (string.IsNullOrEmpty(profile.GetAvatar()) || profile.GetAvatar() == "none")
                    {
                        Debug.Log("Falling back to a random avatar");
                        dirty = true;
                        profile.SetAvatar(profileAvatarBundle.GetRandomAvatar().name);
                    }

                    if (string.IsNullOrEmpty(profile.GetCultureName()))
                    {
                        Debug.Log("Falling back to default locale");
                        dirty = true;
                        profile.SetCulture(localeManager.DefaultLocaleUI);
                    }

                    if (dirty)
                    {
                        // Not awaited: the save runs in the background, and the welcome-back
                        // screen is shown without waiting for it.
                        profileManager.SynchronizedUpdate(profile, composite.Token).Forget();
                    }

                    await spinnerView.SetVisibleAsync(false).ToUniTask(cancellationToken: composite.Token);
                    // This pauses 200 ms after the spinner hides and before the next screen
                    // appears.
                    await UniTask.Delay(200, cancellationToken: composite.Token);
                    
                    await PlayWelcomeBack(cancellationToken: composite.Token);
                    return; // EXIT - do not play userTypeSelection menu
                }

                // Any user type other than student ends up here, starting the profile syncs and
                // the play session without any screens.
                await StartTeacherSession(cancellationToken);
            }
            catch (LoginException)
            {
                Debug.Log($"===> Play: No session to refresh, start login. Request Token {composite.Token.GetHashCode()}");
                // These awaits use the composite token, so a cancellation at this point throws out
                // of Play instead of showing the selection screen.
                await spinnerView.SetVisibleAsync(false).ToUniTask(cancellationToken: composite.Token);
                await UniTask.Delay(200, cancellationToken: composite.Token);
                
                // Not awaited: the selection flow runs on its own and Play returns at once. It
                // gets the composite token, so flowCancellation still reaches it.
                PlayUserTypeSelection(composite.Token);
            }
            catch(LoginAccessException)
            {
                Debug.Log($"===> Play: Could not refresh token. Request Token {composite.Token.GetHashCode()}");
                await spinnerView.SetVisibleAsync(false).ToUniTask(cancellationToken: composite.Token);
                await UniTask.Delay(200, cancellationToken: composite.Token);
                
                PlayUserTypeSelection(composite.Token);
            }
            catch (OperationCanceledException)
            {
                // A cancellation ends the flow quietly, with nothing shown to the user.
                Debug.Log($"===> Play: Cancelled. Request Token {composite.Token.GetHashCode()}");
                return; // EXIT do not play userTypeSelection menu
            }
            catch (Exception e)
            {
                // Any other failure, including the null-profile exception above, is wrapped in a
                // LoginAccessException and logged, and then the user picks a type and logs in
                // again.
                Debug.LogException(new LoginAccessException($"===> {nameof(Play)}: Unexpected exception during already logged in user initialization. " +
                    $"Request Token {composite.Token.GetHashCode()}. Exception: {e.GetType()}, {e.Message}", e));
                await spinnerView.SetVisibleAsync(false).ToUniTask(cancellationToken: composite.Token);
                await UniTask.Delay(200, cancellationToken: composite.Token);
                
                PlayUserTypeSelection(composite.Token);
            }
        }
        
        private async UniTask StartStudentSession(CancellationToken cancellationToken)
        {
            Debug.Log($"===> StartStudentSession. Request Token {cancellationToken.GetHashCode()}");
            // The token appears only in the log, since Start is called without it.
            await userPlaySessionManager.Start();
        }

        private async UniTask StartTeacherSession(CancellationToken cancellationToken)
        {
            Debug.Log($"===> StartTeacherSession. Request Token {cancellationToken.GetHashCode()}");

            // Each profile sync is fire-and-forget, so the session starts without waiting for the
            // syncs and their failures are not seen here.
            foreach (var profile in profileManager)
            {
                profileManager.Synchronize(profile, cancellationToken).Forget();
            }
            await userPlaySessionManager.Start();
        }

        private async UniTask PlayWelcomeBack(CancellationToken cancellationToken = default)
        {
            try
            {
                Debug.Log($"===> PlayWelcomeBack. Request Token {cancellationToken.GetHashCode()}");
                
                // If the welcome-back screen or the session start throws, the user is treated as
                // not being the welcomed one.
                await welcomeBackController.Play(cancellationToken);
                await userPlaySessionManager.Start();
            }
            catch (Exception e) when (!cancellationToken.IsCancellationRequested)
            {
                // The filter lets the exception escape when the token was cancelled. Otherwise a
                // still signed-in user is logged out before the selection flow logs someone in.
                if (loginAccess.LoggedIn)
                {
                    await loginAccessForceLogout.ForceLogout();
                }

                Debug.Log($"====> PlayWelcomeBack. User is not the welcomed one. Request Token {cancellationToken.GetHashCode()} {e.Message}");
                // Not awaited, so PlayWelcomeBack returns as soon as the selection flow has
                // started.
                PlayUserTypeSelection(cancellationToken);
            }
        }

        /// <summary>
        /// Play UserTypeSelection screen flow until initial user type selection and setup.
        /// </summary>
        private async UniTask PlayUserTypeSelection(CancellationToken token = default)
        {
            try
            {
                Debug.Log($"===> {nameof(PlayUserTypeSelection)}. Request Token {token.GetHashCode()}");

                // This waits transitionDuration (0.2 s) before showing the selection screen.
                await UniTask.Delay(TimeSpan.FromSeconds(transitionDuration), cancellationToken: token);

                // The selected type is stored before login, and the branches below read it back
                // from userTypeManager.
                userTypeManager.UserType = await userTypeSelectionController.Flow(token);

                Debug.Log($"===> {nameof(PlayUserTypeSelection)} user type selected {userTypeManager.UserType}. Request Token {token.GetHashCode()}");

                // Try Login and Finish Login carry the same user_type, so a Try with no matching
                // Finish marks a login that threw or was cancelled between them.
                analytics.LogEvent("Try Login", new Dictionary<string, object>
                {
                    ["user_type"] = userTypeManager.UserType.ToString()
                });

                // A failed login goes to the catch below, which starts the whole selection flow
                // again.
                await loginAccess.LoginWithUserDialog(userDialog, cancellationToken : token);
                await explorationClaimController.Refresh(token);

                analytics.LogEvent("Finish Login", new Dictionary<string, object>
                {
                    ["user_type"] = userTypeManager.UserType.ToString()
                });

                userTypeSelectionController.SetVisible(false);

                switch (userTypeManager.UserType)
                {
                    case UserType.Student:
                        {
                            var profile = profileManager.Current;
                            profileManager.Update(profile);
                            if (!profile.GetGroups().Any())
                            {
                                // A student with no class is on their first access: the join
                                // screen joins by code, then the student goes on as a student.
                                userTypeManager.UserType = UserType.StudentTokenFirstAccess;
                                // PlayClassCodeInput logs and swallows its own errors, so the type
                                // is set back to Student even if joining fails.
                                await PlayClassCodeInput(token);
                                userTypeManager.UserType = UserType.Student;
                            }

                            // This is the same avatar test as in Play: an empty value or "none"
                            // means no avatar has been chosen.
                            if (string.IsNullOrEmpty(profile.GetAvatar()) || profile.GetAvatar() == "none")
                            {
                                // PlayAvatarSelection logs its own errors, so the student session
                                // starts even if avatar selection fails.
                                await PlayAvatarSelection(token);
                            }

                            await StartStudentSession(token);
                            return; // EXIT
                        }
                    // A parent starts the session as an already signed-in non-student does
                    // (Play), with no class onboarding.
                    case UserType.Parent:
                        await StartTeacherSession(token);
                        return; // EXIT
                    // The teacher types share one path; any other user type
                    // leaves the switch and the method returns without starting a session.
                    case UserType.Teacher:
                    case UserType.TeacherFreemium:
                    case UserType.TeacherPaid:
                        {
                            var groups = await groupService.GetGroupsInfo(token);
                            // A teacher with zero groups sees onboarding first, and a teacher with
                            // one or more goes straight to the session.
                            if (groups.Length == 0)
                            {
                                await PlayUnconventionalOnBoarding(token);
                            }

                            await StartTeacherSession(token);
                            return; // EXIT
                        }
                }
            }
            catch (Exception e) when (!token.IsCancellationRequested)
            {
                // A failure not caused by cancellation refreshes the selection screen and runs
                // this method again without awaiting it, so each failure starts a new attempt.
                Debug.Log($"===> {nameof(PlayUserTypeSelection)}: Unexpected error, restart login. Request Token {token.GetHashCode()}. " +
                    $"Exception {e.Message} \n Stack: {e.StackTrace}");
                userTypeSelectionController.Refresh();
                PlayUserTypeSelection(token);
            }
        }

        /// <summary>
        /// Every exception is wrapped and logged, cancellation included, so the caller goes on to
        /// the session whatever happens here.
        /// </summary>
        private async UniTask PlayAvatarSelection(CancellationToken token)
        {
            Debug.Log($"===> {nameof(PlayAvatarSelection)}. Request Token {token.GetHashCode()}");
            try
            {
                await UniTask.Delay(TimeSpan.FromSeconds(transitionDuration), cancellationToken: token);
                await avatarSelectionMenuController.Play(cancellationToken: token);
            }
            catch (Exception e)
            {
                Debug.LogException(new Exception($"{nameof(PlayAvatarSelection)}: Unexpected exception. " +
                    $"Request Token {token.GetHashCode()}. Exception: {e.Message}", e));
            }
        }

        /// <summary>
        /// This handles errors the same way as PlayAvatarSelection, so teacher onboarding that
        /// fails still leads to the teacher session.
        /// </summary>
        private async UniTask PlayUnconventionalOnBoarding(CancellationToken token)
        {
            Debug.Log($"===> {nameof(PlayUnconventionalOnBoarding)}");
            try
            {
                await UniTask.Delay(TimeSpan.FromSeconds(transitionDuration), cancellationToken: token);
                await unConventionalOnBoardingMenuController.Play(cancellationToken: token);
            }
            catch (Exception e)
            {
                Debug.LogException(new Exception($"===> {nameof(PlayUnconventionalOnBoarding)}: Unexpected error. " +
                    $"Request Token {token.GetHashCode()}. Exception: {e.Message}", e));
            }
        }

        /// <summary>
        /// Errors are swallowed here as well, which is why the caller can reset the user type right
        /// after this returns.
        /// </summary>
        private async UniTask PlayClassCodeInput(CancellationToken token)
        {
            Debug.Log($"===> {nameof(PlayClassCodeInput)}");
            try
            {
                await UniTask.Delay(TimeSpan.FromSeconds(transitionDuration), cancellationToken: token);
                await joinClassMenuController.Play(token);
            }
            catch (Exception e)
            {
                Debug.LogException(new Exception($"===> {nameof(PlayClassCodeInput)}: unexpected exception. " +
                    $"Request Token: {token.GetHashCode()}. Exception: {e.Message}", e));
            }
        }

        /// <summary>
        /// The null-conditional calls let Dispose run safely whether or not Play was ever called.
        /// </summary>
        public void Dispose()
        {
            flowCancellation?.Cancel();
            flowCancellation?.Dispose();
            loginCancellation?.Cancel();
            loginCancellation?.Dispose();
            userDialogDisposable?.Dispose();
            cancelLoginDialogDisposable?.Dispose();
        }
    }
}
