/*
 * An on-screen numeric keypad that keeps its value both as text and as a parsed double. Each edit
 * builds new text and passes it through SetValue, which reparses it, reformats it and fires the
 * change events in double, float and decimal forms. The sign is held separately in isPositive and
 * shown by RefreshScreen. Open and close scale the keypad with DOTween, validation fires the
 * validate events and then closes or clears the keypad, and drag events come from DragControl.
 */
using System.Linq;
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using UnityEngine.EventSystems;
namespace VALROVIA.NumericalInputTemporary
{
    [Obsolete("Do not use this input")]
    public class NumericalKeyboard : MonoBehaviour
    {
        [SerializeField] private DragControl dragControl;
        [SerializeField] private NumericalInputBlackBackground background;

        [SerializeField] private Text screenText;

        [SerializeField] private Button buttonDot;
        [SerializeField] private Button buttonInvertSign;
        [SerializeField] private bool activeDot;
        [SerializeField] private bool activeInvertSign;

        [SerializeField] private Button closeButton;

        [SerializeField] private bool openByDefault;

        [SerializeField] private int maxDigit = 9;

        [SerializeField] private bool showCloseButton = true;
        [SerializeField] private bool closeOnValidate = true;
        [SerializeField] private bool clearValueOnValidate = true;
        [SerializeField] private bool clearValueOnOpen = true;
        [SerializeField] private bool disableBackground;

        private string currentValueText = "0";
        private double currentValue;
        private bool isPositive = true;

        private char[] decimalSeparators = new char[] { '.', ',' };

        public event Action<double> onValueChange;
        public event Action<float> onValueChangeFloat;
        public event Action<decimal> onValueChangeDecimal;

        public event Action<double> onValidate;
        public event Action<float> onValidateFloat;
        public event Action<decimal> onValidateDecimal;

        public event Action<bool> onOpenStatusChanged;
        public event Action onDigitChanged;
        public event Action onClickClose;

        public event Action<PointerEventData> onDragBegin;
        public event Action<PointerEventData> onDrag;
        public event Action<PointerEventData> onDragEnd;

        public bool IsOpen { get; private set; }

        public string CurrentValueText => currentValueText;
        public double CurrentValue => currentValue;

        private void Start()
        {
            // Adds the invocation lists these events hold now, so handlers added to onDragBegin,
            // onDrag or onDragEnd after Start are not reached through dragControl.
            dragControl.onDragBegin += onDragBegin;
            dragControl.onDrag += onDrag;
            dragControl.onDragEnd += onDragEnd;

            IsOpen = openByDefault;
            transform.localScale = IsOpen ? Vector3.one : Vector3.zero;
            buttonDot.interactable = activeDot;
            buttonInvertSign.interactable = activeInvertSign;

            closeButton.gameObject.SetActive(showCloseButton);

            background.onClick += OnClickClose;

            RefreshScreen();
        }

        private void OnDestroy()
        {
            dragControl.onDragBegin -= onDragBegin;
            dragControl.onDrag -= onDrag;
            dragControl.onDragEnd -= onDragEnd;
        }

        public void ActiveCloseButton(bool b)
        {
            showCloseButton = b;
            closeButton.gameObject.SetActive(showCloseButton);
        }

        public void ActiveDot(bool b)
        {
            activeDot = b;
            buttonDot.interactable = activeDot;
        }

        public void ActiveInvertSign(bool b)
        {
            activeInvertSign = b;
            buttonInvertSign.interactable = activeInvertSign;
        }


        public void SetValue(string _value)
        {
            SetValue_LL(_value);
            onValueChange?.Invoke(currentValue);
            onValueChangeFloat?.Invoke((float)currentValue);
            onValueChangeDecimal?.Invoke((decimal)currentValue);
        }

        /// <summary>
        /// Reformats without firing events. For "05", the value 5 has no fraction digits, so the
        /// text becomes "5". For "12.50" or "3.", the text contains a separator and is kept as
        /// typed, so trailing zeros and a trailing dot survive. Text that fails to parse resets to
        /// "0".
        /// </summary>
        private void SetValue_LL(string _value)
        {
            if (double.TryParse(_value, NumberStyles.Any, CultureInfo.InvariantCulture, out currentValue))
            {
                var digits = GetDigits(currentValue);
                currentValueText = currentValue.ToString("F" + digits);

                if (IsDecimal(_value))
                {
                    currentValueText = _value;
                }
            }
            else
            {
                currentValue = 0;
                currentValueText = "0";
            }
            RefreshScreen();
        }

        public void OnClickAddDigit(int _digit)
        {
            // Checks the current value before appending. With maxDigit 9, a nine-digit value still
            // takes one more digit, and only a ten-digit one is refused.
            if (DigitsNumber(currentValue) > maxDigit || _digit < 0 || _digit > 9)
            {
                return;
            }
            string newValueText = currentValueText + _digit.ToString();
            // Keeps a negative sign in the text so the parsed value comes out negative.
            if (!isPositive && !newValueText.Contains("-"))
            {
                newValueText = newValueText.Insert(0, "-");
            }
            SetValue(newValueText);
            onDigitChanged?.Invoke();
        }

