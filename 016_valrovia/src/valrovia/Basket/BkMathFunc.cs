/*
 * Decimal place-value helpers: GetColumn takes floor(log10(|Val|)), so 345 gives column 2 and
 * GetNbFigure gives 3 digits, while GetValueOfColumn maps column 2 back to 100.
 */
using UnityEngine;

namespace VALROVIA.Basket
{
    public class BkMathFunc
    {
        public static int GetNbFigure(int Val)
        {
            return GetColumn(Val) + 1;
        }

        public static int GetColumn(int Val)
        {
            if (Val < 0)
            {
                Val = -Val;
            }
            return Mathf.FloorToInt(Mathf.Log10(Val));
        }

        public static int GetValueOfColumn(int Column)
        {
            return Mathf.RoundToInt(Mathf.Pow(10f, Column));
        }
    }
}
