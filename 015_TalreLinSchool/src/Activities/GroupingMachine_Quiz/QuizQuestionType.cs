/*
 * Lists the four question kinds that the grouping machine quiz can ask.
 */
namespace TalreLin.School.Activities.GroupingMachine_Quiz
{
    public enum QuizQuestionType
    {
        HowMuchQuantity, HowMuchExpression, Make, EquivalentExpression
    }
}
