/*
 * Holds minimum and maximum ten powers and origin positions, two boolean flags, start values and
 * an onChanged event. Each Born method comes in two forms: one writes into the caller's parameters
 * through ref and the other returns the result. It also works out ten power transitions from a
 * zoom, and the minimum and maximum zoom for a ten power.
 */
using System;
using UnityEngine;

namespace VALROVIA.NumberLine
{
	public interface INumberLineBornParameters
	{
		event Action onChanged;

		bool BornMinMaxTenPower { get; set; }
		bool BornMinMaxValue { get; set; }

		int MinimumTenPower { get; set; }
		int MaximumTenPower { get; set; }

		double MinimumOriginPosition { get; set; }
		double MaximumOriginPosition { get; set; }

		int StartTenPower { get; set; }
		double StartPosition { get; set; }

		void BornTenPower(int _power, ref INumberLineParameters _parameters);
		int BornTenPower(int _power);

		void BornOriginPosition(double _originPosition, INumberLinePositionsCalculator _positionCalculator, ref INumberLineParameters _parameters);
		double BornOriginPosition(double _originPosition, INumberLinePositionsCalculator _positionCalculator);

		void CalculateTenPowerTransitionFromZoom(double _zoom, ref INumberLineParameters _parameters);

		double GetCurrentScaleMininmumZoom(int _tenPower);
		double GetCurrentScaleMaximumZoom(int _tenPower);
	}
}
