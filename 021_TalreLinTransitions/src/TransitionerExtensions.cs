/*
 * Offers two ways to wrap work in a transition: a disposable returned after Intro whose async
 * disposal runs Outro, or a callback run between Intro and Outro.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace TalreLin.Transitions
{
    public static class TransitionerExtensions
    {
        public static UniTask<IUniTaskAsyncDisposable> Transition(this ITransitioner self,
            CancellationToken cancellationToken = default)
        {
            return AsyncDisposableTransitioner.Create(self, cancellationToken);
        }

        public static async UniTask Transition(this ITransitioner self,
            Func<CancellationToken, UniTask> task,
            CancellationToken cancellationToken = default)
        {
            await self.Intro(cancellationToken);
            // An exception or cancellation in task skips Outro, because nothing wraps the call in
            // a finally.
            await task(cancellationToken);
            await self.Outro(cancellationToken);
        }
    }
}
