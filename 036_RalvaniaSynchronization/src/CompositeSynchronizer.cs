/*
 * Presents a group of child synchronizers for one entity as a single synchronizer. Its busy flag,
 * state and fault are worked out from the children on every read. Initialize readies the children
 * and then hands the composite itself to its triggers, so a trigger that fires syncs all children
 * together. Dispose tears down in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;

namespace Ralvania.Synchronization
{
    public class CompositeSynchronizer<T> : IInitializable, IDisposable, ISynchronizer<T>
    {
        public CompositeSynchronizer(T entity, IEnumerable<ISynchronizer<T>> synchronizers, IEnumerable<ISynchronizationTrigger> triggers)
        {
            Entity = entity;
            this.synchronizers = new List<ISynchronizer<T>>(synchronizers);
            this.triggers = new List<ISynchronizationTrigger>(triggers);
        }

        public T Entity { get; }
        public bool IsSynchronizing => Synchronizers.Any(s => s.IsSynchronizing);
        /// <summary>
        /// Takes the lowest underlying value among the children's states. With no children, Min
        /// throws InvalidOperationException, so the list needs at least one entry.
        /// </summary>
        public SynchronizationState State => (SynchronizationState) Synchronizers.Min(s => (int) s.State);
        /// <summary>
        /// Reports the first non-null child fault, in list order.
        /// </summary>
        public SynchronizationException Fault => Synchronizers.Where(s => s.Fault != null).Select(s => s.Fault).FirstOrDefault();
        public IUniTaskAsyncEnumerable<SynchronizationState> StateStream => UniTaskAsyncEnumerable.Create<SynchronizationState>(async (writer, token) =>
        {
            var last = State;
            while (!token.IsCancellationRequested)
            {
                // WaitUntil re-checks the aggregate once per player-loop frame, so a change that
                // reverts before the next check is never yielded.
                await UniTask.WaitUntil(() => last != State, cancellationToken: token);
                last = State;
                await writer.YieldAsync(State);
            }
        });

        public IEnumerable<ISynchronizer<T>> Synchronizers => synchronizers;

        private readonly List<ISynchronizer<T>> synchronizers;
        private readonly List<ISynchronizationTrigger> triggers;

        public virtual void Initialize()
        {
            foreach (var initializable in Synchronizers.OfType<IInitializable>())
            {
                initializable.Initialize();
            }

            foreach (var trigger in triggers)
            {
                trigger.Initialize(this);
            }
        }

        public virtual void Dispose()
        {
            foreach (var disposable in Synchronizers.OfType<IDisposable>())
            {
                disposable.Dispose();
            }

            foreach (var trigger in triggers)
            {
                trigger.Dispose();
            }
        }

        public virtual async UniTask<SynchronizationState> Synchronize(
            SynchronizationState fromState,
            CancellationToken cancellationToken = default)
        {
            // Each child runs through the Synchronize extension, which starts it from its own
            // current State rather than from fromState. The aggregate is read after all of them
            // finish.
            await UniTask.WhenAll(Synchronizers.Select(s => s.Synchronize(cancellationToken)));
            return State;
        }
    }
}
