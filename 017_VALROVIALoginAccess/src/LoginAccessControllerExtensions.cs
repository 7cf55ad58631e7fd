/*
 * Adds session checks to any ILoginAccessController: one reports a valid session, the other
 * refreshes only when needed.
 */
using Cysharp.Threading.Tasks;
using System.Threading;
using VALROVIA.Backend.UserBackend;

namespace VALROVIA.LoginAccess
{
    public static class LoginAccessControllerExtensions
    {
        public static bool LoggedInAndSessionValid(this ILoginAccessController controller)
        {
            return controller.LoggedIn && !controller.SessionExpired;
        }

        /// <summary>
        /// With no user, the returned task fails. A valid session returns the current user. An
        /// expired or missing token triggers RefreshSession.
        /// </summary>
        public static UniTask<IUserInfo> CheckOrRefreshSession(this ILoginAccessController controller, CancellationToken cancellationToken = default)
        {
            if (!controller.LoggedIn)
            {
                return UniTask.FromException<IUserInfo>(new LoginException("No session to refresh"));
            }

            if (controller.LoggedInAndSessionValid())
            {
                return UniTask.FromResult(controller.CurrentUser);
            }
            return controller.RefreshSession(cancellationToken);
        }

    }
}
