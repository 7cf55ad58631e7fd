using System;
using System.Globalization;

namespace valrovia.Expressions
{
    /// <summary>
    /// Arithmetic on evaluated operand values: two integers give an integer, anything else a double.
    /// </summary>
    public static class NumericOperations
    {
        static bool BothIntegers(object a, object b) { return a is int && b is int; }
        static double D(object v) { return Convert.ToDouble(v, CultureInfo.InvariantCulture); }

        public static object Add(object a, object b)
        {
            if (BothIntegers(a, b)) return (int)a + (int)b;
            return D(a) + D(b);
        }

        public static object Substract(object a, object b)
        {
            if (BothIntegers(a, b)) return (int)a - (int)b;
            return D(a) - D(b);
        }

        public static object Multiply(object a, object b)
        {
            if (BothIntegers(a, b)) return (int)a * (int)b;
            return D(a) * D(b);
        }

        public static object Divide(object a, object b)
        {
            // The result is always a double, so 7 / 2 gives 3.5 and 1 / 0 gives positive infinity
            // rather than throwing.
            return D(a) / D(b);
        }

        public static object Modulo(object a, object b)
        {
            if (BothIntegers(a, b)) return (int)a % (int)b;
            return D(a) % D(b);
        }

        public static object Power(object a, object b)
        {
            // Only a non-negative int exponent keeps an int result: 2 ^ 3 gives int 8, while 2 ^
            // -1 takes the double path and gives 0.5.
            if (BothIntegers(a, b) && (int)b >= 0) return (int)System.Math.Pow((int)a, (int)b);
            return System.Math.Pow(D(a), D(b));
        }

        public static object Negate(object a)
        {
            if (a is int) return -(int)a;
            return -D(a);
        }

        /// <summary>Numbers by value, other values (strings, booleans) by their own ordering.</summary>
        public static int Compare(object a, object b)
        {
            // The checks run in order. Two numbers compare by double value, so int 2 equals 2.0.
            // Next, if either side is a string, the two compare as ordinal text, so 10 sorts
            // before "9". Then nulls sort first. Otherwise b is converted to a's type.
            if (IsNumber(a) && IsNumber(b)) return D(a).CompareTo(D(b));
            if (a is string || b is string) return string.CompareOrdinal(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture));
            if (a == null || b == null) return a == b ? 0 : (a == null ? -1 : 1);
            return ((IComparable)a).CompareTo(Convert.ChangeType(b, a.GetType(), CultureInfo.InvariantCulture));
        }

        static bool IsNumber(object v)
        {
            return v is int || v is long || v is double || v is float || v is decimal || v is short || v is byte;
        }
    }
}
