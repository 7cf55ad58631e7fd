/*
 * Rx-style OAuth contract: each operation returns an observable result, and BaseManager exposes
 * the underlying manager.
 */
using System;

namespace VALROVIA.Backend.OAuth
{
    public interface IOAuthRxManager
    {
        IOAuthManager BaseManager { get; }

        IObservable<AuthorizationToken> Authenticate();

        IObservable<AuthorizationToken> RefreshToken();

        IObservable<bool> RevokeToken();
    }
}
