/*
 * Compares saved login states by their user info and by their token. User info uses its own Equals
 * and the token uses AuthorizationTokenEqualityComparer. The hash is built from the same two
 * parts, so equal states hash alike.
 */
using System.Collections.Generic;
using Zenject;
using VALROVIA.LoginAccess;

namespace TalreLin.AccountServices.Login.Utilities
{
    public class LoginAccessSaveEqualityComparer : IEqualityComparer<VALROVIA.LoginAccess.LoginAccessController.State>
    {
        public bool Equals(LoginAccessController.State x, LoginAccessController.State y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (ReferenceEquals(x, null)) return false;
            if (ReferenceEquals(y, null)) return false;
            if (x.GetType() != y.GetType()) return false;

            return 
                Equals(x.userInfo, y.userInfo) && 
                new AuthorizationTokenEqualityComparer().Equals(x.token, y.token);
        }

        public int GetHashCode(LoginAccessController.State obj)
        {
            unchecked
            {
                // A null token or null user info contributes 0. The token comparer holds no state,
                // so a fresh one per call gives the same result.
                int hashCode = (obj.token != null ? new AuthorizationTokenEqualityComparer().GetHashCode(obj.token) : 0);
                hashCode = (hashCode * 397) ^ (obj.userInfo != null ? obj.userInfo.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
