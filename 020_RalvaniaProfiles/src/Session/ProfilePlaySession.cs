/*
 * Tracks one play with a Stopwatch that starts in the constructor. Elapsed counts only running
 * time, so paused spans are left out, and the start and end stamps are in UTC.
 */
using System;
using System.Diagnostics;

namespace Ralvania.Profiles.Session
{
	public class ProfilePlaySession : IProfilePlaySession
	{
		public ProfilePlaySession(IProfile profile)
		{
			Profile = profile;
			Start();
		}

		public IProfile
			Profile { get; }

		public DateTime
			StartDateTime { get; private set; }

		public DateTime
			EndDateTime { get; private set; }

		public TimeSpan
			Elapsed => Stopwatch.Elapsed;

		public bool
			IsPlaying => Stopwatch.IsRunning;

		private Stopwatch
			Stopwatch { get; set; }

		private void Start()
		{
			Stopwatch = Stopwatch.StartNew();
			StartDateTime = DateTime.Now.ToUniversalTime();
		}

		public void Resume()
		{
			Stopwatch.Start();
		}

		public void Pause()
		{
			Stopwatch.Stop();
		}

		public void End()
		{
			Stopwatch.Stop();
			// EndDateTime stays default(DateTime) until End is called.
			EndDateTime = DateTime.Now.ToUniversalTime();
		}
	}
}
