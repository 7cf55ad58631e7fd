/*
 * Keeps a decimal entry both as text and as a clamped decimal value. Every edit ends in the string
 * SetValue, which parses and clamps the text, puts back a trailing separator and a forced minus,
 * then updates the screen text and raises the change notification. AddDigit, DeleteLastDigit,
 * OnClickActivateDot and SetPositiveSign only build a candidate string and pass it on. The
 * isPositive flag carries over between calls: while it is false, every SetValue keeps a leading
 * minus until SetPositiveSign or the decimal SetValue changes it.
 */
using System.Globalization;
using System.Linq;
using TalreLin.NumericalInput.Tools;
using UnityEngine;
using Zenject;
using Zenject.Internal;

namespace TalreLin.NumericalInput.Inputs
{
    public class NumericalTextInputDecimal : NumericalTextInputBase<decimal>
    {
        [SerializeField]
        [Header("Decimal Settings")]
        private UnityEngine.UI.Button buttonDot;

        [SerializeField]
        private UnityEngine.UI.Button buttonInvertSign;

        [SerializeField]
        private bool activeDot = false;

        [SerializeField]
        private bool activeInvertSign = false;

        /// <summary>
        /// The separator is read once from the current culture. decimal.TryParse below also uses
        /// the current culture, so the separator appended here is the one it accepts.
        /// </summary>
        private readonly char decimalSeparator = System.Convert.ToChar(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
        private bool isPositive = true;

        protected override void Awake()
        {
            base.Awake();
            if (activeDot)
                KeyController.onDotKeyDown.AddListener(OnClickActivateDot);

            if (activeInvertSign)
                KeyController.onInverSignKeyDown.AddListener(OnClickInvertSign);

            buttonDot.interactable = activeDot;
            buttonInvertSign.interactable = activeInvertSign;
        }

        public void ActiveDot(bool b)
        {
            activeDot = b;
            buttonDot.interactable = activeDot;
                // Removing before adding keeps the dot handler registered at most once, however
                // many times this is called with true.
                KeyController.onDotKeyDown.RemoveListener(OnClickActivateDot);
                if (activeDot)
                    KeyController.onDotKeyDown.AddListener(OnClickActivateDot);
        }

        public void ActiveInvertSign(bool b)
        {
            activeInvertSign = b;
            buttonInvertSign.interactable = activeInvertSign;
                // The listener is removed before it is added so the handler is never registered
                // twice.
                KeyController.onInverSignKeyDown.RemoveListener(OnClickInvertSign);
                if (activeInvertSign)
                    KeyController.onInverSignKeyDown.AddListener(OnClickInvertSign);
        }

        protected override void SetValue(string _value)
        {
            // Identical text returns early, so no animation or change event fires.
            if (currentValueText == _value)
                return;

            currentValueText = _value;

            if (decimal.TryParse(_value, out var result))
            {
                currentValue = Clamp(result);

                // Parsing and ToString drop a trailing separator, so it is put back: "12." parses
                // to 12, formats as "12", and becomes "12." again.
                char last = currentValueText.Last();
                currentValueText = currentValue.ToString();
                currentValueText += last == decimalSeparator ? last.ToString() : "";
            }
            else if (!currentValueText.Any(char.IsDigit))
            {
                // A lone "-" or separator is read as zero.
                currentValue = Clamp(decimal.Zero);
            }

            // While the sign flag is negative the minus is forced back, so a lone "-" stays
            // negative and ends as "-0" below.
            if (!isPositive)
            {
                if (!currentValueText.Contains("-"))
                    currentValueText = currentValueText.Insert(0, "-");
            }

            // Text with no digit, such as "" or "-", gets a "0" so the screen never shows an empty
            // or sign-only value.
            if (!currentValueText.Any(char.IsDigit))
                currentValueText += "0";

            PlayValueChangeAnimation();

            screenText.text = currentValueText;

            OnValueChanged();
        }

        public override void SetValue(decimal value)
        {
            // The sign flag is set first; otherwise a positive value entered after a negative one
            // would get a minus forced back on.
            isPositive = value >= 0;
            SetValue(value.ToString());
        }

        protected override void DeleteLastDigit()
        {
            // Text already equal to the default's text stays there; otherwise its last character
            // is removed, and an empty result falls back to the default, e.g. "7" becomes the
            // default text and "-5" becomes "-", shown as "-0".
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
            // The digit is refused once the current value's digit count reaches maxDigit, and any
            // value outside 0–9 is ignored.
            if (NumericalInputTools.GetDigitCount(currentValue) >= maxDigit
                || _digit < 0 || _digit > 9)
                return;

            string newText = currentValueText + _digit;

            // In an integer zero every "0" is stripped so the new digit replaces it: "0"+"5" gives
            // "5" and "-0"+"5" gives "-5". Text with a separator is left alone so "0." can become
            // "0.05".
            if (!IsDecimal(currentValueText) && decimal.TryParse(currentValueText, out var result) && result == decimal.Zero)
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

            isPositive = positive;
            // The text is rewritten with or without a leading minus; SetValue then parses and
            // clamps the signed number.
            SetValue(isPositive ? currentValueText.TrimStart('-') : currentValueText.Insert(0, "-"));
        }

        public void OnClickActivateDot()
        {
            // A second separator is ignored.
            if (IsDecimal(currentValueText))
                return;

            SetValue($"{currentValueText}{decimalSeparator}");
        }

        bool IsDecimal(string expression)
        {
            return expression.Any(c => c == decimalSeparator);
        }
    }
    
}
