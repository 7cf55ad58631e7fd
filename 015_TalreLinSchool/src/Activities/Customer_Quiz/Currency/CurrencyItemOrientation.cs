/*
 * Lists two currency item orientations: front view and perspective.
 */
namespace TalreLin.School.Activities.Customer_Quiz.Currency
{
    public enum CurrencyItemOrientation
    {
        Front, Perspective
    }
}
