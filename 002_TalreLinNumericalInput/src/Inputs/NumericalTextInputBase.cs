/*
 * Abstract base for numeric inputs that are edited as text; it connects a key controller's events
 * to digit operations that subclasses implement.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.NumericalInput.Inputs
{
  public abstract class NumericalTextInputBase<T> : NumericalInputBase<T>
          where T : System.IComparable<T>
  {
    [SerializeField]
    [Header("Text Input Settings")]
    protected Text screenText;

    [SerializeField]
    protected int maxDigit = 9;

    /// <summary>
    /// Text of the value being entered, starting at "0".
    /// </summary>
    protected string currentValueText = "0";

    [SerializeField]
    protected NumericalInputKeyController KeyController;

    public Text ScreenText
    {
      get
      {
        return screenText;
      }
    }

    /// <summary>
    /// Runs the base setup first, then routes number keys to AddDigit, Enter to ValidateValue,
    /// Backspace to DeleteLastDigit and Delete to ClearValue.
    /// </summary>
    protected override void Awake()
    {
      base.Awake();

      this.KeyController.onNumberKeyDown.AddListener(AddDigit);
      this.KeyController.onEnterKeyDown.AddListener(ValidateValue);
      this.KeyController.onBackspaceKeyDown.AddListener(DeleteLastDigit);
      this.KeyController.onDeleteKeyDown.AddListener(ClearValue);
    }

    protected abstract void SetValue(string value);

    protected abstract void AddDigit(int digit);

    protected abstract void DeleteLastDigit();
  }
}
