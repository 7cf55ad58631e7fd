/*
 * Quiz type that checks the strategy the player has built when they validate. It reports a right
 * or wrong answer through the base class.
 */
using System;
using System.Linq;
using VALROVIA.NumberLine;
using VALROVIA.NumberLine.Strategy;

namespace TalreLin.School.Activities.NumberlineStrategy_Quiz.StrategyQuizzes
{
  public class MakeEquationStrategyQuiz : NumberLineStrategyQuizBase
  {
    protected override void QuizTextBoxValidate()
    {
      if (this.Evaluate())
        this.RightAnswer();
      else
        this.WrongAnswer();
    }

    private bool Evaluate()
    {
      StrategyData currentStrategy = this.strategyManager.CurrentStrategy;
      if (currentStrategy.Points.Count < 1)
        return false;
      NumberLinePoint lastPoint = currentStrategy.Points.Last<NumberLinePoint>();
      foreach (StrategyData targetStrategy in this.targetStrategies)
      {
        // A target matches when the player's strategy ends on the same point as that target and
        // passes through the correct answer point. A target also matches when the whole strategy
        // equals it. The first matching target ends the search, and an empty player strategy is
        // always wrong.
        if (lastPoint.Equals(targetStrategy.Points.Last<NumberLinePoint>()) && currentStrategy.ContainsPoints(this.correctAnswerPoint))
          return true;
        if (currentStrategy.Equals(targetStrategy))
          return true;
      }
      return false;
    }
  }
}
