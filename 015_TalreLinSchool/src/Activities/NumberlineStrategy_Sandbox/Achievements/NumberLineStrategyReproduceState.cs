/*
 * Snapshot for a reproduce achievement: the single strategy the player must rebuild, compared by
 * StrategyData equality.
 */
using System;
using VALROVIA.NumberLine.Strategy;

namespace TalreLin.School.Activities.NumberlineStrategy_Sandbox.Achievements
{
  namespace State
  {
    public class NumberLineStrategyReproduceState : IEquatable<NumberLineStrategyReproduceState>, IComparable<NumberLineStrategyReproduceState>
    {
      public StrategyData strategy = new StrategyData();

      public int CompareTo(NumberLineStrategyReproduceState other) => throw new NotImplementedException();

      /// <summary>
      /// Equality is delegated entirely to StrategyData.Equals.
      /// </summary>
      public bool Equals(NumberLineStrategyReproduceState other) => this.strategy.Equals(other.strategy);
    }
  }
}
