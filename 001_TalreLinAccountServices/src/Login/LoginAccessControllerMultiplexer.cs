/*
 * Routes every login-access call to a student, teacher or fallback controller, chosen again on
 * each call rather than once. The fallback is used when the access mode's name contains "offline"
 * in any letter case, or when the user type is neither student nor teacher. Properties,
 * RefreshSession, Logout and event subscriptions pass straight through to the chosen controller.
 * Login first pings the connection checker and stops there if the ping fails. Initialize loads the
 * stored session through whichever controller is chosen at startup. ForceLogout does not use the
 * selection: it clears profiles, logs out through the fallback controller, then quits the play
 * session.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Backend;
using TalreLin.AccountServices.Installers;
using TalreLin.AccountServices.Login.Controllers;
using TalreLin.AccountServices.Login.Utilities;
using TalreLin.AccountServices.UserSession;
using JetBrains.Annotations;
using Ralvania.Profiles.Synchronization;
using UnityEngine;
using VALROVIA.Backend;
using VALROVIA.Backend.UserBackend;
using VALROVIA.LoginAccess;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.AccountServices.Login
{
    /// <summary>
    /// Delegate has no backing field, so every read runs Select again and sees the current mode and
    /// user type.
    /// </summary>
    public abstract class Multiplexer<T>
    {
        protected abstract T Select();
        protected T Delegate => Select();
    }
    
    public class LoginAccessControllerMultiplexer : Multiplexer<ILoginAccessController>, ILoginAccessController, IInitializable, ILoginAccessForceLogoutController
    {
        private readonly IFullDataStorage storage;
        private readonly LoginAccessMode loginAccessMode;
        private readonly IUserTypeManager userTypeManager;
        private readonly IConnectionChecker connectionChecker;
        private readonly StudentLoginAccessController studentController;
        private readonly TeacherLoginAccessController teacherController;
        private readonly ILoginAccessController fallbackController;
        private readonly ISyncProfileManager profileManager;
        private readonly IUserPlaySessionManager userPlaySessionManager;

        public LoginAccessControllerMultiplexer(IFullDataStorage storage,
                                                LoginAccessMode loginAccessMode,
                                                IUserTypeManager userTypeManager,
                                                IConnectionChecker connectionChecker,
                                                StudentLoginAccessController studentController,
                                                TeacherLoginAccessController teacherController,
                                                ILoginAccessController fallbackController,
                                                ISyncProfileManager profileManager, 
                                                IUserPlaySessionManager userPlaySessionManager)
        {
            this.storage = storage;
            this.loginAccessMode = loginAccessMode;
            this.userTypeManager = userTypeManager;
            this.connectionChecker = connectionChecker;
            this.studentController = studentController;
            this.teacherController = teacherController;
            this.fallbackController = fallbackController;
            this.profileManager = profileManager;
            this.userPlaySessionManager = userPlaySessionManager;
        }

        /// <summary>
        /// Runs as a Zenject initializable after injection, so all the controllers and the storage
        /// are already set when the session is loaded.
        /// </summary>
        public void Initialize()
        {
            LoadSession();
        }
        
        /// <summary>
        /// The mode check comes first, so user type does not matter offline; for example, a mode
        /// named "Offline Demo" becomes "offline demo", matches, and returns the fallback. Teacher
        /// and TeacherAdmin share one controller, and any other user type falls through to the
        /// fallback.
        /// </summary>
        protected override ILoginAccessController Select()
        {
            if (loginAccessMode.name.ToLower().Contains("offline"))
            {
                return fallbackController;
            }
            
            switch (userTypeManager.UserType)
            {
                case UserType.Student: return studentController;
                case UserType.Teacher:
                case UserType.TeacherAdmin: return teacherController;
            }

            return fallbackController;
        }

        public IUserInfo CurrentUser => Delegate.CurrentUser;
        public bool LoggedIn => Delegate.LoggedIn;
        public bool LoggingIn => Delegate.LoggingIn;
        public bool SessionExpired => Delegate.SessionExpired;
        public UniTask<IUserInfo> RefreshSession(CancellationToken cancellationToken = default) => Delegate.RefreshSession(cancellationToken);

        public event LoginAccessUserCallback OnCurrentUserChanged
        {
            add => Delegate.OnCurrentUserChanged += value;
            remove => Delegate.OnCurrentUserChanged -= value;
        }
        
        public async UniTask<IUserInfo> Login(CancellationToken cancellationToken = default)
        {
            // When the ping returns false, the selected controller's Login is never called; the
            // exception message includes the pinged endpoint.
            if (!await connectionChecker.Ping(cancellationToken))
                throw new LoginAccessException($"Ping to {connectionChecker.Endpoint} failed: No internet connection", new BackendNetworkException("No internet connection"));
                
            return await Delegate.Login(cancellationToken);
        }

        public UniTask<IUserInfo> Logout(CancellationToken cancellationToken = default, bool forceLogout = false) => Delegate.Logout(cancellationToken, forceLogout);
        
        /// <summary>
        /// Passes the shared storage to the selected controller, so the session is restored by the
        /// student, teacher or fallback controller depending on the mode and user type at the time
        /// of the call.
        /// </summary>
        public void LoadSession() => Delegate.LoadSessionSafely(storage);

        /// <summary>
        /// The order matters: the current user is logged while the selected controller still holds
        /// it, profiles are cleared before logout, and the play session is quit last. The result is
        /// the user returned by the fallback logout.
        /// </summary>
        public async UniTask<IUserInfo> ForceLogout()
        {
            Debug.Log($"===> Forcing logout for user {Delegate.CurrentUser}");
                    
            profileManager.Clear();
            var user = await fallbackController.Logout(); // Force back to fallback controller
            await userPlaySessionManager.Quit();
            
            return user;
        }
    }
}
