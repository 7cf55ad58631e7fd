/*
 * Passes each report, and the final dispose, to a fixed list of reporters in the order given. The
 * constructor copies the sequence, and an exception from one reporter stops the calls to the ones
 * after it.
 */
using System.Collections.Generic;

namespace VALROVIA.Diagnostics {
	/// <summary>
	/// Composite reporter (might refer to other type of reporter).
	/// </summary>
	public class CompositeReporter : IProfilingReporter {
		#region Attributes

		private List<IProfilingReporter> reporters = new List<IProfilingReporter>();

		#endregion

		#region Constructors

		public CompositeReporter(IEnumerable<IProfilingReporter> reporters) {
			this.reporters.AddRange(reporters);
		}

		#endregion


		#region IDisposable Members

		public void Dispose() {
			reporters.ForEach(r => r.Dispose());
		}

		#endregion

		#region IProfilingReporter Members

		public void Report(ProfilingSample sample) {
			reporters.ForEach(r => r.Report(sample));
		}

		#endregion

	}
}
