/*
 * Emulates the claim service for tests. It waits through the stub's authenticator and network
 * emulation, then converts every claim held by the backend stub with GetClaimFromStub instead of
 * sending a request.
 */
#region Using Directives

using System;
using System.Linq;
using System.Threading;

using Cysharp.Threading.Tasks;
using VALROVIA.Backend.UserBackend.Testing;

#endregion

namespace VALROVIA.Backend.UserBackend {
    public class ClaimServiceStub : BackendServiceStub, IClaimService, Authenticator.IAuthenticable {
        public Authenticator.IAuthenticator Authenticator { get; set; }

        public ClaimServiceStub(Testing.IBackendStub backend, Testing.IAuthenticatorStub authenticator, Testing.INetworkStub network) : base(backend, authenticator, network) { }

        public async UniTask<ClaimInfo[]> GetClaimsInfo(CancellationToken cancellationToken = default(CancellationToken)) {
            await EmulateAuthenticator();
            await EmulateNetwork(cancellationToken);
            // A fresh array is built on each call.
            return Backend.Claims.Select(Backend.GetClaimFromStub).ToArray();
        }
    }

    
}
