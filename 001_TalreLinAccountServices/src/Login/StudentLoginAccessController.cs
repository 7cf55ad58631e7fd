/*
 * Wraps another ILoginAccessController for student accounts, forwarding user state, events,
 * session refresh and session loading to it unchanged. Login turns teacher mode off, logs in
 * through the wrapped controller, clears leftover profiles, then creates and synchronizes one
 * profile for the user and fills in avatar and culture defaults. Logout persists local data, by
 * default synchronizes and removes the current profile, then quits the play session, turns teacher
 * mode off and logs out through the wrapped controller. Failures to synchronize surface as
 * LoginAccessException, the type LoginRefreshController treats as an expired session.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.Storage;
using TalreLin.AccountServices.TeacherAccess;
using TalreLin.AccountServices.UserSession;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization;
using static Ralvania.Synchronization.CloudStorageSynchronizer;
using VALROVIA.Backend.UserBackend;
using VALROVIA.Glocalization;
using VALROVIA.LoginAccess;
using UnityEngine;

namespace TalreLin.AccountServices.Login
{
    public class StudentLoginAccessController : ILoginAccessController
    {
        private readonly ISyncProfileManager profileManager;
        private readonly ILoginAccessController loginAccessController;
        private readonly TeacherMode teacherMode;
        private readonly LocaleManager localeManager;
        private readonly DataStorageManager dataStorageManager;
        private readonly IUserPlaySessionManager userPlaySessionManager;

        public StudentLoginAccessController(
            ISyncProfileManager profileManager,
            IUserPlaySessionManager userPlaySessionManager,
            ILoginAccessController loginAccessController,
            TeacherMode teacherMode,
            LocaleManager localeManager,
            DataStorageManager dataStorageManager)
        {
            this.profileManager = profileManager;
            this.loginAccessController = loginAccessController;
            this.teacherMode = teacherMode;
            this.localeManager = localeManager;
            this.dataStorageManager = dataStorageManager;
            this.userPlaySessionManager = userPlaySessionManager;
        }

        /// <summary>
        /// Subscribers are attached to the wrapped controller itself, so they receive its user
        /// changes directly.
        /// </summary>
        public event LoginAccessUserCallback OnCurrentUserChanged
        {
            add => loginAccessController.OnCurrentUserChanged += value;
            remove => loginAccessController.OnCurrentUserChanged -= value;
        }

        public IUserInfo CurrentUser => loginAccessController.CurrentUser;
        public bool LoggedIn => loginAccessController.LoggedIn;
        public bool LoggingIn => loginAccessController.LoggingIn;
        public bool SessionExpired => loginAccessController.SessionExpired;

        public UniTask<IUserInfo> RefreshSession(CancellationToken cancellationToken = default) => loginAccessController.RefreshSession(cancellationToken);

        public async UniTask<IUserInfo> Login(CancellationToken cancellationToken = default)
        {
            Debug.Log("===> Start login for student");
            teacherMode.Active = false;
            var response = await loginAccessController.Login(cancellationToken);
            // The profile takes its Id and name from the user info returned by the wrapped login.
            var profile = new Profile(response.Id, response.UserName);
            profile.SetAvatar("none"); // hide avatar selection for new profile

            // Clearing first leaves the new user's profile as the only one before it is added and
            // selected.
            if (profileManager.Any())
            {
                Debug.LogWarning("Cleaning unwanted profiles before logging in");
                profileManager.Clear();
            }
            try
            {
                await profileManager.SynchronizedAddAndSelect(profile, cancellationToken);
            }
            catch (Exception error)
            {
                // Any synchronization error is rethrown as LoginAccessException; the finally block
                // still runs before it propagates.
                throw new LoginAccessException($"Impossible to synchronize: {error.Message}", error);
            }
            finally
            {
                // Runs on success and on failure. Example: avatar still "none" and no culture set,
                // so the avatar becomes empty, the culture becomes DefaultLocaleUI, and one
                // SynchronizedUpdate with a default token covers both.
                bool synchronize = false;
                if (profile.GetAvatar() == "none")
                {
                    synchronize = true;
                    profile.SetAvatar(string.Empty);
                }
                if (string.IsNullOrEmpty(profile.GetCultureName()))
                {
                    synchronize = true;
                    profile.SetCulture(localeManager.DefaultLocaleUI);
                }
                if (synchronize)
                {
                    profileManager.SynchronizedUpdate(profile, default);
                }
            }
            // The caller gets the wrapped controller's user info, not the profile.
            return response;
        }

        public async UniTask<IUserInfo> Logout(CancellationToken cancellationToken, bool forceLogout = false)
        {
            Debug.Log("===> Logging out student");
            // Local data is persisted first, before storage for the profile is disabled during
            // synchronization.
            dataStorageManager.PersistChanges();

            // A forced logout skips synchronization, so the current profile is not removed through
            // the profile manager here.
            if (!forceLogout)
            {
                await SynchronizeBeforeLogout(cancellationToken);
            }
          
            // Play session quit and teacher mode reset happen before the wrapped logout, unlike
            // the teacher controller, which quits afterwards.
            userPlaySessionManager.Quit();
            teacherMode.Active = false;
            return await loginAccessController.Logout(cancellationToken);
        }

        private async Task SynchronizeBeforeLogout(CancellationToken cancellationToken)
        {
            // Storage for the profile is disabled during the synchronized removal and re-enabled
            // only when removal fails for an unexpected reason.
            var currentProfile = profileManager.Current;
            try
            {
                dataStorageManager.SetEnabled(currentProfile.Id, false);
                await profileManager.SynchronizedRemove(currentProfile, cancellationToken);
            }
            catch (Exception error)
            {
                // A ProfileStateSynchronizationException two levels inside a
                // ProfileSynchronizationException is tolerated: the profile is removed locally
                // without synchronizing and logout continues.
                if (error is ProfileSynchronizationException && error.InnerException?.InnerException is Ralvania.Profiles.Synchronization.State.ProfileStateSynchronizationException)
                {
                    profileManager.Remove(currentProfile);
                    return;
                }
                dataStorageManager.SetEnabled(currentProfile.Id, true);
                // Any other error aborts Logout before the play session quits or the wrapped
                // logout runs.
                throw new LoginAccessException($"Impossible to synchronize: {error.Message}", error);
            }
        }

        public void LoadSession()
        {
            loginAccessController.LoadSession();
        }
    }
}
