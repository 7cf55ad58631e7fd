/*
 * Runs synchronizations for one entity and keeps only one live request at a time. Synchronize
 * opens a request via StartRequest, which cancels any request still running. It then awaits the
 * subclass's SynchronizeState, records the resulting State and Fault, and releases the request in
 * DisposeRequest. Triggers receive this instance on Initialize and are disposed along with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using UnityEngine;

namespace Ralvania.Synchronization
{
    public abstract class SynchronizerBase<T> : SynchronizerBase, ISynchronizer<T>
    {
        public T Entity { get; }
        
        protected SynchronizerBase(
            T entity,
            IEnumerable<ISynchronizationTrigger> synchronizationTriggers,
            DebugSettings debugSettings = default) : base(synchronizationTriggers, debugSettings)
        {
            Entity = entity;
        }
    }
    
    public abstract class SynchronizerBase: ISynchronizer, IInitializable, IDisposable
    {
        private readonly List<ISynchronizationTrigger> synchronizationTriggers = new List<ISynchronizationTrigger>();
        private readonly DebugSettings debugSettings;
        protected IEnumerable<ISynchronizationTrigger> Triggers => synchronizationTriggers;

        public SynchronizationState State { get; protected set; } = SynchronizationState.None;
        public SynchronizationException Fault { get; protected set; }
        public IUniTaskAsyncEnumerable<SynchronizationState> StateStream => UniTaskAsyncEnumerable.Create<SynchronizationState>(async (writer, token) =>
        {
            var last = State;
            while (!token.IsCancellationRequested)
            {
                // Checks State once per player-loop frame and yields each new value; a change that
                // reverts between checks is missed.
                await UniTask.WaitUntil(() => State != last, cancellationToken: token);
                last = State;
                await writer.YieldAsync(State);
            }
        });

        /// <summary>
        /// True from StartRequest until the request that currently owns RequestCancellationSource
        /// releases it in DisposeRequest.
        /// </summary>
        public virtual bool IsSynchronizing => RequestCancellationSource != null;
        private CancellationTokenSource RequestCancellationSource { get; set; }
        /// <summary>
        /// Post-incremented once per request, so the first request gets id 0 and the next gets 1.
        /// The id is passed to SynchronizeState and printed in debug output.
        /// </summary>
        protected int requestTokenCounter = 0;

        protected SynchronizerBase(
            IEnumerable<ISynchronizationTrigger> synchronizationTriggers = null,
            DebugSettings debugSettings = default)
        {
            this.synchronizationTriggers.AddRange(synchronizationTriggers ?? Enumerable.Empty<ISynchronizationTrigger>());
            this.debugSettings = debugSettings;
        }

        public virtual void Initialize()
        {
            foreach (var synchronizationTrigger in synchronizationTriggers)
            {
                synchronizationTrigger.Initialize(this);
            }

            DebugMessage(nameof(Initialize), "Synchronizer Initialized.");
        }

        public virtual async UniTask<SynchronizationState> Synchronize(
            SynchronizationState fromState,
            CancellationToken cancellationToken = default)
        {
            var (requestToken, requestLocalCancellationSource) = StartRequest(cancellationToken);
            DebugMessage(nameof(Synchronize), $"Start Synchronization From State: {fromState}", requestToken);

            try
            {
                // Retrying from Faulted counts as a recovery attempt on the stored fault. For
                // example, a fault at 2 attempts goes to 3 before the retry runs.
                if (fromState == SynchronizationState.Faulted && Fault != null)
                {
                    Fault.RecoverAttempts++;
                }
                
                // RequestCancellationSource is read before the await, while it still holds this
                // request's source, so a later request's cancel reaches this SynchronizeState
                // through that token.
                State = await SynchronizeState(fromState, requestToken, RequestCancellationSource.Token);
                // Only a Synchronized result clears the fault; any other state keeps the previous
                // one.
                Fault = State == SynchronizationState.Synchronized ? null : Fault;
                DebugMessage(nameof(Synchronize), $"Completed with state: {State}", requestToken);
            }
            catch (SynchronizationException synchronizationException)
            {
                // Carries the attempt count over to the new fault, so the count keeps growing
                // across repeated failures instead of restarting at 0.
                if (fromState == SynchronizationState.Faulted && Fault != null)
                {
                    synchronizationException.RecoverAttempts = Fault.RecoverAttempts;
                }
                
                State = SynchronizationState.Faulted;
                Fault = synchronizationException;
                DebugMessage(nameof(Synchronize), $"Faulted From State: {Fault.State}, Type: {Fault.GetType().Name}, Inner: {Fault.InnerException?.Message}", requestToken);
            }
            catch (OperationCanceledException)
            {
                // Cancellation leaves State and Fault as they were and is rethrown to the caller;
                // unexpected exceptions below are handled the same way.
                DebugMessage(nameof(Synchronize), $"Cancelled", requestToken);
                throw;
            }
            catch (Exception other)
            {
                DebugMessage(nameof(Synchronize), $"Unexpected exception: {other.Message}", requestToken);
                throw;
            }
            finally
            {
                DisposeRequest(requestLocalCancellationSource);
            }

            return State;
        }

        private Tuple<int, CancellationTokenSource> StartRequest(CancellationToken cancellationToken)
        {
            if (isDisposed)
            {
                throw new InvalidOperationException("Synchronizing after dispose");
            }

            // A request still in flight is cancelled here, and its own finally block later
            // disposes its source.
            if (RequestCancellationSource != null)
            {
                DebugMessage($"{nameof(Synchronize)}", "Cancelling previous synchronize request",
                    requestTokenCounter + 1);
                RequestCancellationSource?.Cancel();
            }

            var localCancellationSource =
                RequestCancellationSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            // The source is both stored as the live request and returned, so the caller can later
            // tell whether it is still the current one.
            return new Tuple<int, CancellationTokenSource>(requestTokenCounter++, localCancellationSource);
        }

        private void DisposeRequest(IDisposable request)
        {
            request.Dispose();
            // Clears the field only if no newer request has replaced it, so finishing an older
            // request does not mark a newer one idle.
            if (request == RequestCancellationSource)
            {
                RequestCancellationSource = null;
            }
        }

        /// <summary>
        /// Subclass work. A SynchronizationException thrown here turns State to Faulted with that
        /// exception as Fault; other exceptions propagate.
        /// </summary>
        protected abstract UniTask<SynchronizationState> SynchronizeState(SynchronizationState state, int requestId, CancellationToken cancellationToken);

        /// <summary>
        /// Serializable with public fields so Unity can store it; default values leave logging off.
        /// </summary>
        [Serializable]
        public struct DebugSettings
        {
            public bool enabled;
            public Color color;
        }

        /// <summary>
        /// Builds the message only when logging is enabled, which avoids string work otherwise.
        /// </summary>
        protected virtual void DebugMessage(string method, Func<string> buildMessage, int requestToken)
        {
            if (!debugSettings.enabled)
            {
                return;
            }

            this.DebugMessage(requestToken.ToString(), method, buildMessage(), debugSettings.color);
        }

        protected virtual void DebugMessage(string method, string message, int requestToken)
        {
            if (!debugSettings.enabled)
            {
                return;
            }

            this.DebugMessage(requestToken.ToString(), method, message, debugSettings.color);
        }

        protected virtual void DebugMessage(string method, string message)
        {
            if (!debugSettings.enabled)
            {
                return;
            }

            this.DebugMessage(method, message, debugSettings.color);
        }

        private bool isDisposed = false;

        public virtual void Dispose()
        {
            // Setting the flag first makes any later Synchronize call throw
            // InvalidOperationException from StartRequest.
            isDisposed = true;
            // Cancels the token that an in-flight SynchronizeState was given.
            RequestCancellationSource?.Cancel();
            RequestCancellationSource?.Dispose();
            
            foreach (var synchronizationTrigger in synchronizationTriggers)
            {
                synchronizationTrigger.Dispose();
            }
        }
        
        public override string ToString()
        {
            return GetType().Name;
        }
    }
}
