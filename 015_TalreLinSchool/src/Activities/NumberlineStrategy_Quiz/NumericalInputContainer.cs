/*
 * Connects the shared decimal numerical input to the keyboard validator and drag control for the
 * strategy quiz. When the validator sets up a target, the input is moved to that position and
 * given the target's sign. The player is then asked for a value repeatedly until they type the
 * correct one or close the input. Input visibility and keyboard dragging are passed back to the
 * validator.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using TalreLin.NumericalInput;
using TalreLin.NumericalInput.Inputs;
using valrovia.ViewSystem;
using VALROVIA.NumberLine;
using Zenject;


namespace TalreLin.School.Activities.NumberlineStrategy_Quiz
{
  public class NumericalInputContainer : MonoBehaviour, ICancelable
  {
    [Inject]
    private NumericalInputMultiplexer inputMultiplexer;

    [SerializeField]
    private NumberKeyboardValidator keyboardValidator;

    [SerializeField]
    private DragControl dragControl;

    private NumericalTextInputDecimal currentInput;

    private bool isPositiveValue;

    private void Start()
    {
      currentInput = inputMultiplexer.GetInput<decimal>() as NumericalTextInputDecimal;
      // Unity runs OnEnable before Start, so the first OnEnable finds currentInput null and
      // returns. This second call makes the subscriptions once the input is known.
      OnEnable();
    }

    private void OnEnable()
    {
      if (currentInput == null)
        return;
      currentInput.onValueChanged += OnValueChanged;
      currentInput.OnVisibleChange += OnVisibleChange;
      dragControl.onDrag += OnDragging;
      keyboardValidator.onNumberLineParameterChanged += NumberLineParameterChanged;
      keyboardValidator.onSetupTarget += OnSetupTarget;
    }

    private void OnDestroy()
    {
      RemoveListener();
    }

    /// <summary>
    /// Both OnDisable and OnDestroy unsubscribe. Removing a handler that is not attached does
    /// nothing, so running both is harmless.
    /// </summary>
    private void OnDisable()
    {
      RemoveListener();
    }

    private void RemoveListener()
    {
      if (currentInput == null)
        return;
      currentInput.onValueChanged -= OnValueChanged;
      currentInput.OnVisibleChange -= OnVisibleChange;
      dragControl.onDrag -= OnDragging;
      keyboardValidator.onNumberLineParameterChanged -= NumberLineParameterChanged;
      keyboardValidator.onSetupTarget -= OnSetupTarget;
    }

    private void NumberLineParameterChanged(INumberLineBornParameters parameters)
    {
      // The decimal dot is offered only when ten-power bounds are active and the minimum ten-power
      // is negative. A negative ten-power allows graduations below one, such as 10^-1 = 0.1.
      currentInput.ActiveDot(parameters.BornMinMaxTenPower && parameters.MinimumTenPower < 0);
    }

    private void OnSetupTarget(Vector3 position, bool isPositive, decimal correctValue)
    {
      // The input root takes the target's x and y and keeps its own z.
      currentInput.Root.transform.position = new Vector3(position.x, position.y, currentInput.Root.transform.position.z);
      currentInput.SetPositiveSign(isPositive);
      isPositiveValue = isPositive;
      OpenInputAndRequest(correctValue);
    }

    /// <summary>
    /// After the await, a closed input ends the loop. A correct value is passed to the validator
    /// and the input is hidden. Any other value opens a new request for the same correct value.
    /// </summary>
    private async void OpenInputAndRequest(decimal correctValue)
    {
      var (closed, value) = await inputMultiplexer.RequestInput<decimal>(correctValue);
      if (closed)
        return;
      if (correctValue == value)
      {
        keyboardValidator.ValidateValue(value);
        Cancel();
      }
      else
      {
        OpenInputAndRequest(correctValue);
      }
    }

    private void OnValueChanged(decimal value)
    {
      // The sign from the last target setup is applied again after every edit, so typing cannot
      // change it.
      currentInput.SetPositiveSign(isPositiveValue);
    }

    public void Cancel()
    {
      inputMultiplexer.Hide(currentInput);
    }

    private void OnDragging(PointerEventData eventData)
    {
      keyboardValidator.OnDraggingKeyboard();
    }

    private void OnVisibleChange(IView view)
    {
      bool isActive = view.Visible;
      keyboardValidator.OpenStatusChanged(isActive);
    }
  }
}
