/*
 * A view that redraws a fraction and shows or hides its increment controls.
 */
namespace VALROVIA.FractionTool
{
	public interface IFractionControllerView
	{
		void RefreshView(IFraction _fractionable);
		void EnableIncrementView(bool _value);
	}
}
