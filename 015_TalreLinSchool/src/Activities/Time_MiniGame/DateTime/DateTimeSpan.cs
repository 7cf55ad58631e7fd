/*
 * Decides whether a moment falls inside a possibly recurring window, built from a weekday filter
 * plus date and time bounds held in Vector3 fields. Dates keep year, month and day in x, y and z,
 * with 0 meaning no bound. Times keep hours, minutes and seconds, with -1 meaning no bound.
 * DateTimeInSpan applies the weekday filter, then each date component, then the time components,
 * and returns false at the first check that fails.
 */
using System;
using UnityEngine;

namespace TalreLin.School.Activities.Time_MiniGame.DateTime {
	/// <summary>
	///  Represents a time span that might be recurrent.
	/// </summary>
	[Serializable]
	public class DateTimeSpan {
		/// <summary>
		/// Only OnlyWorkDay and OnlyWeekEnd restrict days here; any other value lets every weekday
		/// through.
		/// </summary>
		public DateTimeUtil.DayMask constraint = DateTimeUtil.DayMask.EveryDay;
		
		[HideInInspector]
		public Vector3 startDate;
		public Vector3 startTime;
		public Vector3 endDate;
		public Vector3 endTime;

		#region Constraints
		public bool YearConstraint(Vector3 date) {
			return date.x != 0;
		}

		public bool MonthConstraint(Vector3 date) {
			return date.y != 0;
		}

		public bool DayConstraint(Vector3 date) {
			return date.z != 0;
		}

		public bool HoursConstraint(Vector3 time) {
			return time.x != -1;
		}

		public bool MinutesConstraint(Vector3 time) {
			return time.y != -1;
		}

		public bool SecondsConstraint(Vector3 time) {
			return time.z != -1;
		}

		public bool DateTimeInSpan(System.DateTime dateTime) {
			TimeSpan _nowTime = dateTime.TimeOfDay;
			int _year = dateTime.Year;
			int _month = dateTime.Month;
			int _day = dateTime.Day;

			int _hours = _nowTime.Hours;
			int _minutes = _nowTime.Minutes;
			int _seconds = _nowTime.Seconds;

			//Work day constraint
			if (constraint == DateTimeUtil.DayMask.OnlyWeekEnd) {
				if (dateTime.DayOfWeek != DayOfWeek.Saturday && dateTime.DayOfWeek != DayOfWeek.Sunday)
					return false;
			} else if (constraint == DateTimeUtil.DayMask.OnlyWorkDay) {
				if (dateTime.DayOfWeek == DayOfWeek.Sunday || dateTime.DayOfWeek == DayOfWeek.Saturday)
					return false;
			}

			// Has a specific date
			if (YearConstraint(startDate) && YearConstraint(endDate)) {
				if (!(startDate.x <= _year && _year <= endDate.x))
					return false;
			}
			if (MonthConstraint(startDate) && MonthConstraint(endDate)) {
				if (!(startDate.y <= _month && _month <= endDate.y))
					return false;
			}
			if (DayConstraint(startDate) && DayConstraint(endDate)) {
				if (!(startDate.z <= _day && _day <= endDate.z))
					return false;
			}

			// Has a specific time
			if (
				(HoursConstraint(startTime) && HoursConstraint(endTime)) ||
				(MinutesConstraint(startTime) && MinutesConstraint(endTime)) ||
				(SecondsConstraint(startTime) && SecondsConstraint(endTime))
			) {
				// Unbounded components become 1 in start, end and now alike, so they cancel out.
				// With hours 8 to 12 only, the bounds are 08:01:01 and 12:01:01. Then 11:59:30
				// becomes 11:01:01 and matches, while 12:00 becomes 12:01:01 and fails because the
				// end is exclusive.
				System.DateTime timeStart = new System.DateTime(
					1,
					1,
					1,
					HoursConstraint(startTime) && HoursConstraint(endTime) ? (int)startTime.x : 1,
					MinutesConstraint(startTime) && MinutesConstraint(endTime) ? (int)startTime.y : 1,
					SecondsConstraint(startTime) && SecondsConstraint(endTime) ? (int)startTime.z : 1
				);

				System.DateTime timeEnd = new System.DateTime(
					1,
					1,
					1,
					HoursConstraint(startTime) && HoursConstraint(endTime) ? (int)endTime.x : 1,
					MinutesConstraint(startTime) && MinutesConstraint(endTime) ? (int)endTime.y : 1,
					SecondsConstraint(startTime) && SecondsConstraint(endTime) ? (int)endTime.z : 1
				);

				System.DateTime timeNow = new System.DateTime(
					1,
					1,
					1,
					HoursConstraint(startTime) && HoursConstraint(endTime) ? _hours : 1,
					MinutesConstraint(startTime) && MinutesConstraint(endTime) ? _minutes : 1,
					SecondsConstraint(startTime) && SecondsConstraint(endTime) ? _seconds : 1
				);

				return (timeStart <= timeNow && timeNow < timeEnd);
			}

			return true;
		}
		#endregion
	}
}
