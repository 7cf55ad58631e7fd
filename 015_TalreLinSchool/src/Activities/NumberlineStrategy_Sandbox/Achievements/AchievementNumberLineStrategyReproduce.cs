/*
 * Holds the expression shown by a number line reproduce achievement. Initialize sets the
 * achievement's description to a localized prompt, then a newline, then that expression. The
 * loader assigns the expression when it builds the achievement.
 */
using TalreLin.School.Activities.NumberlineStrategy_Sandbox.Achievements.State;
using UnityEngine;
using VALROVIA.Achievements;
using Zenject;
using TalreLin.AccountServices.Localization;

namespace TalreLin.School.Activities.NumberlineStrategy_Sandbox.Achievements
{
  /**
  Story achievement that require a player to reproduce an expression on the number line
   */

  public class AchievementNumberLineStrategyReproduce : AchievementComponent<NumberLineStrategyReproduceState>, IInitializable
  {
    [SerializeField]
    string expression;

    public string Expression
    {
      get => expression;
      set => expression = value;
    }

    public void Initialize()
    {
      achievement.Description = LegacyLocalizationManager.Get("Gym.Activity.NumberLineStrategy.Reproduce") + "\n" + expression;
    }
  }
}
