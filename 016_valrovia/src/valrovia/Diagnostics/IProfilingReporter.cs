using System;

namespace VALROVIA.Diagnostics {
	/// <summary>
	/// Defines the <see cref="ProfilingSample"/> reporting mechanism.
	/// </summary>
	public interface IProfilingReporter: IDisposable {
		#region Methods

		/// <summary>
		/// Reports the specified profiling sample.
		/// </summary>
		void Report(ProfilingSample sample);
		
		#endregion
	}
}