        public void OnClickInvertSign()
        {
            SetPositiveSign(!isPositive);
            onDigitChanged?.Invoke();
        }

        public void SetPositiveSign(bool positive)
        {
            if (isPositive == positive)
            {
                return;
            }
            isPositive = positive;

            if (isPositive)//is positive
            {
                // Only the text changes here, so "-7" becomes "7" and the value and events follow
                // from reparsing.
                SetValue(currentValueText.TrimStart(new char[] { '-' }));
            }
            else//is negative
            {
                SetValue(currentValueText.Insert(0, "-"));
            }
        }

        public void OnClickActivateDot()
        {
            // "5" becomes "5.", which still parses as 5 but keeps the dot so the next digit gives
            // "5.2".
            if (IsDecimal(currentValueText) == false)
            {
                SetValue(currentValueText + ".");
                onDigitChanged?.Invoke();
            }
        }

        public void OnClickDeleteLastDigit()
        {
            string newValueText = "0";
            if (currentValueText.Length > 1)
            {
                // "12" becomes "1", and "-5" becomes "-", which fails to parse and resets to "0".
                newValueText = currentValueText.Remove(currentValueText.Length - 1, 1);
            }
            SetValue(newValueText);
            onDigitChanged?.Invoke();
        }

        public void OnClickClearValue()
        {
            SetValue("0");
            onDigitChanged?.Invoke();
        }

        public void OnClickValidate()
        {
            onValidate?.Invoke(currentValue);
            onValidateFloat?.Invoke((float)currentValue);
            onValidateDecimal?.Invoke((decimal)currentValue);

            if (closeOnValidate)
            {
                Close();
            }
            else
            {
                // SetValue_LL clears without firing change events; when the keypad closes, the
                // value stays until the next Open clears it.
                if (clearValueOnValidate)
                {
                    SetValue_LL("0");
                }
            }
        }

        public void PlayWrongAnimation()
        {
            // Runs only when the keypad stays open after validating.
            if (closeOnValidate)
            {
                return;
            }
            transform.DOKill();
            transform.DOShakePosition(0.25f, 15f, 30, 90, false, true);
        }

        private void RefreshScreen()
        {
            string text = currentValueText;
            // When the sign is negative but the text has no minus, as with "0", the minus is added
            // for display only.
            if (!isPositive && !currentValueText.Contains("-"))
            {
                text = text.Insert(0, "-");
            }
            screenText.text = text;
        }

        public void Open()
        {
            if (IsOpen)
            {
                return;
            }

            // Clears silently and leaves isPositive as it was.
            if (clearValueOnOpen)
            {
                SetValue_LL("0");
            }

            Open_LL(true);
        }

        public void OnClickClose()
        {
            if (!IsOpen)
            {
                return;
            }
            Close();
            onClickClose?.Invoke();
        }

        public void Close()
        {
            if (IsOpen)
            {
                Open_LL(false);
            }
        }

        /// <summary>
        /// DOKill stops a scale tween still running, so a quick open after close does not fight it.
        /// </summary>
        private void Open_LL(bool _open)
        {
            if (IsOpen == _open)
            {
                return;
            }
            IsOpen = _open;
            transform.DOKill();
            transform.DOScale(IsOpen ? Vector3.one : Vector3.zero, 0.3f).SetEase(Ease.OutBounce);
            // The background is shown or hidden only when disableBackground is set; its click
            // always reaches OnClickClose.
            if (disableBackground)
            {
                background.Show(IsOpen);
            }
            onOpenStatusChanged?.Invoke(IsOpen);
        }

        private int GetDigits(double _value)
        {
            // Multiplies by ten until there is no fraction: 2.25 gives 2 decimals. The value is
            // converted to decimal first, so binary doubles such as 0.1 count as typed.
            decimal currentValue;
            try
            {
                currentValue = (decimal)_value;
            }
            catch (OverflowException)
            {
                // NaN, infinities and doubles beyond the decimal range throw on conversion and
                // count as no decimals.
                return 0;
            }
            int decimals = 0;
            while (currentValue % 1 != 0)
            {
                currentValue *= 10;
                decimals++;
            }
            return decimals;
        }

        private int DigitsNumber(double _value)
        {
            // Integer digits come from floor(log10(v) + 1): 345 gives 3, and 12.34 gives 2 plus 2
            // fraction digits, so 4. For 0 or values below 1, the result is negative or non-finite
            // and is clamped to 0.
            float integerDigits = Mathf.FloorToInt(Mathf.Log10((float)_value) + 1);
            if (Mathf.Sign(integerDigits) < 0 || float.IsNaN(integerDigits) || float.IsInfinity(integerDigits)
                || float.IsPositiveInfinity(integerDigits) || float.IsNegativeInfinity(integerDigits))
            {
                integerDigits = 0;
            }
            return Mathf.FloorToInt(integerDigits) + GetDigits(_value);
        }

        private bool IsDecimal(string expression)
        {
            // Either a dot or a comma counts as a decimal separator.
            return expression.Any(c => decimalSeparators.Any(s => s == c));
        }
    }
}
