/*
 * Handle for one profiling sample; each setter returns a handle, so calls can be chained.
 */
using System;

namespace VALROVIA.Diagnostics
{
	public interface IProfilingSampleHandler : IDisposable
	{
		IProfilingSampleHandler SetReport();
		IProfilingSampleHandler SetBudget(long budget);
		IProfilingSampleHandler SetBudget(long budget, ProfilingReport report);
	}
}
