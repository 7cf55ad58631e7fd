/*
 * Wraps a transitioner as an async disposable. Create plays Intro and then hands the wrapper back.
 * Disposing it asynchronously plays Outro and then drops the wrapped instance, so an await-using
 * block spans the whole transition.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace TalreLin.Transitions
{
    public class AsyncDisposableTransitioner : IUniTaskAsyncDisposable, IDisposable, ITransitioner
    {
        private ITransitioner transitioner;

        /// <summary>
        /// Captured at creation and reused by DisposeAsync, which takes no token of its own.
        /// </summary>
        private readonly CancellationToken cancellationToken;
        private bool isDisposed;

        public static async UniTask<IUniTaskAsyncDisposable> Create(ITransitioner transitioner,
            CancellationToken cancellationToken = default)
        {
            var disposableTransitioner = new AsyncDisposableTransitioner(transitioner, cancellationToken);

            await disposableTransitioner.Intro(cancellationToken);

            return disposableTransitioner;
        }

        private AsyncDisposableTransitioner(ITransitioner transitioner, CancellationToken cancellationToken = default)
        {
            this.transitioner = transitioner;
            this.cancellationToken = cancellationToken;
        }

        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            // Repeat calls stop at the guard above. After this, the forwarding Intro and Outro
            // have no transitioner, which is why DisposeAsync awaits Outro before calling here.
            isDisposed = true;
            transitioner = null;
        }

        public async UniTask DisposeAsync()
        {
            await Outro(cancellationToken);
            Dispose();
        }

        public UniTask Intro(CancellationToken cancellationToken = default) => transitioner.Intro(cancellationToken);
        public UniTask Outro(CancellationToken cancellationToken = default) => transitioner.Outro(cancellationToken);
    }
}
