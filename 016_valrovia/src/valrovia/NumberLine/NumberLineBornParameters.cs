using System;
using UnityEngine;

namespace VALROVIA.NumberLine
{
    /// <summary>
    /// Limits of the line: the ten powers it may show and the values its origin may reach, and the
    /// zoom range of each ten power. The zoom of a power runs from MinimumZoom to MaximumZoom; at
    /// MaximumZoom the step has grown tenfold against MinimumZoom (the step grows by 0.91 per zoom
    /// unit), so the line passes to the next lower power at the same scale, and back.
    /// </summary>
    [Serializable]
    public class NumberLineBornParameters : INumberLineBornParameters
    {
        public const double MaximumZoom = 5d;
        const double ZoomStepFactor = 0.91d;
        public static readonly double MinimumZoom = ((1d + ZoomStepFactor * MaximumZoom) / 10d - 1d) / ZoomStepFactor;

        public event Action onChanged;

        [SerializeField] bool bornMinMaxTenPower = true;
        [SerializeField] bool bornMinMaxValue = false;
        [SerializeField] int minimumTenPower = -2;
        [SerializeField] int maximumTenPower = 3;
        [SerializeField] double minimumOriginPosition = -1000d;
        [SerializeField] double maximumOriginPosition = 1000d;
        [SerializeField] int startTenPower = 0;
        [SerializeField] double startPosition = 0d;

        public bool BornMinMaxTenPower { get => bornMinMaxTenPower; set { bornMinMaxTenPower = value; onChanged?.Invoke(); } }
        public bool BornMinMaxValue { get => bornMinMaxValue; set { bornMinMaxValue = value; onChanged?.Invoke(); } }
        public int MinimumTenPower { get => minimumTenPower; set { minimumTenPower = value; onChanged?.Invoke(); } }
        public int MaximumTenPower { get => maximumTenPower; set { maximumTenPower = value; onChanged?.Invoke(); } }
        public double MinimumOriginPosition { get => minimumOriginPosition; set { minimumOriginPosition = value; onChanged?.Invoke(); } }
        public double MaximumOriginPosition { get => maximumOriginPosition; set { maximumOriginPosition = value; onChanged?.Invoke(); } }
        public int StartTenPower { get => startTenPower; set { startTenPower = value; onChanged?.Invoke(); } }
        public double StartPosition { get => startPosition; set { startPosition = value; onChanged?.Invoke(); } }

        public int BornTenPower(int _power)
        {
            if (!bornMinMaxTenPower) return _power;
            return Math.Min(Math.Max(_power, minimumTenPower), maximumTenPower);
        }

        public void BornTenPower(int _power, ref INumberLineParameters _parameters)
        {
            _parameters.SetGraduationTenPower(BornTenPower(_power));
        }

        /// <summary>
        /// Keeps the origin so that the value at the line's local zero lies between the minimum and
        /// maximum values.
        /// </summary>
        public double BornOriginPosition(double _originPosition, INumberLinePositionsCalculator _positionCalculator)
        {
            if (!bornMinMaxValue || _positionCalculator == null) return _originPosition;
            double a = -_positionCalculator.GetLocalAbscissaPositionFromValue(minimumOriginPosition, 0d);
            double b = -_positionCalculator.GetLocalAbscissaPositionFromValue(maximumOriginPosition, 0d);
            return Math.Min(Math.Max(_originPosition, Math.Min(a, b)), Math.Max(a, b));
        }

        public void BornOriginPosition(double _originPosition, INumberLinePositionsCalculator _positionCalculator, ref INumberLineParameters _parameters)
        {
            _parameters.SetOriginPosition(BornOriginPosition(_originPosition, _positionCalculator));
        }

        /// <summary>
        /// Beyond the zoom range of the current power the line passes to the neighbour power with the
        /// zoom that shows the same scale; at a born power the zoom stops at the range end.
        /// </summary>
        public void CalculateTenPowerTransitionFromZoom(double _zoom, ref INumberLineParameters _parameters)
        {
            int power = _parameters.GradutationTenPower;
            double zoom = _zoom;
            while (zoom >= MaximumZoom && BornTenPower(power - 1) != power)
            {
                power--;
                zoom = ((1d + ZoomStepFactor * zoom) / 10d - 1d) / ZoomStepFactor;
            }
            while (zoom < MinimumZoom && BornTenPower(power + 1) != power)
            {
                power++;
                zoom = ((1d + ZoomStepFactor * zoom) * 10d - 1d) / ZoomStepFactor;
            }
            zoom = Math.Min(Math.Max(zoom, GetCurrentScaleMininmumZoom(power)), GetCurrentScaleMaximumZoom(power));
            _parameters.SetGraduationTenPower(power);
            _parameters.SetLineZoom(zoom);
        }

        /// <summary>0 at the lowest born power: the line cannot zoom in past it.</summary>
        public double GetCurrentScaleMaximumZoom(int _tenPower)
        {
            return BornTenPower(_tenPower - 1) == _tenPower ? 0d : MaximumZoom;
        }

        /// <summary>0 at the highest born power: the line cannot zoom out past it.</summary>
        public double GetCurrentScaleMininmumZoom(int _tenPower)
        {
            return BornTenPower(_tenPower + 1) == _tenPower ? 0d : MinimumZoom;
        }
    }
}
