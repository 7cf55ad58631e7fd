/*
 * Numeric helpers that take a number apart by place value, working from its decimal string: digit
 * index 0 is the ones place, positive indices go left of the point and negative ones go right.
 * Digit counts and the lowest and highest indices feed the higher helpers, which split a float
 * into significand and exponent, pull out a span of places or add two floats column by column.
 */
using System;
using UnityEngine;
using System.Globalization;


namespace TalreLin.School.Core.Utilities
{
    public class NumberUtility
    {
        /// <summary>
        /// Linearly remaps value from [istart, istop] to [ostart, ostop]: map(5, 0, 10, 0, 100) is
        /// 50. Values outside the input range extrapolate, and equal istart and istop divide by
        /// zero.
        /// </summary>
        public static float map(float value, float istart, float istop, float ostart, float ostop)
        {
            return ostart + (ostop - ostart) * ((value - istart) / (istop - istart));
        }

        // Decompose a number into array based both on digit count and digit factor-of-ten in base 10 notation 
        // eg. 6784 => [4, 80, 700, 6000] (values, not Unity strings)
        public static int[] Decompose(int number)
        {
            // The sign is stripped, so negative input yields positive parts: -45 gives [5, 40].
            int resultLength = GetDigitCount(number);
            int[] result = new int[resultLength];

            for (int currentResultPart = 0; currentResultPart < resultLength; currentResultPart++)
                result[currentResultPart] = GetDigitValue(number, currentResultPart) * (int)Math.Pow(10, currentResultPart); // eg. 7 * 10^2

            return result;
        }

        // Decompose a number into array of it's digits
        // eg. 6784 => [4, 8, 7, 6] (values, not Unity strings)
        public static int[] DecomposeDigits(int number)
        {
            int resultLength = GetDigitCount(number);
            int[] result = new int[resultLength];

            for (int i = 0 ; i < resultLength; i++)
                result[i] = GetDigitValue(number, i);

            return result;
        }


        /// <summary>
        /// Reads from the right of the unsigned decimal string, so digit must lie from 0 to the
        /// digit count minus 1 or the indexing throws; GetDigitValue(472, 1) is 7.
        /// </summary>
        public static int GetDigitValue(int number, int digit)
        {
            string s = number.ToString().Replace("-", "");
            return int.Parse(s[s.Length - 1 - digit].ToString());
        }


        /// <summary>
        /// Puts the sign back on the unsigned digit: digit 0 of -3.75 is -3.
        /// </summary>
        public static int GetDigitValue(float number, int digit)
        {
            int absoluteDigit = GetAbsoluteDigitValue(number, digit);
            return number < 0 ? (-absoluteDigit) : absoluteDigit;
        }

        public static int GetAbsoluteDigitValue(float number, int digit)
        {
            // Negative digits count places after the point: for 3.75, digit -2 takes the second
            // character after ".", which is 5, and a parse failure gives 0. Non-negative digits
            // read the truncated integer part.
            if (digit < 0)
            {
                int min = GetMinDigit(number);
                string s = number.ToString();
                string s1 = s.Substring(s.IndexOf(".") + 1);
                int value = 0;
                int.TryParse(s1.Substring(Mathf.Abs(digit)-1, 1), out value);
                return value;
            }
            else
            {
                return Mathf.Abs(GetDigitValue((int)number, digit));
            }
        }


        public static int GetDigitCount(int number)
        {
            return number.ToString().Replace("-", "").Length;
        }

        /// <summary>
        /// Counts integer plus decimal digits from the string form, so 12.5 gives 2 + 1 = 3, while
        /// a whole float counts only its integer digits.
        /// </summary>
        public static int GetDigitCount(float number)
        {
            int value = Mathf.FloorToInt(number);
            if (value != number)
            {
                string s = number.ToString();
                s = s.Substring(s.IndexOf(".") + 1);
                return value.ToString().Length + s.ToString().Length;
            }
            else
            {
                return value.ToString().Length;
            }
        }

        public static int GetMinDigit(int number)
        {
            return 0;
        }


        /// <summary>
        /// Returns minus the number of decimal places, which is the lowest digit index: 3.75 gives
        /// -2 and a whole value gives 0.
        /// </summary>
        public static int GetMinDigit(float number)
        {
            if (Mathf.FloorToInt(number) != number)
            {
                string s = number.ToString();
                return -(s.Substring(s.IndexOf(".") + 1).Length);
            }
            else
            {
                return 0;
            }
        }

        public static int GetMaxDigit(int number)
        {
            return GetDigitCount(number) - 1;
        }

        public static int GetMaxDigit(float number)
        {
            return GetMaxDigit((int)number);
        }

