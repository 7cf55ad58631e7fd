using System;

namespace VALROVIA.Backend.OAuth
{
    /// <summary>
    /// OAuth2 sign-in client: the results of Authenticate and RefreshToken arrive through
    /// AuthorizationTokenReady or AuthorizationError, those of RevokeToken through TokenRevokeComplete
    /// or TokenRevokeError.
    /// </summary>
    public interface IOAuthManager
    {
        AuthorizationToken CurrentToken { get; set; }
        OAuthSettings Settings { get; }

        event Action<AuthorizationToken> AuthorizationTokenReady;
        event Action<string> AuthorizationError;
        event Action TokenRevokeComplete;
        event Action<string> TokenRevokeError;

        void Authenticate();
        void CancelAuthentication();
        void RefreshToken();
        void RevokeToken();
    }
}
