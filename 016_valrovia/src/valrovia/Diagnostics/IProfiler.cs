/*
 * A profiling session that also holds a settable Session property of the same kind.
 */
namespace VALROVIA.Diagnostics
{
	public interface IProfiler : IProfilingSession
	{
		IProfilingSession Session			{ get; set; }
	}
}
