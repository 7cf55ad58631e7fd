/*
 * Adds a bearer Authorization header built from the OAuth manager's current access token, and
 * reports whether such a token exists.
 */
using System.Collections.Generic;
using VALROVIA.Backend.Authenticator;
using VALROVIA.Backend.OAuth;

namespace VALROVIA.Backend.OAuth
{
	public class OAuthenticator : IAuthenticator
	{
		private readonly IOAuthManager oauthManager;
		public bool CanAuthenticate => oauthManager?.CurrentToken != null;

		public OAuthenticator(IOAuthManager oauthManager)
		{
			this.oauthManager = oauthManager;
		}

		public void AuthenticateRequestHeaders(Dictionary<string, string> headers)
		{
			// Check CanAuthenticate first, since a null manager or token throws here; Add also
			// throws if an Authorization key already exists.
			headers.Add("Authorization", "Bearer " + oauthManager.CurrentToken.AccessToken);
		}
	}
}
