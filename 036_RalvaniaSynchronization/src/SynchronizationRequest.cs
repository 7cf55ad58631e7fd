/*
 * One synchronization request with its own id and a cancellation source linked to the caller's
 * token. Building a request from a previous one cancels that one and remembers its id, so in a
 * chain only the newest request stays live.
 */
using System;
using System.Threading;

namespace Ralvania.Synchronization
{
    public class SynchronizationRequest : IDisposable
    {
        public int PreviousCancelledRequestId { get; } = -1;
        private static int nextId = 0;

        public SynchronizationRequest(SynchronizationState state,
            CancellationToken cancellationToken,
            SynchronizationRequest previous = null)
        {
            // Ids come from one static counter shared by all instances, starting at 0.
            Id = nextId++;
            State = state;
            CancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

            if (previous != null)
            {
                previous.Cancel();
                PreviousCancelledRequestId = previous.Id;
            }
        }

        public int Id { get; }
        public SynchronizationState State { get; }
        public CancellationTokenSource CancellationTokenSource { get; }
        public CancellationToken CancellationToken => CancellationTokenSource.Token;

        public void Cancel()
        {
            CancellationTokenSource.Cancel();
        }

        public void Dispose()
        {
            CancellationTokenSource.Dispose();
        }
    }
}
