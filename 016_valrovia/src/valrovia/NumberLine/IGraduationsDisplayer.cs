/*
 * Shows graduations for a list of points and keeps each point's view in a dictionary; it also
 * exposes the initial and current display settings alongside the setters.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.NumberLine
{
	public interface IGraduationsDisplayer : IGraduationDisplayerParametersSetters
	{
        Dictionary<NumberLinePoint, IGraduationView> Graduations { get; }

		void DisplayGraduation(List<NumberLinePoint> _graduations);

		IGraduationDisplayerParametersGetters InitialParameters { get; }
		IGraduationDisplayerParametersGetters CurrentParameters { get; }
	}
}
