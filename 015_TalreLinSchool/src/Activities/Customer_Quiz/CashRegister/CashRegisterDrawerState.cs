/*
 * Lists the two cash-register drawer states: closed and open.
 */
namespace TalreLin.School.Activities.Customer_Quiz.CashRegister
{
    public enum CashRegisterDrawerState
    {
        Closed, Open
    }
}
