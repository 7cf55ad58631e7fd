/*
 * Hands one shared network stub to every injected service stub when the container initializes, and
 * clears the reference on dispose. Because the constructor copies the sequence into a list, both
 * loops run over the same fixed set of stubs in the same order.
 */
using System;
using System.Collections.Generic;
using VALROVIA.Backend.UserBackend.Testing;
using Zenject;

namespace TalreLin.AccountServices.Backend
{
    public class NetworkStubBinder : IInitializable, IDisposable
    {
        private readonly INetworkStub networkStub;
        private readonly List<INetworkServiceStub> backendServiceStubs;

        public NetworkStubBinder(
            INetworkStub networkStub,
            IEnumerable<INetworkServiceStub> backendServiceStubs
        )
        {
            this.networkStub = networkStub;
            this.backendServiceStubs = new List<INetworkServiceStub>(backendServiceStubs);
        }

        public void Initialize()
        {
            for (var i = 0; i < backendServiceStubs.Count; ++i)
            {
                backendServiceStubs[i].Network = networkStub;
            }
        }

        public void Dispose()
        {
            for (var i = 0; i < backendServiceStubs.Count; ++i)
            {
                // Resetting to null detaches each stub from the shared network; stubs created
                // after construction are not affected.
                backendServiceStubs[i].Network = null;
            }
        }
    }
}
