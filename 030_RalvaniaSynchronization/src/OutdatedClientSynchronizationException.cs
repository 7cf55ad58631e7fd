/*
 * Signals that the remote was written by a newer client version. The synchronizer records it as a
 * fault and the retry filter never retries it.
 */
using System;

namespace Ralvania.Synchronization
{
	public class OutdatedClientSynchronizationException : SynchronizationException
	{
		public OutdatedClientSynchronizationException(SynchronizationState state, Exception innerException) : base(state, innerException)
		{
		}

		public OutdatedClientSynchronizationException(SynchronizationState state) : base(state)
		{
		}
	}
}
