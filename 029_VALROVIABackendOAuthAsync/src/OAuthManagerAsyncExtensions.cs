/*
 * Wraps the event-driven IOAuthManager refresh and authentication calls as awaitable UniTasks.
 * Each method hooks a local handler to AuthorizationTokenReady, starts the operation, and awaits a
 * completion source that the first token event completes; the finally block removes the handler
 * however the await ends.
 */
using System.Threading;
using Cysharp.Threading.Tasks;

namespace VALROVIA.Backend.OAuth.Async
{
    public static class OAuthManagerAsyncExtensions
    {
        public static async UniTask<AuthorizationToken> RefreshTokenAsync(this IOAuthManager oAuth, CancellationToken cancellationToken = default)
        {
            var task = new UniTaskCompletionSource<AuthorizationToken>();
            // Disposing the registration when the method returns means a later cancellation no
            // longer touches a finished call.
            using var _ = cancellationToken.Register(() =>
            {
                oAuth.AuthorizationTokenReady -= OnAuthorizationTokenReady;
                task.TrySetCanceled(cancellationToken);
            });
            // Subscribing before RefreshToken lets a token raised synchronously inside that call
            // still be caught.
            oAuth.AuthorizationTokenReady += OnAuthorizationTokenReady;

            oAuth.RefreshToken();
            try
            {
                return await task.Task;
            }
            finally
            {
                oAuth.AuthorizationTokenReady -= OnAuthorizationTokenReady;
            }

            void OnAuthorizationTokenReady(AuthorizationToken token)
            {
                // TrySetResult ignores extra tokens, or a token arriving after cancellation,
                // because the source completes once.
                task.TrySetResult(token);
            }
        }

        public static async UniTask<AuthorizationToken> AuthenticateAsync(this IOAuthManager oAuth, CancellationToken cancellationToken = default)
        {
            var task = new UniTaskCompletionSource<AuthorizationToken>();
            using var _ = cancellationToken.Register(() =>
            {
                oAuth.AuthorizationTokenReady -= OnAuthorizationTokenReady;
                // Unlike refresh, cancelling here also tells the manager to stop the
                // authentication in progress.
                oAuth.CancelAuthentication();
                task.TrySetCanceled(cancellationToken);
            });
            oAuth.AuthorizationTokenReady += OnAuthorizationTokenReady;

            oAuth.Authenticate();
            try
            {
                return await task.Task;
            }
            finally
            {
                oAuth.AuthorizationTokenReady -= OnAuthorizationTokenReady;
            }

            void OnAuthorizationTokenReady(AuthorizationToken token)
            {
                task.TrySetResult(token);
            }
        }
    }
}
