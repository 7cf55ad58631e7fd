using System;

namespace VALROVIA.FractionTool
{
	/// <summary>
	/// Represents an object that have a numerator and a denominator
	/// </summary>
	public interface IFraction
	{
		/// <summary>
		/// The handler receives the numerator first and the denominator second.
		/// </summary>
		event Action<int, int> onFractionChange;

		int Numerator		{ get; }
		int Denominator		{ get; }
	}
}
