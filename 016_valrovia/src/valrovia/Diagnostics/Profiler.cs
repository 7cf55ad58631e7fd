using System;

namespace VALROVIA.Diagnostics {
	/// <summary>
	/// Manage allocation and release of instances of <see cref="ProfilingSample"/>.
	/// </summary>
	public static class Profiler {

		#region Attributes

		static IProfilingSession session;

		#endregion

		#region Properties

		public static bool Running {
			get {
				return session != null;
			}
		}

		public static IProfilingSession Session {
			get {
				return session;
			}
		}

		public static ProfilingSample Current {
			get {
				// Throws a NullReferenceException when no session is running.
				return session.Current;
			}
		}

		#endregion

		#region Methods

		#region Methods known at compile time (methods pairs)

		/// <summary>
		/// Begins the profiling session.
		/// </summary>
		public static IProfilingSession BeginSession(IProfilingReporter reporter, int capacity = 10, int preallocation = 0) {
			// Only one session may exist at a time; call EndSession before starting another.
			if (session != null) {
				throw new InvalidOperationException("A profiling session already exists");
			}

			var newSession = new ProfilingSession(reporter, capacity, preallocation);
			Profiler.session = newSession;

			return newSession;
		}


		/// <summary>
		/// Begins the profiling session.
		/// </summary>
		public static IProfilingSession BeginSession(int capacity = 10, int preallocation = 0) {
			// Sends reports to the Unity console log.
			return BeginSession(new ProfilingConsoleReporter(), capacity, preallocation);
		}

		/// <summary>
		/// Ends the profiling session.
		/// </summary>
		public static void EndSession() {
			// Throws when no session exists; check Running before calling.
			session.Dispose();
			session = null;
		}

		/// <summary>
		/// Begins the profiling sample.
		/// </summary>
		public static IProfilingSampleHandler BeginSample(string name) {
			// Dispose the returned handler, or call EndSample, to close this sample.
			return session.BeginSample(name);
		}

		/// <summary>
		/// Ends the profiling sample.
		/// </summary>
		public static void EndSample() {
			session.EndSample();
		}

		#endregion

		#endregion

	}
}
