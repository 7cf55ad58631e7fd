/*
 * Reads the strategy manager's current strategy into a reproduce state and writes one back, so
 * achievements can capture and restore the player's strategy.
 */
using UnityEngine;
using Zenject;
using VALROVIA.Core;
using VALROVIA.NumberLine.Strategy;
using TalreLin.School.Activities.NumberlineStrategy_Sandbox.Achievements;
using TalreLin.School.Activities.NumberlineStrategy_Sandbox;

namespace TalreLin.School.Activities.NumberlineStrategy_Sandbox.Achievements
{
  namespace State
  {
    public class NumberLineStrategyReproduceStateManager : MonoBehaviour, IStateable<NumberLineStrategyReproduceState>
    {
      [Inject]
      private StrategyManager strategyManager;

      public NumberLineStrategyReproduceState GetState()
      {
        NumberLineStrategyReproduceState state = new NumberLineStrategyReproduceState();
        // When there is no current strategy, the state keeps the empty StrategyData from its field
        // initializer, so it is never null.
        if (strategyManager.CurrentStrategy != null)
          state.strategy = strategyManager.CurrentStrategy;
        return state;
      }

      public void SetState(NumberLineStrategyReproduceState state)
      {
        strategyManager.ClearCurrentStrategy();
        // The current strategy is cleared before a new StrategyData, built from the state's
        // strategy, is set. The state object is not handed to the manager itself.
        strategyManager.SetCurrentStrategy(new StrategyData(state.strategy));
      }
    }
  }
}
