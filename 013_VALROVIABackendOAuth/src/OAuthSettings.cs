/*
 * Holds the serializable client registration, the sign-in server's endpoints, extra authorization
 * parameters and the per-platform choice of how the sign-in page opens, which an IOAuthManager
 * exposes through its Settings property.
 */
using System;
using System.Collections.Generic;

namespace VALROVIA.Backend.OAuth
{
    /// <summary>
    /// Client registration and endpoints of the sign-in server, and how the sign-in page is shown.
    /// </summary>
    [Serializable]
    public class OAuthSettings
    {
        public enum AndroidBrowserSettings { UseExternalBrowser, UseCustomTab }

        public enum IOSBrowserSettings { UseExternalBrowser, UseSFSafariViewController }

        /// <summary>
        /// Each entry is one key and value pair, and the list of them starts empty, so by default
        /// nothing is added to the request.
        /// </summary>
        [Serializable]
        public class AdditionalAuthorizationParameter
        {
            public string key;
            public string value;

            public AdditionalAuthorizationParameter() { }

            public AdditionalAuthorizationParameter(string key, string value)
            {
                this.key = key;
                this.value = value;
            }
        }

        public string clientId;
        public string clientSecret;
        public string redirectUri;
        public string authorizationEndpoint;
        public string tokenEndpoint;
        public string revocationEndpoint;
        public string sessionDestructionEndpoint;
        /// <summary>Added to the authorization request, e.g. the UI locale.</summary>
        public List<AdditionalAuthorizationParameter> additionalAuthorizationParameters = new List<AdditionalAuthorizationParameter>();
        /// <summary>
        /// Without an explicit value, both browser fields default to UseExternalBrowser, the first
        /// member of each enum.
        /// </summary>
        public AndroidBrowserSettings androidBrowserSettings;
        public IOSBrowserSettings iOSBrowserSettings;
    }
}
