using System;

namespace VALROVIA.Diagnostics {
	/// <summary>
	/// Ordered by severity; the online reporter compares against None.
	/// </summary>
	public enum ProfilingReport {
		None,
		Log,
		Warning,
		Error,
	}

	/// <summary>
	/// Allows modification of the profiling sample.
	/// </summary>
	public interface IProfilingSampleHandler: IDisposable {
		/// <summary>
		/// Sets the profiling sample report.
		/// </summary>
		/// <returns>The profiling sample handler.</returns>
		IProfilingSampleHandler SetReport();

		/// <summary>
		/// Sets the profiling sample report.
		/// </summary>
		/// <returns>The profiling sample handler.</returns>
		IProfilingSampleHandler SetReport(ProfilingReport report);

		/// <summary>
		/// Sets the profiling sample budget.
		/// </summary>
		/// <returns>The profiling sample handler</returns>
		IProfilingSampleHandler SetBudget(long budget);

		/// <summary>
		/// Sets the profiling sample budget.
		/// </summary>
		/// <returns>The profiling sample handler</returns>
		IProfilingSampleHandler SetBudget(long budget, ProfilingReport report);
	}

	/// <summary>
	/// Container for profiling samples.
	/// </summary>
	public interface IProfilingSample {
		#region Properties

		ProfilingSample Root { get; }

		ProfilingSample Current { get; }

		#endregion
	}

	/// <summary>
	/// Defines a profiling session to estimate the performance of a given piece of code.
	/// </summary>
	public interface IProfilingSession : IProfilingSample, IDisposable {
		#region Properties

		/// <summary>
		/// Milliseconds since the session started.
		/// </summary>
		long Time { get; }
		#endregion

		#region Methods

		IProfilingSampleHandler BeginSample(string name);

		void EndSample();

		#endregion
	}
}
