/*
 * Describes a currency item whose value and coin-or-bill type are both set through Initialize,
 * which also takes a unit.
 */
namespace TalreLin.School.Activities.Customer_Quiz.Currency.api
{
    public interface ICurrencyItem
    {
        float Value { get; }
        CurrencyType CurrencyType { get; }
        void Initialize(float value, CurrencyType type, string unit);
    }
}
