using System;
using System.Globalization;
using TMPro;
using UnityEngine;
using Zenject;

namespace VALROVIA.NumberLine
{
    /// <summary>
    /// The keypad question of a jump: SetupTarget asks for a value at a place on the line (the keypad container opens
    /// there), SetEquation shows the jump with the asked part as "?", ValidateValue tells whether the typed value is the
    /// target, and closing the keypad tells onClose.
    /// </summary>
    public class NumberKeyboardValidator : MonoBehaviour
    {
        [Inject] private INumberLineController numberLineController;
        [SerializeField] private TMP_Text equationText;

        public event Action<bool> onValidateValue;
        public event Action onClose;
        public event Action<INumberLineBornParameters> onNumberLineParameterChanged;
        public event Action<Vector3, bool, decimal> onSetupTarget;

        public decimal TargetValue { get; private set; }
        public bool IsOpen { get; private set; }

        public void SetupTarget(decimal _targetValue, Vector3 _position, bool _incrementative, bool _targetMode)
        {
            TargetValue = _targetValue;
            onNumberLineParameterChanged?.Invoke(numberLineController.NumberLineBornParameters);
            onSetupTarget?.Invoke(_position, _incrementative, _targetValue);
        }

        /// <summary>Target mode asks for the jump ("3 + ? = 5"), jump mode for the landing value ("3 + 2 = ?").</summary>
        public void SetEquation(decimal _origin, decimal _jump, decimal _result, bool _targetMode)
        {
            if (equationText == null) return;
            string jump = _targetMode ? "?" : Math.Abs(_jump).ToString(CultureInfo.InvariantCulture);
            string result = _targetMode ? _result.ToString(CultureInfo.InvariantCulture) : "?";
            equationText.text = $"{_origin.ToString(CultureInfo.InvariantCulture)} {(_jump < 0 ? "-" : "+")} {jump} = {result}";
        }

        public void ValidateValue(decimal _value)
        {
            onValidateValue?.Invoke(_value == TargetValue);
        }

        /// <summary>The learner moves the keypad: it stays where it is dragged, so nothing is placed again.</summary>
        public void OnDraggingKeyboard()
        {
        }

        /// <summary>A keypad that closes tells onClose.</summary>
        public void OpenStatusChanged(bool _isOpen)
        {
            bool wasOpen = IsOpen;
            IsOpen = _isOpen;
            if (wasOpen && !_isOpen) onClose?.Invoke();
        }
    }
}
