/*
 * An exception that records which synchronization state failed and how many recovery attempts have
 * been made. It can copy itself, so the same fault can be thrown again as a fresh instance.
 */
using System;

namespace Ralvania.Synchronization
{
    public class SynchronizationException : Exception, ICloneable
    {
        public int RecoverAttempts { get; set; } = 0;
        
        private static string GetMessage(SynchronizationState state)
        {
            return $"A problem occurred while synchronizing state {state}";
        }
        
        public SynchronizationState State { get; set; }
        
        public SynchronizationException(SynchronizationState state) : base(GetMessage(state))
        {
            State = state;
        }

        public SynchronizationException(SynchronizationState state, Exception innerException) : base(GetMessage(state), innerException)
        {
            State = state;
        }

        /// <summary>
        /// Copies the state, the inner exception and the attempt count; a subclass must override
        /// this to keep its own type and fields.
        /// </summary>
        public virtual object Clone()
        {
            return new SynchronizationException(State, InnerException)
            {
                RecoverAttempts = RecoverAttempts
            };
        }
    }
}
