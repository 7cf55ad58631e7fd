/*
 * Button handlers that drive the Rx manager from the UI and log the results. Only authentication
 * keeps its subscription, so it is the only operation that can be cancelled.
 */
using System;
using UniRx;
using UnityEngine;

namespace VALROVIA.Backend.OAuth
{
    public class RxButtonFunction : MonoBehaviour
    {
        [SerializeField] private OAuthRxManager rxManager;
        /// <summary>
        /// Holds the active authentication subscription and is reset to null once it completes, so
        /// a later cancel does nothing.
        /// </summary>
        private IDisposable authentication;

        public void rxAuthenticate()
        {
            authentication = rxManager.Authenticate()
                .DoOnError(Debug.LogException)
                .DoOnCompleted(() =>
                {
                    authentication = null;
                })
                .Subscribe(token =>
                {
                    Debug.Log("Token : " + token);
                });
        }

        public void rxCancelAuthenticate()
        {
            // Disposing detaches the handlers and makes the base manager cancel authentication.
            authentication?.Dispose();
        }

        public void rxRefresh()
        {
            // The subscription is discarded, so a refresh in progress cannot be cancelled from
            // here.
            rxManager.RefreshToken().Subscribe(token =>
            {
                Debug.Log($"Token : {token}");
            });
        }

        public void rxRevoke()
        {
            rxManager.RevokeToken().Subscribe(success =>
            {
                Debug.Log($"TokenRevoked : {success}");
            });
        }

    }
}
