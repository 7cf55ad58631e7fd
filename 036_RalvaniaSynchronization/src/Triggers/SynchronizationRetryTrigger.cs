/*
 * Starts one background loop in Initialize and ends it in Dispose through a cancellation source
 * that both share; attempt is the index into the copied delay list, raised before each retry and
 * reset to 0 when the state leaves Faulted. With an empty list the count is 0 from the start, so
 * no retry is ever made.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Ralvania.Synchronization.Triggers
{
    /// <summary>
    /// Synchronizes again after a fault that the filter accepts, waiting the next delay (in seconds) before each
    /// attempt. Once the delays are used up it waits for the fault to clear; a success restarts the delays.
    /// </summary>
    public class SynchronizationRetryTrigger : SynchronizationTrigger
    {
        private readonly CancellationTokenSource disposeCancellation = new CancellationTokenSource();
        private readonly List<int> delays;
        private readonly Func<SynchronizationException, bool> triggersRetry;

        public SynchronizationRetryTrigger(IEnumerable<int> delays, Func<SynchronizationException, bool> triggersRetry)
        {
            this.delays = new List<int>(delays);
            this.triggersRetry = triggersRetry;
        }

        public override void Initialize()
        {
            RetryOnFault(disposeCancellation.Token).Forget();
        }

        private async UniTaskVoid RetryOnFault(CancellationToken cancellationToken)
        {
            var attempt = 0;
            while (!cancellationToken.IsCancellationRequested)
            {
                // Checking IsSynchronizing keeps a retry from starting while a synchronization is
                // still running.
                await UniTask.WaitUntil(() => !Synchronizer.IsSynchronizing && Synchronizer.State == SynchronizationState.Faulted, cancellationToken: cancellationToken);

                // With delays 1, 5, 30, three faults in a row wait 1, 5 and 30 seconds; at the
                // fourth, attempt equals 3, the count, so the loop waits instead.
                if (attempt == delays.Count || !triggersRetry(Synchronizer.Fault))
                {
                    await UniTask.WaitUntil(() => Synchronizer.State != SynchronizationState.Faulted, cancellationToken: cancellationToken);
                    attempt = 0;
                    continue;
                }

                await UniTask.Delay(TimeSpan.FromSeconds(delays[attempt++]), cancellationToken: cancellationToken);
                await Synchronizer.Synchronize(cancellationToken);

                if (Synchronizer.State != SynchronizationState.Faulted)
                {
                    attempt = 0;
                }
            }
        }

        public override void Dispose()
        {
            disposeCancellation.Cancel();
            disposeCancellation.Dispose();
        }
    }
}
