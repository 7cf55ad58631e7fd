using System;
using DG.Tweening;
using TalreLin.NumericalInput.Interfaces;
using TalreLin.NumericalInput.InputType;
using UnityEngine;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.NumericalInput
{
    /// <summary>
    /// Base of every keypad: keeps the value within MinValue..MaxValue, reports changes and
    /// validation, and registers itself with the multiplexer so requests can reach it.
    /// </summary>
    public abstract class NumericalInputBase<T> : View, INumericalInput<T> where T : IComparable<T>
    {
        [Header("Input Settings")]
        [SerializeField]
        protected NumericalInputType inputType;

        [SerializeField]
        protected T defaultValue;

        [SerializeField]
        protected T minValue;

        [SerializeField]
        protected T maxValue;

        [SerializeField]
        protected bool closeOnValidate = true;

        [SerializeField]
        protected bool clearValueOnValidate;

        protected T currentValue;

        private INumericalInputMultiplexer multiplexer;

        public event Action<T> onValueValidated;
        public event Action<T> onValueChanged;
        public event Action<T> onMaxValueChanged;

        public RectTransform Root => (root != null ? root : transform) as RectTransform;
        public NumericalInputType InputType => inputType;
        public Type ValueType => typeof(T);
        public object ValueObject => currentValue;
        public T Value => currentValue;
        public bool HasTargetValue { get; set; }
        public T TargetValue { get; set; }

        public T MinValue
        {
            get => minValue;
            set => minValue = value;
        }

        public T MaxValue
        {
            get => maxValue;
            set
            {
                maxValue = value;
                onMaxValueChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// When false the keypad stays open after validation, cleared if ClearValueOnValidate.
        /// </summary>
        public bool CloseOnValidate
        {
            get => closeOnValidate;
            set => closeOnValidate = value;
        }

        public bool ClearValueOnValidate
        {
            get => clearValueOnValidate;
            set => clearValueOnValidate = value;
        }

        [Inject]
        private void RegisterTo(INumericalInputMultiplexer inputMultiplexer)
        {
            multiplexer = inputMultiplexer;
            multiplexer.Register(this);
        }

        protected virtual void Awake()
        {
            currentValue = defaultValue;
        }

        protected virtual void OnDestroy()
        {
            multiplexer?.Unregister(this);
        }

        public abstract void SetValue(T value);

        public virtual void ResetValue()
        {
            SetValue(defaultValue);
        }

        protected virtual void ClearValue()
        {
            ResetValue();
        }

        /// <summary>
        /// Reports the value as typed (the caller decides whether it is right, even against its
        /// target); then the keypad closes (or clears) as set.
        /// </summary>
        public virtual void ValidateValue()
        {
            onValueValidated?.Invoke(currentValue);

            if (closeOnValidate)
                SetVisible(false);
            else if (clearValueOnValidate)
                ClearValue();
        }

        protected T Clamp(T value)
        {
            if (value.CompareTo(minValue) < 0) return minValue;
            return value.CompareTo(maxValue) > 0 ? maxValue : value;
        }

        protected void OnValueChanged()
        {
            onValueChanged?.Invoke(currentValue);
        }

        protected virtual void PlayValueChangeAnimation()
        {
            // Skipped while the keypad opens or closes, so the punch never fights that scale.
            if (DOTween.IsTweening(Root)) return;
            Root.DOPunchScale(Vector3.one * 0.05f, 0.1f);
        }
    }
}
