/*
 * Defines keyboard-editable input: setting or resetting an integer value, selecting or
 * unselecting, and showing or clearing an error state.
 */
namespace TalreLin.School.Activities.NumberBond3_Sandbox
{
    public interface IKeyboardable
    {
        void SetValue(int _Value);

        void Select();

        void UnSelect(bool closeInput);

        void ResetValue();

        void ClearErrorState();
        void ShowErrorState();
    }
}
