/*
 * Defines the number line: it exposes its parameters and its graduation and position calculators,
 * and it accepts parameter controllers. It maps a point to a Vector3 position or an abscissa, and
 * checks whether a point or an x position is in the screen area.
 */
using UnityEngine;

namespace VALROVIA.NumberLine
{
	public interface INumberLine
	{
		INumberLineParametersGetters LineParametersGetters				{ get; }

		IGraduationsCalculator GraduationsCalculator					{ get; }
		INumberLinePositionsCalculator NumberLinePositionsCalculator	{ get; }

		void RegisterParameterController(INumberLineParameterController _parameterController);
		void UnRegisterParameterController(INumberLineParameterController _parameterController);

		Vector3 GetPointPosition(NumberLinePoint _point);
		double GetPointAbscissa(NumberLinePoint _point);

		bool IsInScreenArea(NumberLinePoint _point);
		bool IsInScreenArea(float xPos);
	}
}
