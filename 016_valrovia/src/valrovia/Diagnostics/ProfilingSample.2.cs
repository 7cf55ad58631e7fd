using System;

namespace VALROVIA.Diagnostics
{
	public enum ProfilingReport
	{
		None,
		Log,
		Warning,
		Error,
	}

	/// <summary>
	/// Time is 0x00, so it is part of every combination and HasFlag(Time) is always true.
	/// </summary>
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
		/// <summary>
		/// The single bits sum to 0x7F when all are set.
		/// </summary>
		CallsOutOfBudget            = 0x40,
	}
}
