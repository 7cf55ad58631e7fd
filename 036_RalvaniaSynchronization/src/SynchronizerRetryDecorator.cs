/*
 * Retries a synchronizer after faults for as long as a predicate accepts the fault. The predicate
 * is either written in a subclass or passed as a delegate through DecorateRetry.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Ralvania.Synchronization
{
    public static class ISynchronizerExtensions
    {
        /// <summary>
        /// The result is typed as the non-generic ISynchronizer, so Entity is not reachable through
        /// it.
        /// </summary>
        public static ISynchronizer DecorateRetry(this ISynchronizer synchronizer, Func<SynchronizationException, bool> triggersRetry)
        {
            return new SynchronizerRetryFunctionalDecorator(synchronizer, triggersRetry);
        }
    }
    
    public abstract class SynchronizerRetryDecorator : ISynchronizer
    {
        private readonly ISynchronizer synchronizer;

        public bool IsSynchronizing => synchronizer.IsSynchronizing;
        public SynchronizationState State => synchronizer.State;
        public SynchronizationException Fault => synchronizer.Fault;
        public IUniTaskAsyncEnumerable<SynchronizationState> StateStream => synchronizer.StateStream;

        public SynchronizerRetryDecorator(ISynchronizer synchronizer)
        {
            this.synchronizer = synchronizer;
        }

        protected abstract bool TriggersRetry(SynchronizationException synchronizationException);

        public async UniTask<SynchronizationState> Synchronize(SynchronizationState fromState, CancellationToken cancellationToken = default)
        {
            var state = await synchronizer.Synchronize(fromState, cancellationToken);

            // Fault is read from the wrapped synchronizer right after it finishes, so the
            // predicate sees this attempt's exception.
            if (state == SynchronizationState.Faulted && TriggersRetry(Fault))
            {
                // Retries immediately with the original fromState and no count or delay, so only
                // the predicate stops the loop. With SynchronizerBase, RecoverAttempts grows only
                // if that fromState is Faulted.
                return await Synchronize(fromState, cancellationToken);
            }

            return state;
        }
    }
    
    public class SynchronizerRetryFunctionalDecorator : SynchronizerRetryDecorator
    {
        private readonly Func<SynchronizationException, bool> triggerRetry;

        public SynchronizerRetryFunctionalDecorator(ISynchronizer synchronizer, Func<SynchronizationException, bool> triggerRetry) : base(synchronizer)
        {
            this.triggerRetry = triggerRetry;
        }

        protected override bool TriggersRetry(SynchronizationException synchronizationException)
        {
            return triggerRetry.Invoke(synchronizationException);
        }
    }
}
