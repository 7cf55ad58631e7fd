/*
 * Lists cash-register eye states: closed, open, blinking and looking left.
 */
namespace TalreLin.School.Activities.Customer_Quiz.CashRegister
{
    public enum CashRegisterEyesState
    {
        Closed, Open, Blinking, LookLeft
    }
}
