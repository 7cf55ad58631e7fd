/*
 * An IDataModifier specialised to the number line's spline parameters.
 */
namespace VALROVIA.NumberLine
{
	public interface ISplineParametersModifier : IDataModifier<INumberLineSplineParameters>
	{
	}
}
