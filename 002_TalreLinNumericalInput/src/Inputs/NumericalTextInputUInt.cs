/*
 * Keeps an unsigned entry as text and as a clamped uint value. AddDigit and DeleteLastDigit build
 * candidate strings, and the string SetValue parses, clamps and reformats them, shows the text and
 * raises the change notification. No sign is tracked.
 */
using System.Globalization;
using System.Linq;
using TalreLin.NumericalInput.Tools;
using UnityEngine;
using Zenject;
using Zenject.Internal;

namespace TalreLin.NumericalInput.Inputs
{
    public class NumericalTextInputUInt : NumericalTextInputBase<uint>
    {
        protected override void SetValue(string _value)
        {
            if (currentValueText == _value)
                return;

            currentValueText = _value;

            // Text that fails to parse, such as "" after a delete, leaves currentValue unchanged;
            // only the screen text changes, and it gets a "0" appended below.
            if (uint.TryParse(currentValueText, NumberStyles.Any, CultureInfo.InvariantCulture,
                    out uint result))
            {
                currentValue = Clamp(result);
                currentValueText = currentValue.ToString();
            }

            if (!currentValueText.Any(char.IsDigit))
                currentValueText += "0";

            PlayValueChangeAnimation();

            screenText.text = currentValueText;

            OnValueChanged();
        }

        public override void SetValue(uint value)
        {
            SetValue(value.ToString());
        }

        protected override void DeleteLastDigit()
        {
            string newText = defaultValue.ToString();

            if (currentValueText != newText)
                newText = currentValueText.Remove(currentValueText.Length - 1, 1);

            newText = newText.Length < 1 ? defaultValue.ToString() : newText;

            SetValue(newText);
        }

        protected override void AddDigit(int _digit)
        {
            if (NumericalInputTools.GetDigitCount(currentValue) >= maxDigit
                || _digit < 0 || _digit > 9)
                return;

            string newText = currentValueText + _digit;

            // Zero is detected with int parsing, so "0"+"3" becomes "3".
            if (int.TryParse(currentValueText, NumberStyles.Any, CultureInfo.InvariantCulture, out int _value) && _value == 0)
                newText = newText.Replace("0", "");

            SetValue(newText);
        }
    }
    
}
