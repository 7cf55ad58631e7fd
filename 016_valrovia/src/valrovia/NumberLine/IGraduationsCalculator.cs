/*
 * Computes the graduations on screen from the line parameters into a list the caller supplies, and
 * tests whether a position lies in the area.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.NumberLine
{
	public interface IGraduationsCalculator
	{
		void GetScreenGraduations(INumberLineParametersGetters _lineParameters, ref List<NumberLinePoint> _graduationsInfo);

		bool AreaContainPointPosition(double _pointPosition);
	}
}
