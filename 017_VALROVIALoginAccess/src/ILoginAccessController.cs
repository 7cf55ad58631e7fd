using System.Threading;
using Cysharp.Threading.Tasks;
using VALROVIA.Backend.UserBackend;

namespace VALROVIA.LoginAccess
{
    public delegate void LoginAccessUserCallback(IUserInfo currentUser);

    public interface ILoginAccessController
    {
        /// <summary>
        /// Raised whenever CurrentUser is assigned, with null after sign-out.
        /// </summary>
        public event LoginAccessUserCallback OnCurrentUserChanged;

        /// <summary>The current user</summary>
        public IUserInfo CurrentUser { get; }

        /// <summary>Whether there is a user logged in</summary>
        public bool LoggedIn { get; }

        /// <summary>Whether there is currently a login attempt</summary>
        public bool LoggingIn { get; }

        /// <summary>Whether there is no session token, or the session token is expired</summary>
        public bool SessionExpired { get; }

        /// <summary>Refreshes the access token.</summary>
        /// <returns>The current user</returns>
        public UniTask<IUserInfo> RefreshSession(CancellationToken cancellationToken = default);

        /// <summary>Fetches a new access token. May open a browser in which the user logs in.</summary>
        /// <returns>The logged in user</returns>
        public UniTask<IUserInfo> Login(CancellationToken cancellationToken = default);

        /// <summary>Signs out the user.</summary>
        /// <returns>The signed out user</returns>
        public UniTask<IUserInfo> Logout(CancellationToken cancellationToken = default, bool forceLogout = false);

        /// <summary>Loads session information if any has been saved.</summary>
        public void LoadSession();
    }
}
