/*
 * Wraps another synchronizer and can suspend it for a period after certain faults. Reads pass
 * through to the wrapped synchronizer, except Fault, which reports the pause first. While a pause
 * is active, Synchronize skips the inner call. Otherwise it clears the pause, runs the inner
 * synchronizer, and asks the subclass's IsPausableFault whether a Faulted result starts a new
 * pause and for how long.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Ralvania.Synchronization
{
    public abstract class SynchronizerPauseDecorator<T> : SynchronizerPauseDecorator, IPausableSynchronizer<T>
    {
        private readonly ISynchronizer<T> synchronizer;

        public T Entity => synchronizer.Entity;

        protected SynchronizerPauseDecorator(ISynchronizer<T> synchronizer) : base(synchronizer)
        {
            this.synchronizer = synchronizer;
        }
    }
    
    public abstract class SynchronizerPauseDecorator: IPausableSynchronizer
    {
        private readonly ISynchronizer synchronizer;

        public SynchronizationPauseException PauseFault { get; private set; }

        protected SynchronizerPauseDecorator(ISynchronizer synchronizer)
        {
            this.synchronizer = synchronizer;
        }

        public bool IsSynchronizing => synchronizer.IsSynchronizing;
        public SynchronizationState State => synchronizer.State;
        /// <summary>
        /// An expired pause stays here until the next Synchronize calls Resume, so Fault can still
        /// report a pause after IsPaused turns false.
        /// </summary>
        public SynchronizationException Fault => PauseFault ?? synchronizer.Fault;
        public IUniTaskAsyncEnumerable<SynchronizationState> StateStream => synchronizer.StateStream;
        
        /// <summary>
        /// Compared against local time, so the pause ends once the clock passes ExpirationDate.
        /// </summary>
        public bool IsPaused => PauseFault != null && PauseFault.ExpirationDate > DateTime.Now;
        public DateTime PauseExpirationDate => PauseFault?.ExpirationDate ?? DateTime.MinValue;

        protected abstract bool IsPausableFault(SynchronizationException fault, out TimeSpan timeSpan);

        public async UniTask<SynchronizationState> Synchronize(SynchronizationState fromState, CancellationToken cancellationToken = default)
        {
            if (IsPaused)
            {
                this.DebugMessage(nameof(Synchronize), $"{synchronizer} is paused until: {PauseFault.ExpirationDate}");
                // Returns the inner synchronizer's current state without running it.
                return synchronizer.State;
            }

            Resume();

            var state = await synchronizer.Synchronize(fromState, cancellationToken);
            
            // Only a Faulted result is offered to IsPausableFault, which supplies the pause length
            // through its out parameter.
            if (state == SynchronizationState.Faulted && IsPausableFault(synchronizer.Fault, out var pausableFaultTimeSpan))
            {
                Pause(pausableFaultTimeSpan, synchronizer.Fault.State, synchronizer.Fault);
            }

            return state;
        }

        public void Pause(TimeSpan timeSpan, SynchronizationState state, Exception exception)
        {
            // TimeSpan.MaxValue means an indefinite pause. Any other span that would go past
            // DateTime.MaxValue makes Add throw ArgumentOutOfRangeException.
            var expirationDate = timeSpan == TimeSpan.MaxValue ? DateTime.MaxValue : DateTime.Now.Add(timeSpan);
            // The pause wraps the given state and exception.
            PauseFault = new SynchronizationPauseException(state, expirationDate, exception);
        }

        public void Resume()
        {
            PauseFault = null;
        }
    }
    
    /// <summary>
    /// A fault that also carries the time its pause ends.
    /// </summary>
    public class SynchronizationPauseException : SynchronizationException
    {
        public DateTime ExpirationDate { get; }

        public SynchronizationPauseException(SynchronizationState state, DateTime expirationDate) : base(state)
        {
            ExpirationDate = expirationDate;
        }

        public SynchronizationPauseException(SynchronizationState state, DateTime expirationDate, Exception innerException) : base(state, innerException)
        {
            ExpirationDate = expirationDate;
        }
    }
}
