/*
 * Describes a number-line strategy quiz with a solve type, settable right and wrong answer
 * callbacks, configuration from a NumberlineStrategyQuizConfig, and a reset.
 */
using TalreLin.School.Activities.NumberlineStrategy_Sandbox.Achievements.State;

namespace TalreLin.School.Activities.NumberlineStrategy_Quiz.StrategyQuizzes
{
    public interface INumberLineStrategyQuiz
    {
        NumberlineStrategySolveType QuizType { get; }

        System.Action OnWrongAnswer { get; set; }
        System.Action OnRightAnswer { get; set; }

        void ConfigureQuiz(NumberlineStrategyQuizConfig _parameters);

        void Reset();
    }
}
