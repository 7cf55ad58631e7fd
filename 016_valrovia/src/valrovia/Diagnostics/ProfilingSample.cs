/*
 * Node of a profiling tree: over repeated Begin/End pairs it adds up calls, total and per-call
 * times, and budget overruns. Children live in a name-keyed dictionary; before Unity serializes,
 * they are copied into an array sorted by time, and after deserializing they are rebuilt into the
 * dictionary. Dispose runs the callback given to Begin once, so a using block can end the sample.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALROVIA.Diagnostics {
	/// <summary>
	/// A profiling sample represents a profiled block of source code, which stores information regarding it's time execution and number of calls to it.
	/// </summary>
	[Serializable]
	public class ProfilingSample : IProfilingSampleHandler, UnityEngine.ISerializationCallbackReceiver {
		#region Attributes

		[NonSerialized]
		public int id;

		public string name;

		public int calls;

		public int callsOutOfBudget;

		public long callBudget;

		/// <summary>
		/// Sum of every call's duration, without the time the session spent on its own work.
		/// </summary>
		public long time;

		public long timeCall;

		public long timeCallMax;

		/// <summary>
		/// Time the session spent on its own work during this call, subtracted in End.
		/// </summary>
		[NonSerialized]
		public long timeInternal;

		[NonSerialized]
		public long timeBegin;


		[NonSerialized]
		public Dictionary<string, ProfilingSample> childrenMap;

		public ProfilingSample[] children;

		[NonSerialized]
		public ProfilingReport report;

		[NonSerialized]
		public ProfilingReport reportBudget;

		[NonSerialized]
		public Action<ProfilingSample> onDispose;

		static int instanceIdNext;

		#endregion

		#region Methods

		/// <summary>
		/// Lets a sample be tested as a bool for non-null, as in if (!parent).
		/// </summary>
		public static implicit operator bool(ProfilingSample me) => me != null;

		public ProfilingSample() {
			id = instanceIdNext++;
			childrenMap = new Dictionary<string, ProfilingSample>();
		}

		/// <summary>
		/// Totals are kept, so reusing a node under the same name keeps adding up calls.
		/// </summary>
		public void Begin(string name, long time, Action<ProfilingSample> onDispose) {
			this.name = name;
			this.onDispose = onDispose;
			calls++;
			timeCall = 0;
			timeInternal = 0;
			timeBegin = time;
		}

		/// <summary>
		/// A sample begun at 100 and ended at 180 with 20 internal gives timeCall 60, which counts
		/// as an overrun against a budget of 50.
		/// </summary>
		public void End(long time) {
			timeCall = time - timeBegin - timeInternal;
			timeCallMax = Math.Max(timeCall, timeCallMax);
			callsOutOfBudget += (callBudget > 0 && timeCall > callBudget) ? 1 : 0;
			this.time += timeCall;
		}

		/// <summary>
		/// The callback is cleared after it runs, so a second Dispose does nothing.
		/// </summary>
		public virtual void Dispose() {
			if (onDispose != null) {
				onDispose(this);
				onDispose = null;
			}
		}

		/// <summary>
		/// Returns the node to its starting state for pooling; id is kept.
		/// </summary>
		public void Reset() {
			name = null;
			childrenMap.Clear();
			children = null;
			time = 0;
			timeBegin = 0;
			timeCall = 0;
			timeCallMax = 0;
			timeInternal = 0;
			calls = 0;
			callsOutOfBudget = 0;
			report = ProfilingReport.None;
			reportBudget = ProfilingReport.None;
			callBudget = 0;
		}

		public override string ToString() {
			return $"Sample({name + id})";
		}

		#endregion

		#region Properties (virtual)

		public virtual IEnumerable<ProfilingSample> Children {
			get {
				return childrenMap?.Values ?? Enumerable.Empty<ProfilingSample>();
			}
		}

		#endregion

		#region IProfilingSample Members

		/// <summary>
		/// A budget level, when set, applies only once an overrun has happened; with Log, budget
		/// Warning and two overruns, the result is Warning.
		/// </summary>
		public ProfilingReport GetReport() {
			if (reportBudget != default(ProfilingReport)) {
				return callsOutOfBudget > 0 ? reportBudget : report;
			} else {
				return report;
			}
		}

		public IProfilingSampleHandler SetReport() {
			report = ProfilingReport.Log;
			return this;
		}

		public IProfilingSampleHandler SetReport(ProfilingReport report) {
			this.report = report;
			return this;
		}

		public IProfilingSampleHandler SetBudget(long budget) {
			this.callBudget = budget;
			return this;
		}

		public IProfilingSampleHandler SetBudget(long budget, ProfilingReport report) {
			this.callBudget = budget;
			this.reportBudget = report;
			return this;
		}

		#endregion

		#region ISerializationCallbackReceiver Members

		void UnityEngine.ISerializationCallbackReceiver.OnBeforeSerialize() {
			this.children = new ProfilingSample[childrenMap.Count];

			int i = 0;
			foreach (var child in childrenMap.Values.OrderByDescending(s => s.time)) {
				this.children[i++] = child;
			}
		}

		void UnityEngine.ISerializationCallbackReceiver.OnAfterDeserialize() {
			childrenMap.Clear();
			foreach (var child in this.children) {
				childrenMap[child.name] = child;
			}
		}

		#endregion

	}

	[Flags]
	public enum ProfilingReportOptions
	{
		Time                        = 0x00,
		TimeCall                    = 0x01,
		TimeCallAverage             = 0x02,
		TimeCallMax                 = 0x04,
		TimePercentage              = 0x08,
		Calls                       = 0x10,
		CallBudget                  = 0x20,
		CallsOutOfBudget            = 0x40,
	}
}
