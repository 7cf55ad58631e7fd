/*
 * Requests an authorization token for a profile from the backend. After asserting authentication,
 * it sends an authorized GET to api/v2/profiles/{profileId}/token and returns the response body as
 * raw text.
 */
#region Using Directives

using System;
using System.Threading;

using Cysharp.Threading.Tasks;

using UnityEngine;
using UnityEngine.Networking;

using VALROVIA.Persistence;

#endregion

namespace VALROVIA.Backend.UserBackend {

    public interface IExternalAuthorizationProviderService {
        UniTask<string> GetAuthorizationToken(string profileId, CancellationToken cancellationToken = default(CancellationToken));
    }
    
    public class ExternalAuthorizationProviderService : BackendService, IExternalAuthorizationProviderService, Authenticator.IAuthenticable {

        public ExternalAuthorizationProviderService(string endPoint, ISerializor<string> serializer) : base(endPoint, serializer) {
        }

        public async UniTask<string> GetAuthorizationToken(string profileId,CancellationToken cancellationToken = default(CancellationToken)) {
            AuthenticatorUtility.AssertAuthenticationReady(this);
            var endPoint = BuildEndpoint("api", "v2", "profiles", profileId, "token");
            var request = BuildRequest(endPoint);
            request.downloadHandler = new DownloadHandlerBuffer();
            await SendRequest(request, cancellationToken);
            // The body is returned without deserialization, so the caller receives whatever text
            // the server sent, possibly an empty string.
            return request.downloadHandler.text;
        }
        
    }

}
