/*
 * Reads the strategy manager's current strategy into a solve state and writes one back, so solve
 * achievements can capture and restore the player's strategy.
 */
using UnityEngine;
using Zenject;
using VALROVIA.Core;
using VALROVIA.NumberLine;
using VALROVIA.NumberLine.Strategy;
using TalreLin.School.Activities.NumberlineStrategy_Sandbox.Achievements;
using TalreLin.School.Activities.NumberlineStrategy_Sandbox;

namespace TalreLin.School.Activities.NumberlineStrategy_Sandbox.Achievements
{
  namespace State
  {
    public class NumberLineStrategySolveStateManager : MonoBehaviour, IStateable<NumberLineStrategySolveState>
    {
      [Inject]
      private StrategyManager strategyManager;

      public NumberLineStrategySolveState GetState()
      {
        NumberLineStrategySolveState state = new NumberLineStrategySolveState();
        // The captured state holds one strategy, or none when the manager has no current strategy.
        if (strategyManager.CurrentStrategy != null)
          state.strategies.Add(strategyManager.CurrentStrategy);
        return state;
      }

      public void SetState(NumberLineStrategySolveState state)
      {
        // An empty state leaves the manager untouched. Otherwise only the first strategy is
        // restored, and the stored object is passed as is.
        if (state.strategies.Count < 1)
          return;
        strategyManager.ClearCurrentStrategy();
        strategyManager.SetCurrentStrategy(state.strategies[0]);
      }
    }
  }
}
