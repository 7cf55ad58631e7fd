/*
 * Compares authorization tokens by value. Two tokens are equal only when they have the same
 * runtime type and the same access token, expiry, issue time, refresh token, token type and scope
 * entries, with the scopes in the same order. The hash combines the same fields, so equal tokens
 * hash alike.
 */
using System.Collections.Generic;
using System.Linq;
using Zenject;
using VALROVIA.Backend.OAuth;

namespace TalreLin.AccountServices.Login.Utilities
{
    public class AuthorizationTokenEqualityComparer : IEqualityComparer<AuthorizationToken>
    {
        public bool Equals(AuthorizationToken x, AuthorizationToken y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (ReferenceEquals(x, null)) return false;
            if (ReferenceEquals(y, null)) return false;
            // A subclass instance never equals a base-class instance, even when every field
            // matches.
            if (x.GetType() != y.GetType()) return false;

            return string.Equals(x.AccessToken, y.AccessToken) && 
                   x.ExpiresIn == y.ExpiresIn && 
                   x.IssuedAt.Equals(y.IssuedAt) && 
                   string.Equals(x.RefreshToken, y.RefreshToken) && 
                   (ReferenceEquals(x.Scope, y.Scope) || (x.Scope != null && y.Scope != null && x.Scope.SequenceEqual(y.Scope))) && 
                   string.Equals(x.TokenType, y.TokenType);
        }

        public int GetHashCode(AuthorizationToken obj)
        {
            unchecked
            {
                // Each field is folded in by multiplying by 397 and XORing, and unchecked lets the
                // products wrap. For a null access token and ExpiresIn 3600, the second step gives
                // 0 * 397 ^ 3600 = 3600.
                int hashCode = (obj.AccessToken != null ? obj.AccessToken.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ obj.ExpiresIn;
                hashCode = (hashCode * 397) ^ obj.IssuedAt.GetHashCode();
                hashCode = (hashCode * 397) ^ (obj.RefreshToken != null ? obj.RefreshToken.GetHashCode() : 0);
                // This hashes the Scope elements in order, matching how Equals compares them.
                hashCode = (hashCode * 397) ^ (obj.Scope != null ? obj.Scope.Aggregate(0, (h, s) => (h * 397) ^ (ReferenceEquals(s, null) ? 0 : s.GetHashCode())) : 0);
                hashCode = (hashCode * 397) ^ (obj.TokenType != null ? obj.TokenType.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
