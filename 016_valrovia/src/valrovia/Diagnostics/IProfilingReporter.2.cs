using System;

namespace VALROVIA.Diagnostics
{
	public interface IProfilingReporter : IDisposable
	{
		/// <summary>
		/// Disposable, so a reporter can release whatever it writes to.
		/// </summary>
		void Report(ProfilingSample sample);
	}
}
