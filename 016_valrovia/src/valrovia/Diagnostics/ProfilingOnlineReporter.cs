/*
 * Passes a sample to a wrapped local reporter, then, in a finally block, PUTs it as JSON to the
 * URL when its level is above None. Each request has a four-second timeout and Retry(3). Requests
 * are tracked so that Dispose cancels pending ones before disposing the local reporter.
 */
using System;
using System.Text;
using UniRx;
using UnityEngine;

namespace VALROVIA.Diagnostics {
	/// <summary>
	/// An online profiling reporter.
	/// </summary>
	public class ProfilingOnlineReporter : IProfilingReporter {
		#region Attributes

		CompositeDisposable requests = new CompositeDisposable();

		string url;

		IProfilingReporter localReporter;

		#endregion

		#region Constructors

		public ProfilingOnlineReporter(string url) : this(url, new ProfilingConsoleReporter()) {
		}

		public ProfilingOnlineReporter(string url, IProfilingReporter localReporter) {
            this.url = url;
			this.localReporter = localReporter;
        }

		#endregion

		#region IDisposable Members

		public void Dispose() {
			requests.Dispose();
			localReporter.Dispose();
		}

		#endregion

		#region IProfilingReporter Members

		public void Report(ProfilingSample sample) {
			string jsonProfile = null;
			try {
				localReporter.Report(sample);
			} finally {
				if (sample.GetReport() > ProfilingReport.None) {
					jsonProfile = JsonUtility.ToJson(sample);

					ObservableWebRequest.Put(url, Encoding.UTF8.GetBytes(jsonProfile), null, null, 10)
						.Timeout(TimeSpan.FromSeconds(4))
						.Retry(3)
						.Subscribe(response => {
							Debug.Log("Profile stored in server: " + response);
						})
						.AddTo(requests);
				}
			}
		}

		#endregion
	}
}
