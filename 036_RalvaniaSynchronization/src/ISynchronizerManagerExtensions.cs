/*
 * Convenience operations over a synchronizer manager. They look up an entity's synchronizer and
 * forward to it, and also give a manager-wide state over all registered synchronizers along with a
 * stream of its changes.
 */
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;

namespace Ralvania.Synchronization
{
    public static class ISynchronizerManagerExtensions
    {
        public static ISynchronizer<T> GetOrCreate<T>(this ISynchronizerManager<T> self, T entity)
        {
            // Create is called only when TryGet finds nothing; whether the new synchronizer then
            // gets registered is up to the manager.
            return self.TryGet(entity, out var synchronizer) ? synchronizer : self.Create(entity);
        }
        
        public static bool IsSynchronizing<T>(this ISynchronizerManager<T> self, T entity)
        {
            return self.Get(entity).IsSynchronizing;
        }

        public static SynchronizationState GetState<T>(this ISynchronizerManager<T> self, T entity)
        {
            return self.Get(entity).State;
        }

        public static bool Contains<T>(this ISynchronizerManager<T> self, T entity)
        {
            return self.TryGet(entity, out _);
        }

        public static UniTask<SynchronizationState> Synchronize<T>(
            this ISynchronizerManager<T> self,
            T entity,
            CancellationToken cancellationToken = default)
        {
            return self.Get(entity).Synchronize(cancellationToken);
        }
        
        public static IUniTaskAsyncEnumerable<SynchronizationState> GetStateStream<T>(this ISynchronizerManager<T> self)
        {
            return UniTaskAsyncEnumerable.Create<SynchronizationState>(async (writer, token) =>
            {
                var last = self.GetState();
                while (!token.IsCancellationRequested)
                {
                    // Polls the manager-wide state each frame and yields it only when it differs
                    // from the last value seen.
                    await UniTask.WaitUntil(() => last != self.GetState(), cancellationToken: token);
                    last = self.GetState();
                    await writer.YieldAsync(last);
                }
            });
        }

        public static SynchronizationState GetState<T>(this ISynchronizerManager<T> self)
        {
            // An empty manager counts as Synchronized. Otherwise the state with the lowest enum
            // value wins, so a single lagging synchronizer sets the whole result.
            return self.Synchronizers.Any()
                ? self.Synchronizers.Min(s => s.State)
                : SynchronizationState.Synchronized;
        }
    }
}
