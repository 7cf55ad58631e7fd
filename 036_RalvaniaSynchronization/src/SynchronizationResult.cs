/*
 * Pairs a resulting state with an optional fault. The two-argument constructor chains to the
 * one-argument one to set State, then sets Fault.
 */
namespace Ralvania.Synchronization
{
    public class SynchronizationResult
    {
        public SynchronizationResult(SynchronizationState state, SynchronizationException fault) : this(state)
        {
            Fault = fault;
        }

        public SynchronizationResult(SynchronizationState state)
        {
            State = state;
        }

        private SynchronizationState State { get; }
        private SynchronizationException Fault { get; }
    }
}
