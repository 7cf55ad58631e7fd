/*
 * Declares the contract of a numerical input view. Its non-generic part exposes the root, the
 * input kind, the value type and the boxed value. Its typed part adds change and validation
 * events, the current value, an optional target value and bounds.
 */
using System;
using TalreLin.NumericalInput.InputType;
using valrovia.ViewSystem;
using UnityEngine;

namespace TalreLin.NumericalInput.Interfaces
{
    public interface INumericalInput : IView
    {
        RectTransform Root { get; }
        NumericalInputType InputType { get; }
        Type ValueType { get; }
        object ValueObject { get; }
    }
    
    public interface INumericalInput<T> : INumericalInput
    {
        event Action<T> onValueValidated;
        event Action<T> onValueChanged;
        T Value { get; }
        bool HasTargetValue { get; set; }
        T TargetValue { get; set; }
        T MinValue { get; set; }
        T MaxValue { get; set; }
    }
}
