/*
 * Supplies the request plumbing shared by the backend services. A service checks its authenticator
 * with AuthenticatorUtility, builds a URL from its endpoint, builds a UnityWebRequest carrying the
 * authenticator's headers and a timeout, sends it, and deserializes the response text. Failed
 * requests are translated into the backend exception types according to UnityWebRequest's result
 * category. The authenticator is a settable property, so it must be assigned and ready before any
 * request is built.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;

using Cysharp.Threading.Tasks;

using UnityEngine;
using UnityEngine.Networking;

using VALROVIA.Persistence;

using Debug = UnityEngine.Debug;
using HttpStatusCode = VALROVIA.Backend.HttpStatusCode;

#endregion

namespace VALROVIA.Backend.UserBackend {
    public static class AuthenticatorUtility {
        
        public const string AuthenticatorIsNullMessage = "Authenticator is null";
        public const string AuthenticationIsNotReadyMessage = "Authentication is not ready";
        
        /// <summary>
        /// Throws the exception produced by CanAuthenticate, so callers fail before any request is
        /// created.
        /// </summary>
        public static void AssertAuthenticationReady(this Authenticator.IAuthenticable service) {
            if (!CanAuthenticate(service, out var exception))
                throw exception;
        }

        public static bool CanAuthenticate(this Authenticator.IAuthenticable service, out Exception exception) {
            return CanAuthenticate(service.Authenticator, out exception);
        }

        /// <summary>
        /// A null authenticator is reported before readiness is checked, so the two cases give
        /// distinct messages; exception stays null only when true is returned.
        /// </summary>
        public static bool CanAuthenticate(this Authenticator.IAuthenticator self, out Exception exception) {
            exception = null;
            if (self == null) {
                exception = new Authenticator.CannotAuthenticateException(AuthenticatorIsNullMessage); 
                return false;
            }

            if (!self.CanAuthenticate) {
                exception = new Authenticator.CannotAuthenticateException(AuthenticationIsNotReadyMessage);
                return false;
            }

            return true;
        }
        
    }
    
    [System.Serializable]
    public sealed class BackendErrorInfo {
        public string status { get; private set; }
        public string message { get; private set; }
    }
    
    public abstract class BackendService {
        private string EndPoint { get; }
        private readonly ISerializor<string> serializer;
        /// <summary>
        /// Passed to UnityWebRequest.timeout, which counts seconds.
        /// </summary>
        private readonly int timeout;
        
        public Authenticator.IAuthenticator Authenticator {get ; set;}
        protected BackendService(string endPoint, ISerializor<string> serializer, int timeout = 10) {
            EndPoint = endPoint;
            this.serializer = serializer;
            this.timeout = timeout;
        }

        /// <summary>
        /// Dereferences Authenticator directly, so it relies on the assertion the services run
        /// before building a request.
        /// </summary>
        protected virtual Dictionary<string, string> AuthorizationHeaders() {
            var headers = new Dictionary<string, string>();
            Authenticator.AuthenticateRequestHeaders(headers);
            return headers;
        }

        /// <summary>
        /// The configured endpoint always comes first, followed by the parts in the order given,
        /// e.g. ("api", "v2", "groups") for the group list.
        /// </summary>
        protected string BuildEndpoint(params string[] parts) {
            return UrlUtility.Join(
                new[] { EndPoint }
                    .Concat(parts)
            );
        }

        protected virtual UnityWebRequest BuildRequest(string url, string method = UnityWebRequest.kHttpVerbGET) {
            var request = new UnityWebRequest(url, method);
            // Authorization headers are attached to every request built here, GET or POST.
            foreach (var header in AuthorizationHeaders()) {
                request.SetRequestHeader(header.Key, header.Value);
            }
            request.timeout = timeout;
            return request;
        }

        /// <summary>
        /// Only UnityWebRequestException is translated; other exceptions, including cancellation,
        /// pass through unchanged.
        /// </summary>
        protected virtual async UniTask SendRequest(UnityWebRequest request, CancellationToken cancellationToken = default(CancellationToken)) {
            try {
                await request.SendWebRequest().ToUniTask(cancellationToken: cancellationToken);
            } catch (UnityWebRequestException webRequestException) {
                throw ParseBackendException(webRequestException);
            }
        }

        /// <summary>
        /// Returns rather than throws, so the caller decides how to raise it. A protocol or
        /// data-processing failure becomes a BackendException whose status is the response code, so
        /// 404 gives status 404. A connection failure becomes a BackendNetworkException, and any
        /// other result returns the original exception.
        /// </summary>
        public static Exception ParseBackendException(UnityWebRequestException webRequestException) {
            // Check if error is HTTP error 
            bool isHttpError = webRequestException.Result == UnityWebRequest.Result.ProtocolError 
                               || webRequestException.Result == UnityWebRequest.Result.DataProcessingError;
                                
            // Check if error is network error
            bool isNetworkError = webRequestException.Result == UnityWebRequest.Result.ConnectionError;

            if (isHttpError)
                return new BackendException((HttpStatusCode)Convert.ToInt32(webRequestException.ResponseCode), webRequestException.Message, webRequestException);

            if (isNetworkError)
                return new BackendNetworkException("Network Error: " + webRequestException.Message, webRequestException);
            
            return webRequestException;
        }

        protected T Deserialize<T>(string raw) {
            return serializer.Deserialize<T>(raw);
        }
        
    }
    
}
