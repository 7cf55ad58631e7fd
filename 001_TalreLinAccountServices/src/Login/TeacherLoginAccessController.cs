/*
 * Wraps another ILoginAccessController for teacher accounts, forwarding user state, events,
 * session refresh and session loading to it. Login logs in through the wrapped controller, clears
 * leftover profiles and turns teacher mode on. Logout snapshots every profile, by default
 * synchronizes them all, removes each locally with its storage disabled, turns teacher mode off,
 * logs out through the wrapped controller and then quits the play session. Fields are protected
 * and members virtual, so a subclass can change any step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.Profiles.Synchronization.Utilities;
using TalreLin.AccountServices.Storage;
using TalreLin.AccountServices.TeacherAccess;
using TalreLin.AccountServices.UserSession;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization;
using VALROVIA.Backend.UserBackend;
using VALROVIA.LoginAccess;
using UnityEngine;

namespace TalreLin.AccountServices.Login
{
    public class TeacherLoginAccessController : ILoginAccessController
    {
        protected readonly ILoginAccessController loginAccessController;
        protected readonly IUserPlaySessionManager userPlaySessionManager;
        protected readonly ISyncProfileManager profileManager;
        protected readonly TeacherMode teacherMode;
        protected readonly DataStorageManager dataStorageManager;

        public TeacherLoginAccessController(
            ILoginAccessController loginAccessController,
            ISyncProfileManager profileManager,
            TeacherMode teacherMode,
            IUserPlaySessionManager userPlaySessionManager,
            DataStorageManager dataStorageManager)
        {
            this.loginAccessController = loginAccessController;
            this.profileManager = profileManager;
            this.teacherMode = teacherMode;
            this.userPlaySessionManager = userPlaySessionManager;
            this.dataStorageManager = dataStorageManager;
        }

        public event LoginAccessUserCallback OnCurrentUserChanged
        {
            add => loginAccessController.OnCurrentUserChanged += value;
            remove => loginAccessController.OnCurrentUserChanged -= value;
        }

        public IUserInfo CurrentUser => loginAccessController.CurrentUser;
        public bool LoggedIn => loginAccessController.LoggedIn;
        public bool LoggingIn => loginAccessController.LoggingIn;
        public bool SessionExpired => loginAccessController.SessionExpired;

        public virtual UniTask<IUserInfo> RefreshSession(CancellationToken cancellationToken = default)
        {
            return loginAccessController.RefreshSession(cancellationToken);
        }

        public virtual async UniTask<IUserInfo> Login(CancellationToken cancellationToken = default)
        {
            Debug.Log("===> Logging in teacher");
            var userInfo = await loginAccessController.Login(cancellationToken);
            // Profiles are cleared only after the wrapped login succeeds; a failed login leaves
            // them untouched.
            if (profileManager.Any())
            {
                Debug.LogWarning("Cleaning unwanted profiles before logging in");
                profileManager.Clear();
            }
            teacherMode.Active = true;
            return userInfo;
        }

        public virtual async UniTask<IUserInfo> Logout(CancellationToken cancellationToken = default, bool forceLogout = false)
        {
            Debug.Log("===> Logging out teacher");
            // The list is a snapshot because the loop below removes profiles from profileManager
            // while going through them.
            var profiles = profileManager.ToList();
            if (!forceLogout)
            {
                // A forced logout skips synchronization and removes the profiles without saving
                // their remote state.
                await SynchronizeBeforeLogout(profiles, cancellationToken);
            }
            foreach (var profile in profiles)
            {
                // Each profile is handled in its own try, so one failed removal is logged and the
                // rest are still removed.
                try
                {
                    dataStorageManager.SetEnabled(profile.Id, false);
                    profileManager.Remove(profile);
                }
                catch (Exception error)
                {
                    Debug.LogException(error);
                }
            }
            teacherMode.Active = false;
            // The wrapped logout runs before the play session quits, the reverse of the student
            // order.
            var finalResult = await loginAccessController.Logout(cancellationToken);
            await userPlaySessionManager.Quit();
            return finalResult;
        }

        public virtual async UniTask SynchronizeBeforeLogout(
            IEnumerable<IProfile> profiles,
            CancellationToken cancellationToken = default)
        {
            // Starts one Synchronize per profile and awaits them together, giving one result per
            // profile with IsSuccess and Exception.
            var syncResults = await profiles
                .Select(p => profileManager.Synchronize(p, cancellationToken))
                .WhenAllOrException();
            foreach (var syncResult in syncResults)
            {
                // State synchronization failures are tolerated. Example: of three profiles, one
                // failing with ProfileStateSynchronizationException still lets logout go on, while
                // any other failure throws here, before Logout removes any profile.
                if (!syncResult.IsSuccess &&
                    syncResult.Exception is not Ralvania.Profiles.Synchronization.State.ProfileStateSynchronizationException)
                {
                    throw new LoginAccessException("Some profile could not be synchronized", syncResult.Exception);
                }
            }
        }

        public virtual void LoadSession()
        {
            loginAccessController.LoadSession();
        }
    }
}
