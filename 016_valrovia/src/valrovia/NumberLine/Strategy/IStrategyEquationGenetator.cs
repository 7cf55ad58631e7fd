/*
 * Turns a StrategyData instance into its equation as a string.
 */
namespace VALROVIA.NumberLine.Strategy
{
    public interface IStrategyEquationGenetator
    {
        string  GenerateEquation( StrategyData _strategy );
    }
}
