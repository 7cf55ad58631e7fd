/*
 * Turns a profiling sample tree into indented text and logs it to the Unity console at the
 * sample's report level; None prints nothing. Stack traces for plain logs are turned off during
 * the write and then restored. On Android, reports over 1024 characters are split at line breaks.
 * Children appear under their parent, largest time first, each with its share of the parent's
 * time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using VALROVIA.Extensions;

namespace VALROVIA.Diagnostics {
	/// <summary>
	/// Reports given profiling sample to the console log.
	/// </summary>
	public class ProfilingConsoleReporter : IProfilingReporter {
		#region Attributes

		StringBuilder reportBuilder = new StringBuilder();

		ProfilingSample reportRoot;

		#endregion

		#region Methods

		public void Report(ProfilingSample sample) {
			// Only the plain Log type is changed; warnings and errors keep their traces.
			var stackTraceLogType = Application.GetStackTraceLogType(LogType.Log);
			Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.None);

			string report = CreateReport(sample);
			switch (sample.GetReport()) {
				case ProfilingReport.Log:
					Log(report, Debug.Log);
					break;

				case ProfilingReport.Warning:
					Log(report, Debug.LogWarning);
					break;

				case ProfilingReport.Error:
					Log(report, Debug.LogError);
					break;
			}

			Application.SetStackTraceLogType(LogType.Log, stackTraceLogType);
		}

		private void Log(string report, Action<string> Log) {
			if (report.Length > 1024 && Application.platform == RuntimePlatform.Android) {
				var splittenReport = this.Split(report, 1024, '\n');
				while(splittenReport.MoveNext()) {
					Log(splittenReport.Current);
				}
				return;
			}

			Log(report);
		}

		/// <summary>
		/// Packs whole lines into chunks and emits one when the next line would push it past
		/// MaxLength. Lines of 600, 300 and 400 characters give chunks of 902 and 401. A single
		/// line longer than MaxLength still goes out whole.
		/// </summary>
		IEnumerator<string> Split(string Log, int MaxLength, params char[] separator) {
			string[] lines = Log.Split(separator);
			int i = 0;
			var buffer = new StringBuilder();
			while (i < lines.Length) {
				buffer.Append(lines[i]).Append("\n");
				if (i == lines.Length - 1 || buffer.Length + lines[i + 1].Length > MaxLength) {
					string result = buffer.ToString();
					buffer.Clear();
					yield return result;
				}
				++i;
			}
		}

		/// <summary>
		/// The shared builder is cleared after each use, so every report starts empty.
		/// </summary>
		public string CreateReport(ProfilingSample sample) {
			reportRoot = sample;
			var report =  this.AppendSample(reportBuilder, sample).ToString();
			reportBuilder.Clear();
			return report;
		}

		public StringBuilder AppendSample(StringBuilder builder, ProfilingSample sample) {
			return AppendSample(builder, sample, parent:sample);
		}

		/// <summary>
		/// Percent is taken against the parent's total, and the top sample is its own parent, so it
		/// shows 100%; a 250 ms child under a 1000 ms parent prints 25.00%.
		/// </summary>
		StringBuilder AppendSample(StringBuilder builder, ProfilingSample sample, ProfilingSample parent, int indent = 0) {

			int childrenCount = sample.childrenMap.Count;
			double percent = 100d * sample.time / parent.time;

			// The session root is found by name and prints now minus its last call duration
			// instead of timings.
			var isRootSession = sample.name == ProfilingSession.Name;

			builder.AppendMany(indent, "    ").Append("> ");
			if (isRootSession) {
				var sessionDate = DateTime.Now.Subtract(TimeSpan.FromMilliseconds(sample.timeCall));
				sessionDate.ToString(CultureInfo.CurrentUICulture);
				builder.Append(' ').Append(sessionDate);
			} else {
				builder.Append($"{percent:00.00}% ({sample.time:0000} ms) ({sample.calls:00000}x) ");

				builder.Append(sample.name).Append(' ');
				builder.AppendWhere(false, $"(last: {sample.timeCall:0000} ms) (max: {sample.timeCallMax:0000} ms) ");
				// Budget overruns are marked with Unity rich-text color tags.
				builder.AppendWhere(sample.callsOutOfBudget > 0, $"<color=yellow>-> ({sample.callsOutOfBudget:00000}x > {sample.callBudget:0000} ms budget)!!</color>");
			}

			if (childrenCount > 0) {
				builder.AppendLine();

				int i = 0;
				// A newline is added between children only, so the report has no trailing newline.
				foreach(var child in sample.childrenMap.Values.OrderByDescending(c => c.time)) {
					this.AppendSample(builder, child, parent: sample, indent: indent+1)
						.AppendWhere((i < childrenCount - 1), '\n')
					;
					i++;
				}
			}

			return builder;
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Dispose this instance.
		/// </summary>
		public void Dispose() {
			reportBuilder.Clear();
			reportRoot = null;
		}

		#endregion

	}
}
