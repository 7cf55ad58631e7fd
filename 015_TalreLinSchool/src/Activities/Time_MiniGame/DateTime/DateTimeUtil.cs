/*
 * Static helpers for the time mini-game: interval and weekday tests, day and month names, and
 * conversion between DateTime values and dial angles in degrees. Each Get...Angle method maps one
 * field onto a full turn and can add the smaller fields for a smooth hand; the ref overloads also
 * return the whole-unit angle. The ChangeDateTimeFromAngle methods go the other way. They wrap
 * negative angles into range, return the source unchanged for anything below -30000, and rebuild
 * or shift the source from the angle.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace TalreLin.School.Activities.Time_MiniGame.DateTime {
	public static class DateTimeUtil {
		public enum DayMask {
			AbsoluteDate,
			EveryYear,
			EveryDay,
			OnlyWorkDay,
			OnlyWeekEnd,
		}

		const int DAYS_PER_WEEK = 7;

		/// <summary>
		/// With _TestDay the full dates are compared. Without it, only hour, minute and second are
		/// placed on the same day, so a window from 22:00 to 02:00 matches nothing. The end is
		/// exclusive either way.
		/// </summary>
		public static bool TimeIsInInterval(System.DateTime _T, System.DateTime _TStart, System.DateTime _TEnd, bool _TestDay) {
			if (_TestDay)
				return (_TStart <= _T && _T < _TEnd);
			else {
				System.DateTime _TStartTime = new System.DateTime(1, 1, 1, _TStart.Hour, _TStart.Minute, _TStart.Second);
				System.DateTime _TEndTime = new System.DateTime(1, 1, 1, _TEnd.Hour, _TEnd.Minute, _TEnd.Second);
				System.DateTime _TNowTime = new System.DateTime(1, 1, 1, _T.Hour, _T.Minute, _T.Second);

				return (_TStartTime <= _TNowTime && _TNowTime < _TEndTime);
			}
		}

		//Look into the type of day to adjust the visual state
		public static bool DayIsAcceptable(System.DateTime dt, DayMask mask) {
			if (mask == DayMask.OnlyWorkDay)
				return dt.DayOfWeek != DayOfWeek.Saturday && dt.DayOfWeek != DayOfWeek.Sunday;
			else if (mask == DayMask.OnlyWeekEnd)
				return dt.DayOfWeek == DayOfWeek.Saturday || dt.DayOfWeek == DayOfWeek.Sunday;

			return true;
		}

		/// <summary>
		/// Matches on calendar day only, ignoring time of day; an empty list gives false.
		/// </summary>
		public static bool DayIsInList(System.DateTime _TDay, List<System.DateTime> _ListOfDay) {
			for (int i = 0; i < _ListOfDay.Count; ++i)
				if (AreSameDay(_TDay, _ListOfDay[i]))
					return true;

			return false;
		}

		public static bool AreSameDay(System.DateTime _T0, System.DateTime _T1) {
			return _T0.Year == _T1.Year && _T0.Month == _T1.Month && _T0.Day == _T1.Day;
		}

		/// <summary>
		///  Check if given TimeSpan is inclued in the given DateTime.
		/// If the Start is less than the end it will match a normal day.
		/// If the Start is greater than the end it will match the next day.
		/// In several words : night supported!
		/// </summary>
		public static bool TimeBetween(this System.DateTime datetime, TimeSpan start, TimeSpan end) {

			// convert datetime to a TimeSpan
			TimeSpan now = datetime.TimeOfDay;
			// see if start comes before end
			if (start < end)
				return start <= now && now <= end;
			// start is after end, so do the inverse comparison
			return !(end < now && now < start);
		}

		public static System.DateTime Create(int hours, int minutes = 0, int seconds = 0, int milliseconds = 0) {
			return new System.DateTime(1, 1, 1, hours, minutes, seconds, milliseconds);
		}

		/// <summary>
		/// Puts _T's time of day on _TStart's date and subtracts, ignoring _T's date. Start 10:00
		/// and _T 10:01:30 give 90; an earlier time gives a negative value.
		/// </summary>
		public static float DifferenceInSameDay(System.DateTime _T, System.DateTime _TStart) {
			return (float)(new System.DateTime(_TStart.Year, _TStart.Month, _TStart.Day, _T.Hour, _T.Minute, _T.Second, _T.Millisecond) - _TStart).TotalSeconds;
		}

		public static float TimeInsidePeriod(System.DateTime _T, System.DateTime _TStart, float _PeriodInSec) {
			// The remainder after Floor is the fraction of the current cycle, in [0, 1). 90 s over
			// a 60 s period gives 1.5 and returns 0.5. -15 s gives -0.25, floored to -1, and
			// returns 0.75. A zero period yields NaN.
			float _TimePassed = DifferenceInSameDay(_T, _TStart) / _PeriodInSec;
			return _TimePassed - Mathf.Floor(_TimePassed);
		}

		//Get the DateTime in different angle form
		public static float GetMonthAngle(System.DateTime dt, bool continuous = true) {
			// 30° per month with January at 0. The continuous part assumes 31-day months and adds
			// the day without subtracting one, so March 16 at 12:00 gives 60 + 15.48 + 0.48 ≈
			// 75.97°.
			float angle = (dt.Month - 1) * 360 / 12f;
			if (continuous) {
				angle += dt.Day * 360f / 31f / 12f;
				angle += dt.Hour * 360f / 24f / 31f / 12f;
			}
			return angle;
		}

		public static float GetMonthAngle(System.DateTime dt, ref float angleMonthComplete) {
			float angleFraction;
			angleMonthComplete = (dt.Month - 1) * 360 / 12f;
			angleFraction = angleMonthComplete;
			angleFraction += dt.Day * 360f / 31f / 12f;
			angleFraction += dt.Hour * 360f / 24f / 31f / 12f;

			return angleFraction;
		}

		public static float GetDayAngle(System.DateTime dt, bool continuous = true) {
			int _numberOfDays = System.DateTime.DaysInMonth(dt.Year, dt.Month);
			// Uses the real month length, with day 1 at 0°. In a 30-day month, day 16 at 06:00
			// gives 15 × 12 + 6 × 0.5 = 183°.
			float angle = (dt.Day - 1) * 360f / _numberOfDays;
			if (continuous) {
				angle += dt.Hour * 360f / 24f / _numberOfDays;
				angle += dt.Minute * 360f / 60f / 24f / _numberOfDays;
			}
			return angle;
		}

		public static float GetDayAngle(System.DateTime dt, ref float angleDayComplete) {
			float angleFraction;
			int _numberOfDays = System.DateTime.DaysInMonth(dt.Year, dt.Month);
			angleDayComplete = (dt.Day - 1) * 360f / _numberOfDays;
			angleFraction = angleDayComplete;
			angleFraction += dt.Hour * 360f / 24f / _numberOfDays;
			angleFraction += dt.Minute * 360f / 60f / 24f / _numberOfDays;
			return angleFraction;
		}

		public static float GetDayOfWeekAngle(System.DateTime dt, bool continuous = true) {
			// DayOfWeek counts Sunday as 0, so subtracting one puts Monday at 0° and sends Sunday
			// to -51.43°, lifted to 308.57°. Wednesday at 12:00 gives 102.86 + 25.71 = 128.57°.
			float angle = ((int)dt.DayOfWeek - 1) * 360f / DAYS_PER_WEEK;
			if (angle < 0)
				angle += 360;
			if (continuous) {
				angle += dt.Hour * 360f / 24f / DAYS_PER_WEEK;
				angle += dt.Minute * 360f / 60f / 24f / DAYS_PER_WEEK;
			}
			return angle;
		}

		public static float GetDayOfWeekAngle(System.DateTime dt, ref float angleDayComplete) {
			float angleFraction;
			angleDayComplete = ((int)dt.DayOfWeek - 1) * 360f / DAYS_PER_WEEK;
			if (angleDayComplete < 0)
				angleDayComplete += 360;
			angleFraction = angleDayComplete + dt.Hour * 360f / 24f / DAYS_PER_WEEK + dt.Minute * 360f / 60f / 24f / DAYS_PER_WEEK;
			return angleFraction;
		}

		public static float GetHourAngle(this System.DateTime dt, bool continuous = true) {
			// A 12-hour dial at 30° per hour plus 0.5° per minute: 15:30 gives 3 × 30 + 15 = 105°.
			float angle = dt.Hour % 12 * 360f / 12;
			if (continuous) {
				angle += dt.Minute * 360f / 60 / 12;
			}
			return angle;
		}

		public static float GetHourAngle(System.DateTime dt, ref float angleHourComplete) {
			float angleFraction;
			angleHourComplete = dt.Hour % 12 * 360f / 12;
			angleFraction = angleHourComplete + dt.Minute * 360f / 60 / 12;
			return angleFraction;
		}

		public static float GetMinuteAngle(this System.DateTime dt, bool continuous = true) {
			// 6° per minute plus 0.1° per second: minute 20, second 30 gives 123°.
			return dt.Minute * 360f / 60 + (continuous ? dt.Second * 360f / 60 / 60 : 0f);
		}

		public static float GetSecondAngle(this System.DateTime dt) {

			return Mathf.Round(dt.Second * 360f / 60);
		}

		//Get the DateTime from different angle
		public static int GetMonthModulo(int Month) {
			// Wraps any month number from -239 upward into 1 to 12; adding 240 keeps the remainder
			// non-negative. 0 gives 12, and 13 gives 1.
			return (((Month + 240) - 1) % 12) + 1;
		}

		public static System.DateTime ChangeDateTimeFromAngleMonth(System.DateTime sourceDT, float angleMonth, bool continuous = false) {
			if (angleMonth < -30000)
				return sourceDT;
			while (angleMonth < 0)
				angleMonth += 360;
			// Each 30° is one month: 75° gives index 2, month 3, with 15° left over.
			int _month = Mathf.FloorToInt((angleMonth) * 12 / 360f);
			float _fractionAngle = angleMonth - _month * 360f / 12;
			_month = (_month % 12) + 1;
			int _day = 0;

			if (continuous) {
				// Days are measured on a 28-day scale here: 15° left gives floor(14) = 14, so day
				// 15.
				_day = Mathf.FloorToInt((_fractionAngle) * 28 * 12 / 360f);
				float _fractionAngle2 = _fractionAngle - _day * 360f / 28f / 12f;
				_day = (_day % 28) + 1;
				int _hour = Mathf.FloorToInt(_fractionAngle2 * 24 * 28 * 12 / 360f) % 12;
			} else {
				// The source day is kept but clamped to the new month, so the 31st moved into a
				// 30-day month becomes the 30th. Year and time come from the source on both paths.
				_day = Mathf.Clamp(sourceDT.Day, 1, System.DateTime.DaysInMonth(sourceDT.Year, _month));
			}

			return new System.DateTime(sourceDT.Year, _month, _day, sourceDT.Hour, sourceDT.Minute, sourceDT.Second);
		}

		public static System.DateTime ChangeDateTimeFromAngleDay(System.DateTime sourceDT, float angleDay) {

			if (angleDay < -30000)
				return sourceDT;
			while (angleDay < 0)
				angleDay += 360;
			int _nowDay = sourceDT.Day;
			int _nowMonth = sourceDT.Month;
			// A day before the 5th dragged past 300°, or after the 25th dragged under 60°, is
			// taken as crossing into the previous or next month. The year stays the source's.
			if (_nowDay < 5 && angleDay > 300)
				_nowMonth = GetMonthModulo(_nowMonth - 1);
			if (_nowDay > 25 && angleDay < 60)
				_nowMonth = GetMonthModulo(_nowMonth + 1);

			int _daysInMonth = System.DateTime.DaysInMonth(sourceDT.Year, _nowMonth);
			// Day and hour come from the same angle, reversing GetDayAngle. In a 30-day month,
			// 183° gives index 15, so day 16, and the 3° remainder gives hour 6. Minutes and
			// seconds come from the source.
			int _day = Mathf.FloorToInt((angleDay) * _daysInMonth / 360f);
			float _fractionAngle = angleDay - _day * 360f / _daysInMonth;
			_day = (_day % _daysInMonth) + 1;
			int _hour = Mathf.FloorToInt((_fractionAngle) * 24 * _daysInMonth / 360f);

			return new System.DateTime(sourceDT.Year, _nowMonth, _day, _hour, sourceDT.Minute, sourceDT.Second);
		}

		public static System.DateTime ChangeDateTimeFromAngleDayOfWeek(System.DateTime sourceDT, float angleDay, bool continuous = false) {

			if (angleDay < -30000)
				return sourceDT;
			while (angleDay < 0)
				angleDay += 360;

			System.DateTime _nextDateTime = sourceDT;
			int _dayOfWeek = Mathf.FloorToInt((angleDay) * DAYS_PER_WEEK / 360f);
			// _dayOfWeek runs 1 to 7 with Monday as 1, matching GetDayOfWeekAngle; Sunday is 7 and, as 7 %
			// 7, matches DayOfWeek.Sunday.
			_dayOfWeek = (_dayOfWeek % DAYS_PER_WEEK) + 1;

			// Only a target one day after or before the source's weekday moves the date; any other
			// target leaves it. Wednesday at 160° gives index 3, Thursday, so one day forward.
			// When both are Sunday, 7 still differs from 0 and the block runs, but neither test
			// matches.
			if (_dayOfWeek != (int)sourceDT.DayOfWeek) {
				int _originalDayOfWeek = (int)sourceDT.DayOfWeek;
				if (_dayOfWeek % DAYS_PER_WEEK == (_originalDayOfWeek + 1) % DAYS_PER_WEEK) {
					_nextDateTime = _nextDateTime.AddDays(1);
				}
				if (_dayOfWeek % DAYS_PER_WEEK == (_originalDayOfWeek + DAYS_PER_WEEK - 1) % DAYS_PER_WEEK) {
					_nextDateTime = _nextDateTime.AddDays(-1);
				}
			}

			return new System.DateTime(_nextDateTime.Year, _nextDateTime.Month, _nextDateTime.Day, _nextDateTime.Hour, sourceDT.Minute, sourceDT.Second);
		}

		public static System.DateTime ChangeDateTimeFromAngleHour(System.DateTime sourceDT, float angleHour) {

			if (angleHour < -30000)
				return sourceDT;
			while (angleHour < 0)
				angleHour += 360;

			float _currentAngle = GetHourAngle(sourceDT);
			// Takes the shorter way round the 12-hour dial, so the result moves at most six hours
			// and may cross noon, midnight or the date. 11:00 (330°) to 15° is -315, corrected to
			// +45, which adds 1.5 hours to give 12:30.
			float _angleDifference = angleHour - _currentAngle;
			if (Mathf.Abs(_angleDifference) > 180)
				_angleDifference -= 360 * Mathf.Sign(_angleDifference);
			TimeSpan _timeChange = TimeSpan.FromHours(_angleDifference * 12 / 360f);

			return sourceDT + _timeChange;
		}

		public static System.DateTime ChangeDateTimeFromAngleMinute(System.DateTime dt, float angleMinute) {

			if (angleMinute < -30000)
				return dt;
			while (angleMinute < 0)
				angleMinute += 360;

			float _currentAngle = GetMinuteAngle(dt);
			// The same shorter-way rule at 6° per minute: minute 58 (348°) to 12° gives +24°, four
			// minutes, carrying into the next hour.
			float _angleDifference = angleMinute - _currentAngle;
			if (Mathf.Abs(_angleDifference) > 180)
				_angleDifference -= 360 * Mathf.Sign(_angleDifference);
			TimeSpan _timeChange = TimeSpan.FromMinutes(_angleDifference * 60 / 360f);

			return dt + _timeChange;
		}

		public static System.DateTime ChangeDateTimeFromAngleSecond(System.DateTime sourceDT, float angleSecond) {

			if (angleSecond < -30000)
				return sourceDT;
			while (angleSecond < 0)
				angleSecond += 360;

			float _currentAngle = GetSecondAngle(sourceDT);
			float _angleDifference = angleSecond - _currentAngle;
			if (Mathf.Abs(_angleDifference) > 180)
				_angleDifference -= 360 * Mathf.Sign(_angleDifference);
			TimeSpan _timeChange = TimeSpan.FromSeconds(_angleDifference * 60 / 360f);

			return sourceDT + _timeChange;
		}

		#region Format mores
		public static string GetAbbreviatedDayOfWeek(DayOfWeek dayOfWeek, CultureInfo culture = null) {
			// 2017-04-30 is a sunday, making sundays the first day of the week. I guess that is the Western custom.
			var sunday = new System.DateTime(2017, 4, 30);
			// Adding the enum value, 0 to 6, to that Sunday gives a date in the same week with the
			// wanted weekday.
			sunday = sunday.AddDays((int)dayOfWeek);
			return GetAbbreviatedDayOfWeek(sunday, culture);
		}

		public static string GetFullDayOfWeek(DayOfWeek dayOfWeek, CultureInfo culture = null) {
			var sunday = new System.DateTime(2017, 4, 30);
			sunday = sunday.AddDays((int)dayOfWeek);
			return GetFullDayOfWeek(sunday, culture);
		}

		public static string GetAbbreviatedDayOfWeek(System.DateTime dateValue, CultureInfo culture = null) {
			// With no culture given, names come from the invariant culture, not the current thread
			// culture.
			culture = culture ?? CultureInfo.InvariantCulture;
			return dateValue.ToString("ddd", culture);
		}

		public static string GetFullDayOfWeek(System.DateTime dateValue, CultureInfo culture = null) {
			culture = culture ?? CultureInfo.InvariantCulture;
			return dateValue.ToString("dddd", culture);
		}

		public static string GetAbbreviatedMonth(System.DateTime dateValue, CultureInfo culture = null) {
			culture = culture ?? CultureInfo.InvariantCulture;
			return dateValue.ToString("MMM", culture);
		}

		public static string GetFullMonth(System.DateTime dateValue, CultureInfo culture = null) {
			culture = culture ?? CultureInfo.InvariantCulture;
			return dateValue.ToString("MMMM", culture);
		}
		#endregion
	}
}
