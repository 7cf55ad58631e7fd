using System;

namespace VALROVIA.Diagnostics {
	/// <summary>
	/// Defines the <see cref="ProfilingSample"/> reporting mechanism.
	/// Disposable, so a reporter can release whatever it writes to.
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
