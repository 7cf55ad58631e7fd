/*
 * Applies a spline parameter set to a given NumberLineSpline.
 */
namespace VALROVIA.NumberLine
{
    public interface INumberLineSplineParametersApplier
    {
        void ApplyParameters( INumberLineSplineParameters _parameters, NumberLineSpline _spline );
    }
}
