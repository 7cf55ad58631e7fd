/*
 * Times nested code blocks with a stopwatch and a stack of open samples. Repeated blocks with the
 * same name under the same parent share one node. The constructor starts the clock and opens the
 * root Session sample at Log level. Every sample is reported as it ends, and the time spent
 * reporting is removed from samples still open. Ending the root returns the whole tree to the
 * pool.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace VALROVIA.Diagnostics {
	/// <summary>
	/// Defines a profiling session to estimate the performance of a given piece of code.
	/// </summary>
	public class ProfilingSession : IProfilingSession {
		#region Attributes (readonly)

		public const string Name = "Session";

		IProfilingReporter reporter;

		Stack<ProfilingSample> sampleStack = new Stack<ProfilingSample>();
		Stopwatch watch = new Stopwatch();

		#endregion

		#region Attributes

		ProfilingSample sampleSession;

		ObjectPool<ProfilingSample> samplePool;

		Stopwatch watchInternal = new Stopwatch();

		#endregion

		#region Constructors 

		public ProfilingSession(IProfilingReporter reporter, int capacity = 10, int preallocation = 10) {
			this.reporter = reporter;
			this.samplePool = new ObjectPool<ProfilingSample>(capacity, preallocation, () => new ProfilingSample(), s => s.Reset());

			watch.Start();
			BeginSample(Name);
		}

		#endregion

		#region Properties (abstract 'get' implementation)

		public long Time {
			get {
				return watch.ElapsedMilliseconds;
			}
		}

		public ProfilingSample Root {
			get {
				return sampleSession;
			}
		}

		public ProfilingSample Current {
			get {
				return sampleStack.Count > 0 ? sampleStack.Peek() : null;
			}
		}

		#endregion

		#region IDisposable Members

		public void Dispose() {
			// Drops samples left open above the root, so the root's callback pops the root itself
			// and the tree is released.
			if (sampleStack.Count > 1) {
				sampleStack.Clear();
				sampleStack.Push(this.sampleSession);
			}
			
			sampleSession.Dispose();
			sampleSession = null;
			watch.Reset();
			watchInternal.Reset();
			samplePool.Clear();
			sampleStack.Clear();
			reporter.Dispose();
		}

		#endregion

		#region IProfiling members

		public IProfilingSampleHandler BeginSample(string name) {
			if (string.IsNullOrEmpty(name)) throw new ArgumentException("Name cannot be null or empty");

			var sampleParent = this.sampleStack.Count > 0 ? this.sampleStack.Peek() : null;
			ProfilingSample sample = null;

			// With no open parent, this sample becomes the session root.
			if (!sampleParent) {
				sample = samplePool.Create();
				this.sampleSession = sample;
				sampleSession.SetReport();
			} else if (!sampleParent.childrenMap.TryGetValue(name, out sample)) {
				sample = samplePool.Create();
				sampleParent.childrenMap[name] = sample;
			}

			this.sampleStack.Push(sample);
			// The callback is the private EndSample, so disposing the returned handler ends the
			// sample.
			sample.Begin(name, watch.ElapsedMilliseconds, EndSample);
			return sample;
		}

		/// <summary>
		/// Closes the innermost open sample, whatever its name.
		/// </summary>
		public void EndSample() {
			if (sampleStack.Count == 0) {
				throw new InvalidOperationException("Unbalanced BeginSample/EndSample");
			}

			(this.Current as IProfilingSampleHandler).Dispose();
		}

		private void EndSample(ProfilingSample sample) {
			if (sampleStack.Count == 0) {
				throw new InvalidOperationException("Unbalanced BeginSample/EndSample");
			}

			sample.End(this.watch.ElapsedMilliseconds);
			this.sampleStack.Pop();

            // Reporting and release are timed apart from open samples so they aren't charged to
            // them.
            BeginInternalSample();
			this.reporter.Report(sample);

			if (this.sampleStack.Count == 0) {
				Release(sample);
			}
            EndInternalSample();
		}

		#endregion

		void BeginInternalSample() {
			this.watchInternal.Start();
		}


		/// <summary>
		/// If reporting takes 5 ms, each open ancestor gets 5 added to timeInternal, which its End
		/// subtracts.
		/// </summary>
		void EndInternalSample() {
			long timeInternal = watchInternal.ElapsedMilliseconds;
			watchInternal.Reset();

			foreach (var sample in sampleStack) {
				sample.timeInternal += timeInternal;
			}
		}

		/// <summary>
		/// Returns children first, then the node; the pool's releaser resets each one.
		/// </summary>
		void Release(ProfilingSample sample) {
			foreach (var child in sample.childrenMap.Values) {
				Release(child);
			}

			samplePool.Release(sample);
		}
	}
}
