/*
 * Runs the OAuth2 authorization-code flow plus refresh and revoke, and reports their outcomes
 * through the four events. Authenticate stores a fresh state and opens the browser. OnRedirect
 * accepts one matching redirect, consumes that state and starts the code exchange. The exchange
 * and the refresh share RequestToken, which replaces CurrentToken on success, while a successful
 * revoke clears it. Every request goes through Post, which adds the client credentials to the
 * form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using BrowserUtils = Ralvania.Browser.BrowserUtils;

namespace VALROVIA.Backend.OAuth
{
    /// <summary>
    /// OAuth2 authorization-code sign-in: Authenticate opens the sign-in page in the platform browser,
    /// the DeepLinkListener on the same object brings back the redirect, and the code is exchanged at
    /// the token endpoint. RefreshToken and RevokeToken talk to the token and revocation endpoints.
    /// </summary>
    public class OAuthManager : MonoBehaviour, IOAuthManager
    {
        [SerializeField] private OAuthSettings settings = new OAuthSettings();

        /// <summary>The state sent with the pending sign-in; null when none is pending.</summary>
        private string pendingState;

        public AuthorizationToken CurrentToken { get; set; }
        public OAuthSettings Settings => settings;

        public event Action<AuthorizationToken> AuthorizationTokenReady;
        public event Action<string> AuthorizationError;
        public event Action TokenRevokeComplete;
        public event Action<string> TokenRevokeError;

        /// <summary>
        /// Later calls read the new settings, and a pending sign-in is matched against the new
        /// redirectUri.
        /// </summary>
        public void OverrideSettings(OAuthSettings settings)
        {
            this.settings = settings;
        }

        public void Authenticate()
        {
            // A new random state for each attempt. Starting again replaces it, so a redirect
            // carrying the earlier state fails the state check.
            pendingState = Guid.NewGuid().ToString("N");
            var parameters = new List<(string, string)>
            {
                ("response_type", "code"),
                ("client_id", settings.clientId),
                ("redirect_uri", settings.redirectUri),
                ("state", pendingState),
            };
            parameters.AddRange(settings.additionalAuthorizationParameters.Select(p => (p.key, p.value)));
            // Appends with & when the endpoint already has a query, so ".../authorize?tenant=x"
            // gives "...?tenant=x&response_type=code&...".
            var separator = settings.authorizationEndpoint.Contains("?") ? "&" : "?";
            // True only for a custom tab on Android or SFSafariViewController on iOS; every other
            // platform or setting passes false.
            bool embedded = (Application.platform == RuntimePlatform.Android && settings.androidBrowserSettings == OAuthSettings.AndroidBrowserSettings.UseCustomTab)
                            || (Application.platform == RuntimePlatform.IPhonePlayer && settings.iOSBrowserSettings == OAuthSettings.IOSBrowserSettings.UseSFSafariViewController);
            BrowserUtils.PlatformBrowser.OpenURL(settings.authorizationEndpoint + separator + Encode(parameters), true, embedded);
        }

        public void CancelAuthentication()
        {
            pendingState = null;
            BrowserUtils.PlatformBrowser.Dismiss();
        }

        public void RefreshToken()
        {
            // Covers both a missing token and a token without a refresh token; the error is raised
            // at once, with no request.
            if (string.IsNullOrEmpty(CurrentToken?.RefreshToken))
            {
                AuthorizationError?.Invoke("No refresh token");
                return;
            }
            StartCoroutine(RequestToken(("grant_type", "refresh_token"), ("refresh_token", CurrentToken.RefreshToken)));
        }

        public void RevokeToken()
        {
            if (CurrentToken == null)
            {
                TokenRevokeError?.Invoke("No token to revoke");
                return;
            }
            // Only a successful server answer in Revoke sets CurrentToken to null; on failure it
            // stays as it was.
            StartCoroutine(Revoke(CurrentToken));
        }

        /// <summary>Called by the DeepLinkListener with every deep link the app receives.</summary>
        internal void OnRedirect(string url)
        {
            // Links that arrive with no sign-in pending, or with another prefix, are dropped with
            // no event.
            if (pendingState == null || !url.StartsWith(settings.redirectUri))
            {
                return;
            }
            var query = ParseQuery(url);
            var expectedState = pendingState;
            // The state is consumed before any check, so each sign-in accepts at most one
            // redirect, whatever its outcome.
            pendingState = null;
            BrowserUtils.PlatformBrowser.Dismiss();

            // An error sent by the server is checked before the state and is passed on already
            // unescaped.
            if (query.TryGetValue("error", out var error))
            {
                AuthorizationError?.Invoke(error);
            }
            else if (!query.TryGetValue("state", out var state) || state != expectedState || !query.TryGetValue("code", out var code))
            {
                AuthorizationError?.Invoke("Invalid authorization response");
            }
            else
            {
                // redirect_uri is sent again because the OAuth2 code exchange must repeat the
                // value used in the authorization request.
                StartCoroutine(RequestToken(("grant_type", "authorization_code"), ("code", code), ("redirect_uri", settings.redirectUri)));
            }
        }

        private IEnumerator RequestToken(params (string, string)[] form)
        {
            using var request = Post(settings.tokenEndpoint, form);
            yield return request.SendWebRequest();
            if (request.result != UnityWebRequest.Result.Success)
            {
                AuthorizationError?.Invoke(request.error + " " + request.downloadHandler.text);
                yield break;
            }
            // issued_at is not part of the response, so the next line stamps it.
            var token = JsonUtility.FromJson<AuthorizationToken>(request.downloadHandler.text);
            token.IssuedAt = DateTime.UtcNow;
            // A refresh answer may leave out the refresh token; the one in use then stays valid.
            if (string.IsNullOrEmpty(token.RefreshToken))
            {
                // Example: CurrentToken holds refresh token R, and a refresh answer without
                // refresh_token gets R copied in.
                token.RefreshToken = CurrentToken?.RefreshToken;
            }
            CurrentToken = token;
            AuthorizationTokenReady?.Invoke(token);
        }

        private IEnumerator Revoke(AuthorizationToken token)
        {
            // The refresh token is revoked when it is not null, otherwise the access token is.
            using var request = Post(settings.revocationEndpoint, ("token", token.RefreshToken ?? token.AccessToken));
            yield return request.SendWebRequest();
            if (request.result != UnityWebRequest.Result.Success)
            {
                TokenRevokeError?.Invoke(request.error);
                yield break;
            }
            CurrentToken = null;
            TokenRevokeComplete?.Invoke();
        }

        private UnityWebRequest Post(string url, params (string, string)[] form)
        {
            // Each form posted by this class gets the client id and secret added after its own
            // fields.
            var fields = form.Concat(new[] { ("client_id", settings.clientId), ("client_secret", settings.clientSecret) });
            var request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST);
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(Encode(fields))) { contentType = "application/x-www-form-urlencoded" };
            request.downloadHandler = new DownloadHandlerBuffer();
            return request;
        }

        private static string Encode(IEnumerable<(string key, string value)> parameters)
        {
            // Keys and values are percent-escaped, and a null value becomes empty, so ("state",
            // null) gives "state=".
            return string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.key) + "=" + Uri.EscapeDataString(p.value ?? "")));
        }

        private static Dictionary<string, string> ParseQuery(string url)
        {
            // Everything after the first ? is split into pairs at & and then at the first =. For
            // example, "?code=a%3Db" maps code to "a=b", a key without = maps to an empty string,
            // and a URL with no ? gives an empty map.
            var start = url.IndexOf('?');
            return start < 0
                ? new Dictionary<string, string>()
                : url.Substring(start + 1).Split('&')
                    .Select(pair => pair.Split(new[] { '=' }, 2))
                    .ToDictionary(pair => Uri.UnescapeDataString(pair[0]), pair => pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : "");
        }
    }
}
