/*
 * Keeps an int entry as text and as a clamped int value. All edits pass through the string
 * SetValue, which parses, clamps and reformats the text, puts back a forced minus, and then
 * refreshes the screen and raises the change notification. AddDigit, DeleteLastDigit and
 * SetPositiveSign only build candidate strings. The isPositive flag carries over between calls and
 * decides whether a minus is kept.
 */
using System.Globalization;
using System.Linq;
using TalreLin.NumericalInput.Tools;
using UnityEngine;
using Zenject;
using Zenject.Internal;

namespace TalreLin.NumericalInput.Inputs
{
    public class NumericalTextInputInt : NumericalTextInputBase<int>
    {
        [Header("Int Settings")]
        [SerializeField]
        private UnityEngine.UI.Button buttonInvertSign;

        [SerializeField]
        private bool activeInvertSign = false;

        private bool isPositive = true;

        protected override void Awake()
        {
            base.Awake();
            if (activeInvertSign)
                KeyController.onInverSignKeyDown.AddListener(OnClickInvertSign);

            buttonInvertSign.interactable = activeInvertSign;
        }

        public void ActiveInvertSign(bool b)
        {
            activeInvertSign = b;
            buttonInvertSign.interactable = activeInvertSign;
            // Removing before adding keeps the handler registered at most once.
            KeyController.onInverSignKeyDown.RemoveListener(OnClickInvertSign);
            if (activeInvertSign)
                KeyController.onInverSignKeyDown.AddListener(OnClickInvertSign);
        }

        protected override void SetValue(string _value)
        {
            if (currentValueText == _value)
                return;

            currentValueText = _value;

            // NumberStyles.Any lets "-" prefixed text parse; a lone "-" fails and is read as zero.
            if (int.TryParse(currentValueText, NumberStyles.Any, CultureInfo.InvariantCulture,
                    out int result))
            {
                currentValue = Clamp(result);
                // Reformatting drops leading zeros and a plus sign, e.g. "007" shows as "7".
                currentValueText = currentValue.ToString();
            }
            else if (!currentValueText.Any(char.IsDigit))
            {
                // Only text with no digit at all resets to zero. Text with digits that fails to
                // parse, such as a number beyond int's range, keeps the old currentValue and shows
                // the raw text.
                currentValue = Clamp(0);
                currentValueText = currentValue.ToString();
            }

            // Because Clamp(0) formats as "0", a negative flag forces the minus back, so "-" ends
            // as "-0" on screen.
            if (!isPositive)
            {
                if (!currentValueText.Contains("-"))
                    currentValueText = currentValueText.Insert(0, "-");
            }

            if (!currentValueText.Any(char.IsDigit))
                currentValueText += "0";

            PlayValueChangeAnimation();

            screenText.text = currentValueText;

            OnValueChanged();
        }

        public override void SetValue(int value)
        {
            // The sign flag is set before formatting so a positive value is not given a leftover
            // minus.
            isPositive = value >= 0;
            SetValue(value.ToString());
        }

        protected override void DeleteLastDigit()
        {
            // Deleting from "-5" leaves "-", which SetValue turns into "-0" while the flag stays
            // negative; an emptied string falls back to the default's text.
            string newText = defaultValue.ToString();

            if (currentValueText != newText)
                newText = currentValueText.Remove(currentValueText.Length - 1, 1);

            newText = newText.Length < 1 ? defaultValue.ToString() : newText;

            SetValue(newText);
        }

        public override void ResetValue()
        {
            base.ResetValue();
            SetPositiveSign(defaultValue >= 0);
        }

        protected override void AddDigit(int _digit)
        {
            // The digit is refused once the current value's digit count reaches maxDigit or when
            // it is outside 0–9.
            if (NumericalInputTools.GetDigitCount(currentValue) >= maxDigit
                || _digit < 0 || _digit > 9)
                return;

            string newText = currentValueText + _digit;

            // When the current text parses to zero, every "0" in the new text is removed: "0"+"4"
            // gives "4", and "0"+"0" gives "", which SetValue turns back into "0".
            if (int.TryParse(currentValueText, NumberStyles.Any, CultureInfo.InvariantCulture, out int _value) && _value == 0)
                newText = newText.Replace("0", "");

            SetValue(newText);
        }

        public void OnClickInvertSign()
        {
            SetPositiveSign(!isPositive);
        }

        public void SetPositiveSign(bool positive)
        {
            if (isPositive == positive)
                return;

            // The flag is set before SetValue so its minus handling agrees with the new sign.
            isPositive = positive;

            if (isPositive)
                SetValue(currentValueText.TrimStart('-'));
            else
                SetValue(currentValueText.Insert(0, "-"));
        }
    }
    
}