        /// <summary>
        /// Rebuilds the places from index from down to index to and pads with zeros so they keep
        /// their place value. For 345.67, (2, 1) reads "34" and appends one zero, giving 340; (-2,
        /// -2) reads "7" and prefixes ".0" and "0", giving 0.07. Digits are only collected when
        /// from &gt;= to.
        /// </summary>
        public static float GetValueBetweenDigits(float number, int from, int to)
        {
            int max = GetMaxDigit(number);
            int min = GetMinDigit(number);

            int len = Math.Abs(to - from);
            int length = 0;
            int iter = from;
            string value = "";
            while (length <= len)
            {
                int newDigit = GetDigitValue(number, iter);
                if (from >= to)
                    value += iter == -1 ? "." + (newDigit).ToString() : (newDigit).ToString();
                iter = from < to ? iter + 1 : iter - 1;
                length++;
            }

            if (from < -1)
            {
                from++;
                for (; from <= 0; from++)
                {
                    value = from == -1 ? ".0" + value : "0" + value;
                }
            }
            else if (to > 0)
            {
                to--;
                for (; to >= 0; to--)
                {
                    value += "0";
                }
            }

            return float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the digits with the point removed and pairs with GetExponent, so that number =
        /// significand x 10^exponent. 3.75 has 1 integer digit and 3 in total, so it is scaled by
        /// 10^2 to 375, and GetExponent gives -2.
        /// </summary>
        public static int GetSignificand(float number)
        {
            int integerPartLen = GetDigitCount((int)number);
            int decimalPartLen = GetDigitCount(number);
            
            return (int)(number * (int)Mathf.Pow(10, decimalPartLen - integerPartLen));
        }

        public static int GetExponent(float number)
        {
            int integerPartLen = GetDigitCount((int)number);
            return -(GetDigitCount(number) - integerPartLen);
        }

        public static int GetFloatIntValue(float number)
        {
            return (int)number;
        }

        /// <summary>
        /// Reads the decimal digits as an integer: 3.75 gives 75, but 3.05 gives 5 because the
        /// leading zero is lost; whole numbers give 0.
        /// </summary>
        public static int GetFloatDecimalValueAsInt(float number)
        {
            int intNumber = Mathf.FloorToInt(number);
            
            string sDecNumber = "";
            if (intNumber != number)
                sDecNumber = number.ToString().Substring(number.ToString().IndexOf(".") + 1);

            int decNumber;
            if (sDecNumber != "")
                Int32.TryParse(sDecNumber, out decNumber);
            else
                decNumber = 0;

            return decNumber;
        }

        /// <summary>
        /// Keeps the place of the decimal part by scaling with GetMinDigit: 3.05 reads 5, and 5 x
        /// 10^-2 gives 0.05.
        /// </summary>
        public static float GetFloatDecimalValueAsFloat(float number)
        {
            int intNumber = GetFloatIntValue(number);
            int minDigit = GetMinDigit(number);
            string sDecNumber = "";
            if (intNumber != number)
                sDecNumber = number.ToString().Substring(number.ToString().IndexOf(".") + 1);

            int decNumber;
            if (sDecNumber != "")
                Int32.TryParse(sDecNumber, out decNumber);
            else
                decNumber = 0;

            if (decNumber <= 0)
                return 0;

            return decNumber * Mathf.Pow(10, minDigit);
        }

        /// <summary>
        /// Adds column by column, from the lowest decimal place up to the highest integer place,
        /// carrying into the next column and then parsing the digit string. The sum thus comes from
        /// exact decimal digits instead of a binary float addition. For 0.5 + 0.7 the tenths give
        /// 12, written as 2 with a carry, and the ones then give 1, forming "1.2".
        /// </summary>
        public static float AddFloatsSafely(float n1, float n2)
        {
            var iNb1 = Mathf.FloorToInt(n1);
            var iNb2 = Mathf.FloorToInt(n2);
            if (iNb1 == n1 && iNb2 == n2)
            {
                return n1 + n2;
            }

            var min1 = GetMinDigit(n1);
            var min2 = GetMinDigit(n2);
            var max1 = GetMaxDigit(n1);
            var max2 = GetMaxDigit(n2);

            var retain = false;
            var n = "";
            for (int i = Mathf.Min(min1, min2); i <= Mathf.Max(max1, max2); i++)
            {
                // Places outside a number's own range count as 0, so 0.25 + 3.5 lines up
                // hundredths, tenths and ones.
                int d1 = i < min1 || i > max1 ? 0 : GetDigitValue(n1, i);
                int d2 = i < min2 || i > max2 ? 0 : GetDigitValue(n2, i);
                int d = d1 + d2;
                if (retain)
                {
                    retain = false;
                    d++;
                }
                if (d > 9)
                {
                    retain = true;
                    d -= 10;
                }
                n = i == -1 ? "." + (d).ToString() + n : (d).ToString() + n;
            }
            if (retain)
            {
                n = "1" + n;
            }
            return float.Parse(n, CultureInfo.InvariantCulture);
        }

    }
}
