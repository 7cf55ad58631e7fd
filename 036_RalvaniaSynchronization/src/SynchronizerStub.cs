/*
 * A synchronizer whose outcome is scripted. Each run waits Delay seconds, then either throws the
 * configured exception while its counter lasts or returns NextState. The SynchronizeStub helpers
 * each set one of these settings and then run through the Synchronize extension, so every result
 * still passes through SynchronizerBase's request and fault handling.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Ralvania.Synchronization
{
    public class SynchronizerStub<T> : SynchronizerStub, ISynchronizer<T>
    {
        public SynchronizerStub(
            T entity,
            float networkDelay,
            IEnumerable<ISynchronizationTrigger> synchronizationTriggers,
            DebugSettings debugSettings = default) : base(networkDelay, synchronizationTriggers, debugSettings)
        {
            Entity = entity;
        }

        public T Entity { get; }
    }
    
    public class SynchronizerStub: SynchronizerBase
    {
        public float Delay { get; set; } = 0f;
        public SynchronizationState NextState { get; set; } = SynchronizationState.Synchronized;
        public Exception NextException { get; set; }
        /// <summary>
        /// Number of runs left that throw NextException; the default of int.MaxValue in practice
        /// keeps throwing indefinitely.
        /// </summary>
        public int NextExceptionCounter { get; set; } = int.MaxValue;

        public SynchronizerStub(
            float delay,
            IEnumerable<ISynchronizationTrigger> synchronizationTriggers,
            DebugSettings debugSettings = default) : base(synchronizationTriggers, debugSettings)
        {
            Delay = delay;
        }

        public UniTask<SynchronizationState> SynchronizeStubNextState(
            SynchronizationState nextState,
            CancellationToken cancellationToken = default)
        {
            NextState = nextState;
            return this.Synchronize(cancellationToken);
        }

        public UniTask<SynchronizationState> SynchronizeStubFault(
            Exception exception,
            int exceptionOccurrences = int.MaxValue,
            CancellationToken cancellationToken = default)
        {
            NextException = exception;
            NextExceptionCounter = exceptionOccurrences;
            return this.Synchronize(cancellationToken);
        }

        public UniTask<SynchronizationState> SynchronizeStubDelay(
            float seconds,
            CancellationToken cancellationToken = default)
        {
            Delay = seconds;
            return this.Synchronize(cancellationToken);
        }

        public UniTask<SynchronizationState> SynchronizeStubSuccess(
            CancellationToken cancellationToken = default)
        {
            NextException = null;
            // Clears the exception first; otherwise a NextException that is still set with a
            // remaining count would keep faulting.
            return SynchronizeStubNextState(SynchronizationState.Synchronized, cancellationToken);
        }

        public int SynchronizeCoreCallsComplete { get; private set; }
        public int SynchronizeCoreCalls { get; private set; }

        protected override async UniTask<SynchronizationState> SynchronizeState(
            SynchronizationState state,
            int requestId,
            CancellationToken cancellationToken)
        {
            // A cancelled delay throws before any counter changes, so SynchronizeCoreCallsComplete
            // counts only runs that got past the wait.
            await UniTask.Delay(TimeSpan.FromSeconds(Delay), cancellationToken: cancellationToken);
            SynchronizeCoreCallsComplete++;
            // For example, SynchronizeStubFault(e, 2) makes the next two runs throw and the third
            // return NextState. NextException then stays set with a counter of 0.
            if (NextException != null && NextExceptionCounter > 0)
            {
                NextExceptionCounter--;
                // Cloneable exceptions are thrown as fresh copies, so each fault is a separate
                // object; SynchronizationException copies keep RecoverAttempts.
                if (NextException is ICloneable cloneable) throw cloneable.Clone() as Exception;
                throw NextException;
            }
            return NextState;
        }
    }
}
