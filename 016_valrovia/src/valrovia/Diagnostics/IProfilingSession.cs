/*
 * A disposable profiling session with a root and a current sample; BeginSample opens a named
 * sample and EndSample closes one.
 */
using System;

namespace VALROVIA.Diagnostics
{
	public interface IProfilingSession : IDisposable
	{
		long Time							{ get; }
		ProfilingSample Root				{ get; }
		ProfilingSample Current				{ get; }

		IProfilingSampleHandler BeginSample(string name);
		void EndSample();
	}
}
