namespace Ralvania.Synchronization
{
    /// <summary>
    /// The order is the precedence: combined states take the lowest value (CompositeSynchronizer.State,
    /// ISynchronizerManagerExtensions.GetState), so a fault anywhere wins and the whole is Synchronized only when every
    /// part is. Names that mean the same state share its value, so a state set under one name is read under the other.
    /// </summary>
    public enum SynchronizationState
    {
        UNKNOWN,
        Faulted,
        Failed = Faulted,
        FaultPending = Faulted,
        Error = Faulted,
        Disabled,
        Recover,
        None,
        Detecting,
        Synchronizing,
        Changed,
        Outdated,
        ResolveOnline,
        ResolveLocal,
        ResolveRemote,
        Restored,
        Synchronized,
        Done = Synchronized,
        Idle = Synchronized,
    }
}
