/*
 * Controls a number bond display: its mode can be set or switched, equation and value strings can
 * be set, it can be shown or hidden, and Show_LL returns an ActionBase.
 */
namespace TalreLin.School.Activities.NumberBond2_Sandbox.Scripts
{
    public interface INumberBondDisplayer
    {
        string TextValue { get; }

        void SetMode(int _mode);

        void Show();

        void Hide();

        ActionBase Show_LL(bool _value);


        void SetEqt(string _eqt);

        void SetValue(string _value);

        void SwitchMode();
    }
}
