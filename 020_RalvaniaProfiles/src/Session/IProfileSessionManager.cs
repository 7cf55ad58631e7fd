/*
 * Disposable factory of per-profile sessions that can list every session and remove one by
 * profile.
 */
using System;
using System.Collections.Generic;
using Ralvania.Synchronization;

namespace Ralvania.Profiles.Session
{
	public interface IProfileSessionManager : IDisposable, IFactory<IProfile, IProfileSession>
	{
		IEnumerable<IProfileSession> Sessions { get; }
		void Remove(IProfile profile);
	}
}
