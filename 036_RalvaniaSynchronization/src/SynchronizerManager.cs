/*
 * Keeps one synchronizer per entity in a dictionary and supports lookup and removal. Subclasses
 * supply Create, and through the protected map they supply any registration.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;

namespace Ralvania.Synchronization
{
    public abstract class SynchronizerManager<T>: ISynchronizerManager<T>
    {
        protected readonly Dictionary<T, ISynchronizer<T>> map = new Dictionary<T, ISynchronizer<T>>();

        public abstract ISynchronizer<T> Create(T entity);
        
        public ISynchronizer<T> Get(T entity)
        {
            // Indexes the dictionary directly, so an unknown entity throws KeyNotFoundException.
            return map[entity];
        }

        public IEnumerable<ISynchronizer<T>> Synchronizers => map.Values;

        public bool Remove(T entity)
        {
            if (!TryGet(entity, out var synchronizer))
            {
                return false;
            }

            // The entry is removed before disposal, so the synchronizer is no longer listed even
            // if Dispose throws.
            map.Remove(entity);

            if (synchronizer is IDisposable disposable)
            {
                disposable.Dispose();
            }

            return true;
        }

        public bool TryGet(T entity, out ISynchronizer<T> synchronizer)
        {
            synchronizer = null;
            if (map.TryGetValue(entity, out var existing))
            {
                synchronizer = existing;
            }

            // A key mapped to null also counts as absent.
            return synchronizer != null;
        }
    }
}
