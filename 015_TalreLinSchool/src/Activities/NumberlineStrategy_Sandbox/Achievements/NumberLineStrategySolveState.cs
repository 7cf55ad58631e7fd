/*
 * Snapshot for a solve achievement: a list of acceptable strategies and the point a correct answer
 * must pass through. Equality accepts either an identical strategy or one that ends at the same
 * point through that answer point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALROVIA.NumberLine;
using VALROVIA.NumberLine.Strategy;

namespace TalreLin.School.Activities.NumberlineStrategy_Sandbox.Achievements
{
  namespace State
  {
    public class NumberLineStrategySolveState : IEquatable<NumberLineStrategySolveState>, IComparable<NumberLineStrategySolveState>
    {
      public List<StrategyData> strategies = new List<StrategyData>();

      public NumberLinePoint correctAnswerPoint;

      public int CompareTo(NumberLineStrategySolveState other)
      {
        throw new NotImplementedException();
      }

      public bool Equals(NumberLineStrategySolveState other)
      {
        // Only this state's first strategy is compared. A state without strategies, or whose first
        // strategy has no points, never equals anything.
        if (strategies.Count < 1)
          return false;
        StrategyData a = strategies[0];
        if (a.Points.Count < 1)
          return false;
        // Compare pour un équation à plusieurs réponses possibles, i.e Y/Z+Y/T où n'importe quel strategy pour équivaut à la bonne réponse
        NumberLinePoint lastPointA = a.Points.Last();
        foreach (var b in other.strategies)
        {
          // The answer point comes from the other state, so the comparison is one-directional. The
          // player's state should be the receiver and the target state the argument, as the
          // loader's target holds the correct answer point.
          if (lastPointA.Equals(b.Points.Last()) && a.ContainsPoints(other.correctAnswerPoint))
            return true;
          if (a.Equals(b))
            return true;
        }
        return false;
      }
    }
  }
}
