/*
 * Controls a number line: it combines parameter getters and setters and exposes the line and its
 * Born settings. It zooms about a screen position or a value, and moves to a position over a
 * duration that defaults to 0.1.
 */
namespace VALROVIA.NumberLine
{
	public interface INumberLineController : INumberLineParameterController, INumberLineParametersGetters, INumberLineParamtersSetters
	{
		INumberLine NumberLine { get; }
		INumberLineBornParameters NumberLineBornParameters { get; }

		void SetZoom(double _zoom, UnityEngine.Vector3 _screenPosition);
		void SetZoom(double _zoom, double _zoomOnValue);

		void MoveToPosition(double _targetPos, float _duration = 0.1f);
	}
}
