using System;
using System.Globalization;

namespace VALROVIA.NumberLine
{
    /// <summary>
    /// A point on the number line, kept exactly as an integer Value times 10^TenPower: 31 at power -1
    /// is 3.1. Two points are equal when they stand for the same number, whatever their powers.
    /// </summary>
    [Serializable]
    public class NumberLinePoint : IEquatable<NumberLinePoint>
    {
        long value;
        int tenPower;
        /// <summary>A locked point is not moved or removed by the user.</summary>
        public bool isLocked;

        public NumberLinePoint(double _value, int _tenPower)
        {
            value = (long)Math.Round(_value);
            tenPower = _tenPower;
        }

        public long Value => value;
        public int TenPower => tenPower;

        /// <summary>The exact number, without trailing zeros (30 at power -1 gives 3).</summary>
        public decimal DecimalValue
        {
            get
            {
                decimal result = value;
                for (int i = 0; i < tenPower; i++) result *= 10m;
                for (int i = 0; i > tenPower; i--) result /= 10m;
                return result / 1.000000000000000000000000000000000m;
            }
        }

        public double FullValue => (double)DecimalValue;

        /// <summary>Moves the point by _number; the power goes down when _number has more decimals.</summary>
        public void AddNumber(double _number)
        {
            var sum = NumberLineUtils.CreateNumberLinePointFromValue(DecimalValue + (decimal)_number);
            int power = Math.Min(tenPower, sum.tenPower);
            decimal scaled = sum.DecimalValue;
            for (int i = 0; i < power; i++) scaled /= 10m;
            for (int i = 0; i > power; i--) scaled *= 10m;
            value = (long)scaled;
            tenPower = power;
        }

        public bool Equals(NumberLinePoint _other) => !ReferenceEquals(_other, null) && DecimalValue == _other.DecimalValue;

        public override bool Equals(object _obj) => Equals(_obj as NumberLinePoint);

        public override int GetHashCode() => DecimalValue.GetHashCode();

        public override string ToString() => DecimalValue.ToString(CultureInfo.InvariantCulture);
    }
}
