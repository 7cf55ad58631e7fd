/*
 * Test double for the Rx OAuth contract that calls nothing on its base manager. Each operation
 * completes immediately with a fixed result, and the public fields let a test swap the base
 * manager or the returned token.
 */
using System;
using UniRx;
using UnityEngine;

namespace VALROVIA.Backend.OAuth
{
    public class OAuthRxManagerStub : IOAuthRxManager
    {
        public IOAuthManager baseManager = new OAuthManagerStub();
        public AuthorizationTokenStub accountTokenStub = new AuthorizationTokenStub();

        public IOAuthManager BaseManager => baseManager;

        public IObservable<AuthorizationToken> Authenticate()
        {
            // Emits the current accountTokenStub as soon as a subscriber attaches, then completes.
            return Observable.Return(accountTokenStub as AuthorizationToken);
        }

        /// <summary>
        /// This method is not part of IOAuthRxManager, so callers typed as the interface cannot
        /// reach it.
        /// </summary>
        public IObservable<bool> CancelAuthentication()
        {
            Debug.Log("Cancel Authentication");
            return Observable.Return(true);
        }

        public IObservable<AuthorizationToken> RefreshToken()
        {
            Debug.Log("Refresh Token");
            return Observable.Return(accountTokenStub as AuthorizationToken);
        }

        public IObservable<bool> RevokeToken()
        {
            Debug.Log("Revoke Token");
            return Observable.Return(true);
        }
    }
}
