using System;
using UnityEngine;

namespace VALROVIA.Backend.OAuth
{
    /// <summary>
    /// A freshly issued token that no server knows: one hour long, with random access and refresh
    /// tokens.
    /// </summary>
    [Serializable]
    public class AuthorizationTokenStub : AuthorizationToken
    {
        public AuthorizationTokenStub() : base(Guid.NewGuid().ToString("N"), "Bearer", 3600, Guid.NewGuid().ToString("N"), "") { }
    }

    /// <summary>
    /// Offline OAuth manager: signing in and refreshing issue a stub token at once, revoking drops it.
    /// </summary>
    [Serializable]
    public class OAuthManagerStub : IOAuthManager
    {
        [SerializeField] private OAuthSettings settings = new OAuthSettings();

        public AuthorizationToken CurrentToken { get; set; }
        public OAuthSettings Settings => settings;

        public event Action<AuthorizationToken> AuthorizationTokenReady;
        public event Action<string> AuthorizationError;
        public event Action TokenRevokeComplete;
        public event Action<string> TokenRevokeError;

        public void Authenticate()
        {
            CurrentToken = new AuthorizationTokenStub();
            AuthorizationTokenReady?.Invoke(CurrentToken);
        }

        public void CancelAuthentication() { }

        public void RefreshToken()
        {
            if (CurrentToken == null)
            {
                AuthorizationError?.Invoke("No refresh token");
                return;
            }
            Authenticate();
        }

        public void RevokeToken()
        {
            if (CurrentToken == null)
            {
                TokenRevokeError?.Invoke("No token to revoke");
                return;
            }
            CurrentToken = null;
            TokenRevokeComplete?.Invoke();
        }
    }
}
