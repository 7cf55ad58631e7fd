/*
 * Holds, replaces, updates and publishes a commit as observable state.
 */
using Ralvania.Synchronization;
using System;

namespace Ralvania.Profiles.Synchronization.State
{
	public interface IProfileStateManager : IObservable<ICommit>, IDisposable
	{
		ICommit GetState();
		void SetState(ICommit commit);
		void UpdateState(ICommit commit);
	}
}
