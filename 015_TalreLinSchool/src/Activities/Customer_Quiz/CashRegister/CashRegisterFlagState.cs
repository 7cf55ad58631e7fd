/*
 * Lists cash-register flag states: closed, open right and open wrong.
 */
namespace TalreLin.School.Activities.Customer_Quiz.CashRegister
{
    public enum CashRegisterFlagState
    {
        Closed, OpenRight, OpenWrong
    }
}
