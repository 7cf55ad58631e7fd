using System;
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.NumberLine
{
    public static class NumberLineUtils
    {
        /// <summary>The point with as many decimals as the value has: 2.25 gives 225 at power -2, 300 gives 300 at power 0.</summary>
        public static NumberLinePoint CreateNumberLinePointFromValue(decimal _value)
        {
            decimal normalized = _value / 1.000000000000000000000000000000000m;
            int scale = (decimal.GetBits(normalized)[3] >> 16) & 0xFF;
            decimal integer = normalized;
            for (int i = 0; i < scale; i++) integer *= 10m;
            return new NumberLinePoint((double)integer, -scale);
        }

        /// <summary>The double is read to 15 significant digits, so 0.1 + 0.2 gives 0.3.</summary>
        public static NumberLinePoint CreateNumberLinePointFromValue(double _value)
        {
            return CreateNumberLinePointFromValue((decimal)_value);
        }

        /// <summary>Brings a point outside the born values back to the nearest born value.</summary>
        public static void BornPoint(INumberLineBornParameters _bornParameters, ref NumberLinePoint _point)
        {
            if (!_bornParameters.BornMinMaxValue) return;
            if (_point.FullValue < _bornParameters.MinimumOriginPosition)
                _point = CreateNumberLinePointFromValue(_bornParameters.MinimumOriginPosition);
            else if (_point.FullValue > _bornParameters.MaximumOriginPosition)
                _point = CreateNumberLinePointFromValue(_bornParameters.MaximumOriginPosition);
        }

        public static void BornPoint(INumberLineController _controller, ref NumberLinePoint _point)
        {
            BornPoint(_controller.NumberLineBornParameters, ref _point);
        }

        /// <summary>The line value under the screen position, rounded to a multiple of 10^_tenPower.</summary>
        public static double GetRoundedValueFromScreenPosition(INumberLine _numberLine, Vector3 _screenPosition, int _tenPower)
        {
            double value = _numberLine.NumberLinePositionsCalculator.GetNumberLineValueFromPosition(_screenPosition);
            double unit = Math.Pow(10, _tenPower);
            return Math.Round(Math.Round(value / unit) * unit, Math.Max(0, -_tenPower));
        }

        /// <summary>Adds to _inScreen the points of _points that lie in the screen area.</summary>
        public static void GetGraduationsInScreen(INumberLine _numberLine, List<NumberLinePoint> _points, ref List<NumberLinePoint> _inScreen)
        {
            foreach (var point in _points)
                if (_numberLine.IsInScreenArea(point)) _inScreen.Add(point);
        }
    }
}
