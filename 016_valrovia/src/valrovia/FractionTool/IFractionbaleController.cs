/*
 * Controls one fraction: sets which fraction it controls, and sets or increments that fraction's
 * numerator and denominator.
 */
namespace VALROVIA.FractionTool
{
	public interface IFractionbaleController
	{
		void SetFractionable(IFraction _fractionable);
		void SetNumerator(int _numerator);
		void SetDenominator(int _denominator);
		void IncrementNumerator(int _increment);
		void IncrementDenominator(int _increment);
	}
}
