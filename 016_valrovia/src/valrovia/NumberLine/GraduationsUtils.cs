/*
 * Static helpers for graduation lists. One helper adds nine finer subdivisions around and between
 * main graduations, and another trims a list to a value range. Both work in place on lists the
 * caller owns.
 */
using System.Collections.Generic;
using System.Linq;

namespace VALROVIA.NumberLine
{
	public static class GraduationsUtils
	{
		#region Methods
		/// <summary>
		/// For n graduations, adds one group before the first, one between each neighbouring pair
		/// and one after the last: n+1 groups of nine points. An empty list adds nothing.
		/// </summary>
		public static void GetIntervalGraduations(List<NumberLinePoint> _graduations, ref List<NumberLinePoint> _intervalGraduations)
		{
			/// Calcul interval gradutions ex: 1 / 0.1 | 0.1 / 0.01 | 0.01 / 0.001
			if (_graduations.Count > 0)
			{
				/// Border interval
				NumberLinePoint first = _graduations[0];
				NumberLinePoint last = _graduations.Last();
				NumberLinePoint intervalMinus = new NumberLinePoint(first.Value - 1, first.TenPower);
				NumberLinePoint intervalPlus = new NumberLinePoint(last.Value + 1, last.TenPower);

				/// [-1] - [br-1st]
				GetIntervalGraduations(intervalMinus, first, ref _intervalGraduations);

				/// [br-1st] - [br-n-1]
				for (int i = 0; i < _graduations.Count - 1; i++)
					GetIntervalGraduations(_graduations[i], _graduations[i + 1], ref _intervalGraduations);

				/// [br-n-1] - [br-n-2]
				GetIntervalGraduations(last, intervalPlus, ref _intervalGraduations);
			}
		}

		public static void GetIntervalGraduations(NumberLinePoint _from, NumberLinePoint _to, ref List<NumberLinePoint> _intervalGraduations)
		{
			// The value is multiplied by ten and the ten power drops by one, giving a decade
			// finer. Example: Value 3 at TenPower 0 becomes 30, so points 31 to 39 are added at
			// TenPower -1.
			int intervalTenPower = _from.TenPower - 1;
			double from = _from.Value * System.Math.Pow(10, 1);
			double to = _to.Value;
			for (long i = 1L; i < 10L; i++)
			{
				NumberLinePoint nlp = new NumberLinePoint(from + i, intervalTenPower);
				_intervalGraduations.Add(nlp);
			}
		}

		public static void BornGraduations(double _valueMin, double _valueMax, ref List<NumberLinePoint> _graduations)
		{
			// Walks forward and steps i back after each RemoveAt, so the element shifted into slot
			// i is still checked. Both bounds are inclusive, so values equal to min or max stay.
			for (int i = 0; i < _graduations.Count; i++)
			{
				if (_graduations[i].FullValue < _valueMin)
				{
					_graduations.RemoveAt(i);
					i--;
				}
				else if (_graduations[i].FullValue > _valueMax)
				{
					_graduations.RemoveAt(i);
					i--;
				}
			}
		}
		#endregion
	}
}
