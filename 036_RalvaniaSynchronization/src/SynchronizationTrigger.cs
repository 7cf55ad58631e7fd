/*
 * Base for triggers bound to a synchronizer. The public Initialize stores the target before
 * calling the subclass Initialize, so subclasses can use Synchronizer from that point on.
 */
namespace Ralvania.Synchronization
{
    public abstract class SynchronizationTrigger : ISynchronizationTrigger
    {
        protected ISynchronizer Synchronizer { get; set; }
        
        public void Initialize(ISynchronizer synchronizer)
        {
            Synchronizer = synchronizer;
            Initialize();
        }

        public abstract void Initialize();
        public abstract void Dispose();
    }
    
    public abstract class SynchronizationTrigger<T>: SynchronizationTrigger
    {
        /// <summary>
        /// Yields null when the stored synchronizer is not an ISynchronizer&lt;T&gt;.
        /// </summary>
        protected new ISynchronizer<T> Synchronizer => base.Synchronizer as ISynchronizer<T>;
    }
    
    public abstract class SynchronizationTrigger<S, T> : SynchronizationTrigger<T>
        where S : ISynchronizer<T>
    {
        /// <summary>
        /// Uses a direct cast, so a mismatched type throws InvalidCastException.
        /// </summary>
        protected new S Synchronizer => (S) base.Synchronizer;
    }
}
