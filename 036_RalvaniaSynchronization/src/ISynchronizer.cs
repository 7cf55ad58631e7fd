/*
 * Declares the synchronization contracts: a synchronizer exposes whether it is running, its
 * current state, its last fault and a stream of states, and Synchronize runs it from a given state
 * and returns the state reached. A trigger is handed its synchronizer through Initialize and
 * disposed to stop; the pausable, typed and manager interfaces build on that base.
 */
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Ralvania.Synchronization
{
    public interface ISynchronizer
    {
        bool IsSynchronizing { get; }
        SynchronizationState State { get; }
        SynchronizationException Fault { get; }
        IUniTaskAsyncEnumerable<SynchronizationState> StateStream { get; }

        UniTask<SynchronizationState> Synchronize(SynchronizationState fromState, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Covariant, so a synchronizer of a derived entity type can be used where one of a base type
    /// is expected.
    /// </summary>
    public interface ISynchronizer<out T> : ISynchronizer
    {
        T Entity { get; }
    }

    /// <summary>
    /// A paused synchronizer makes no request until the pause expires or Resume is called.
    /// </summary>
    public interface IPausableSynchronizer : ISynchronizer
    {
        bool IsPaused { get; }
        System.DateTime PauseExpirationDate { get; }

        void Pause(System.TimeSpan timeSpan, SynchronizationState state, System.Exception exception);
        void Resume();
    }

    public interface IPausableSynchronizer<out T> : IPausableSynchronizer, ISynchronizer<T>
    {
    }

    public interface ISynchronizationTrigger : System.IDisposable
    {
        void Initialize(ISynchronizer synchronizer);
    }

    public interface ISynchronizationTrigger<T> : ISynchronizationTrigger
    {
    }

    /// <summary>
    /// One synchronizer per entity.
    /// </summary>
    public interface ISynchronizerManager<T>
    {
        System.Collections.Generic.IEnumerable<ISynchronizer<T>> Synchronizers { get; }

        ISynchronizer<T> Create(T entity);
        ISynchronizer<T> Get(T entity);
        bool TryGet(T entity, out ISynchronizer<T> synchronizer);
        bool Remove(T entity);
    }

    /// <summary>
    /// Runs once the synchronizer is built (SynchronizerBase binds its triggers here).
    /// </summary>
    public interface IInitializable
    {
        void Initialize();
    }
}

namespace Ralvania
{
    public interface IFactory<out T>
    {
        T Create();
    }

    /// <summary>
    /// The parameter type is contravariant and the result covariant.
    /// </summary>
    public interface IFactory<in TParam, out T>
    {
        T Create(TParam param);
    }
}
