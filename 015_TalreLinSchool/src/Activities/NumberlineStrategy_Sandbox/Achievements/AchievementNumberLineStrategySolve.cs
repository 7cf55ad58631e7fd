/*
 * Achievement component for solve state. It stores an expression, and on Initialize it sets the
 * description to the localized solve prompt, a newline, and whatever Expression holds at that
 * moment.
 */
using TalreLin.School.Activities.NumberlineStrategy_Sandbox.Achievements.State;
using TalreLin.AccountServices.Localization;
using UnityEngine;
using VALROVIA.Achievements;
using Zenject;

namespace TalreLin.School.Activities.NumberlineStrategy_Sandbox.Achievements
{
  public class AchievementNumberLineStrategySolve : AchievementComponent<NumberLineStrategySolveState>, IInitializable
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
      achievement.Description = LegacyLocalizationManager.Get("Gym.Activity.NumberLineStrategy.Solve") + "\n" + Expression;
    }
  }
}
