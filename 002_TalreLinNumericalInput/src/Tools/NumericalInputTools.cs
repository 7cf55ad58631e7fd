/*
 * Extension methods counting a number's integer digits plus its decimal places.
 */
using UnityEngine;

namespace TalreLin.NumericalInput.Tools
{
    public static class NumericalInputTools
    {
        public static int GetDigitCount(this decimal _value)
        {
            // Integer digits come from floor(log10|x|) + 1 computed in float. For example, 123.45
            // gives floor(2.09) + 1 = 3.
            float absLog10 = Mathf.FloorToInt(Mathf.Log10(Mathf.Abs((float)_value)) + 1f);
            // Values under 1, including zero, end up with no integer digits.
            if (Mathf.Sign(absLog10) < 0 || float.IsNaN(absLog10) || float.IsInfinity(absLog10) || float.IsPositiveInfinity(absLog10) || float.IsNegativeInfinity(absLog10)) {
                absLog10 = 0;
            }

            // Each pass shifts one decimal place and counts it: 123.45 becomes 1234.5, then 12345,
            // giving 3 + 2 = 5.
            while (_value % 1 != 0)
            {
                _value *= new decimal(10);
                absLog10++;
            }

            return (int)absLog10;
        }

        public static int GetDigitCount(this int _value)
        {
            return GetDigitCount((decimal)_value);
        }

        public static int GetDigitCount(this uint _value)
        {
            return GetDigitCount((decimal)_value);
        }
    }
}
