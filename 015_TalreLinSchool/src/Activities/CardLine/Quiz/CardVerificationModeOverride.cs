/*
 * Repeats the CardVerificationMode values and adds a leading AsIs option.
 */
namespace TalreLin.School.Activities.CardLine.Quiz
{
    public enum CardVerificationModeOverride
    {
        AsIs, Never, OnSuccess, Always
    }
}
