namespace VALROVIA.FractionTool
{
	/// <summary>
	/// Represents an object that have a fraction (extend IFraction) and a Set method associated
	/// </summary>
	public interface IFractionable : IFraction
    {
    	/// <summary>
    	/// Optional parameter defaults are compiled into callers, so changing true here needs
    	/// callers rebuilt.
    	/// </summary>
    	void SetFraction(int _numerator, int _denominator, bool _event = true);
    }
}
