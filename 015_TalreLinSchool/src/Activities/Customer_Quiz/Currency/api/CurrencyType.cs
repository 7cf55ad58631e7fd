/*
 * Classifies each currency item as either a coin or a bill.
 */
namespace TalreLin.School.Activities.Customer_Quiz.Currency.api
{
    public enum CurrencyType
    {
        Coin, Bill
    }

}
