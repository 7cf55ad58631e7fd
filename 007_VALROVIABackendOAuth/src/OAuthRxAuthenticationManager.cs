/*
 * Wraps a serialized OAuthManager's callback events in UniRx observables, so callers subscribe
 * instead of wiring events by hand. Each method returns a cold observable. On every subscription
 * it attaches handlers that capture that subscriber, starts the operation on the base manager, and
 * returns a disposable that detaches them. Success pushes one value and completes, while the error
 * event becomes an exception. The extension method reads settings through the same BaseManager.
 */
using System;
using UniRx;
using UnityEngine;

namespace VALROVIA.Backend.OAuth
{
    public static class OAuthRxManagerExtension
    {
        public static OAuthSettings GetOauthSettings(this IOAuthRxManager rxManager)
        {
            return rxManager.BaseManager.Settings;
        }
    }

    public class OAuthRxManager : MonoBehaviour, IOAuthRxManager
    {
        /// <summary>
        /// Assigned in the Unity inspector; every observable below dereferences it when subscribed,
        /// so it must be set before any subscription.
        /// </summary>
        [SerializeField] private OAuthManager baseManager;

        public IOAuthManager BaseManager => baseManager;

        public IObservable<AuthorizationToken> Authenticate()
        {
            return Observable.Create<AuthorizationToken>((observer) =>
            {
                try
                {
                    // Handlers are attached before the call, so a result raised synchronously
                    // inside Authenticate is still delivered.
                    baseManager.AuthorizationTokenReady += OnStartupCompleted;
                    baseManager.AuthorizationError += OnStartupError;
                    baseManager.Authenticate();
                }
                catch (Exception e)
                {
                    // A throw from the base manager is reported as OnError, but the handlers stay
                    // attached until the returned disposable runs.
                    observer.OnError(e);
                }

                // Disposing detaches this subscriber's handlers and also asks the base manager to
                // cancel authentication.
                return Disposable.Create(() =>
                {
                    baseManager.AuthorizationTokenReady -= OnStartupCompleted;
                    baseManager.AuthorizationError -= OnStartupError;
                    baseManager.CancelAuthentication();
                });

                // Local functions capture this subscription's closure, so the -= in the disposable
                // builds equal delegates and removes exactly the ones added here.
                void OnStartupCompleted(AuthorizationToken token)
                {
                    observer.OnNext(token);
                    observer.OnCompleted();
                }

                void OnStartupError(string error)
                {
                    // The error string becomes the message of a plain Exception.
                    observer.OnError(new Exception(error));

                }
            });
        }

        public IObservable<AuthorizationToken> RefreshToken()
        {
            return Observable.Create<AuthorizationToken>((observer) =>
            {
                try
                {
                    // These are the same events Authenticate listens on, so a refresh subscriber
                    // also receives a token produced by an authentication running at the same
                    // time.
                    baseManager.AuthorizationTokenReady += OnStartupCompleted;
                    baseManager.AuthorizationError += OnStartupError;
                    baseManager.RefreshToken();
                }
                catch (Exception e)
                {
                    observer.OnError(e);
                }

                // Unlike Authenticate, disposing only detaches handlers and requests no
                // cancellation from the base manager.
                return Disposable.Create(() =>
                {
                    baseManager.AuthorizationTokenReady -= OnStartupCompleted;
                    baseManager.AuthorizationError -= OnStartupError;
                });

                void OnStartupCompleted(AuthorizationToken token)
                {
                    observer.OnNext(token);
                    observer.OnCompleted();
                }

                void OnStartupError(string error)
                {
                    observer.OnError(new Exception(error));

                }
            });

        }

        public IObservable<bool> RevokeToken()
        {
            return Observable.Create<bool>((observer) =>
            {
                try
                {
                    // Revocation listens on its own pair of events rather than the token events.
                    baseManager.TokenRevokeComplete += OnStartupCompleted;
                    baseManager.TokenRevokeError += OnStartupError;
                    baseManager.RevokeToken();
                }
                catch (Exception e)
                {
                    observer.OnError(e);
                }

                return Disposable.Create(() =>
                {
                    baseManager.TokenRevokeComplete -= OnStartupCompleted;
                    baseManager.TokenRevokeError -= OnStartupError;
                });

                void OnStartupCompleted()
                {
                    observer.OnNext(true);
                    observer.OnCompleted();
                }

                void OnStartupError(string error)
                {
                    // False is emitted before the error, so a subscriber with only an onNext
                    // handler still sees the failed outcome.
                    observer.OnNext(false);
                    observer.OnError(new Exception(error));

                }
            });

        }

    }
}
