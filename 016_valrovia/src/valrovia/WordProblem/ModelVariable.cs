/*
 * Holds a tile's name, its raw text value and a part count, and fires the matching callback only
 * when a setter actually changes something. Setting the value or the part count re-derives
 * FractionValue. If the value parses as an integer, FractionValue becomes the quotient when the
 * division is even and an empty string otherwise. A non-numeric value leaves FractionValue as it
 * was.
 */
using System;

namespace VALROVIA.WordProblem
{
    public class ModelVariable
    {
        public Action OnNameChange = null;
        public Action OnValueChange = null;
        public Action OnMultiplicatorChange = null;

        private string name;
        private string value;

        public string FractionValue { get; private set; }
        public string Name
        {
            get { return name; }
        }
        public string Value
        {
            get { return value; }
        }
        public string ValueVisuel
        {
            get { return string.IsNullOrEmpty(value) ? "?" : value; }
        }
        public int Multiplicator
        {
            get { return multiplicator; }
        }
        public string MultiplicatorStr
        {
            // A count of zero or less prints as "?"; TileValueEditor stores 0 when the user types
            // "?".
            get { return multiplicator > 0 ? multiplicator.ToString() : "?"; }
        }

        private int multiplicator = 1;

        public void SetName(string _val)
        {
            // An equal value returns early, so listeners are not refreshed for a no-op.
            if (name == _val)
                return;

            name = _val;
            if(OnNameChange != null)
                OnNameChange();
        }

        public void SetValue(string _val)
        {
            if (value == _val)
                return;

            value = _val;

            var number = ToNumber();
            if (number != null)
            {
                // The float test runs before the integer division. Value 12 with count 4 gives
                // 3.0, so FractionValue is "3". With count 5 it gives 2.4, so FractionValue is "".
                // With count 0 the float result is not finite, the remainder test is true, and the
                // integer division by zero is never reached.
                bool hasRemainder = (float)number.Value / (float)Multiplicator % 1f != 0;
                FractionValue = hasRemainder ? "" : (number.Value / Multiplicator).ToString();
            }

            if (OnValueChange != null)
                OnValueChange();
        }

        public void SetMultiplicator(int _val)
        {
            if (multiplicator == _val)
                return;

            multiplicator = _val;

            var number = ToNumber();
            if(number != null)
            {
                bool hasRemainder = (float)number.Value / (float)Multiplicator % 1f != 0;
                FractionValue = hasRemainder ? "" : (number.Value / Multiplicator).ToString();
            }
            

            if(OnMultiplicatorChange != null)
                OnMultiplicatorChange();
        }

        public int? ToNumber()
        {
            int number = 0;
            // Null, empty or non-integer text such as "x" or "2.5" yields null.
            if (!string.IsNullOrEmpty(value) && int.TryParse(value, out number))
                return number;

            return null;
        }
    }
}
