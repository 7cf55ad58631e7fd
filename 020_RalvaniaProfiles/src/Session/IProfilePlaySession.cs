/*
 * Timing for one play: start and end times, elapsed time, running flag, pause, resume and end.
 */
using System;

namespace Ralvania.Profiles.Session
{
	public interface IProfilePlaySession
	{
		DateTime
			StartDateTime { get; }

		DateTime
			EndDateTime { get; }

		TimeSpan
			Elapsed { get; }

		bool
			IsPlaying { get; }

		void
			Pause ();

		void
			Resume ();

		void
			End ();
	}
}
