/*
 * Lists when card verification happens: never, on success, or always.
 */
namespace TalreLin.School.Activities.CardLine.Card.Model
{
    public enum CardVerificationMode
    {
        Never, OnSuccess, Always
    }
}
