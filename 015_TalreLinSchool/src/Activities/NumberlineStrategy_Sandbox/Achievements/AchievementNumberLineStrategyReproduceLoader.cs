/*
 * Builds reproduce achievements from resource names such as NumberLineStrategy_reproduce_5+10-3.
 * Supports accepts a name by its prefix and a keyword. Load pulls the expression out with a regex
 * and rejects multiplication and division. It then converts the expression into its first number
 * line strategy and adds an AchievementNumberLineStrategyReproduce component that holds that
 * strategy as its target state.
 */
using TalreLin.School.Activities.NumberlineStrategy_Sandbox.Achievements.State;
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using VALROVIA.Achievements;

namespace TalreLin.School.Activities.NumberlineStrategy_Sandbox.Achievements
{
  public class AchievementNumberLineStrategyReproduceLoader : IAchievementLoader
  {
    /// <summary>
    /// The type group also matches an empty string, and the pattern is not anchored, so the match
    /// may start anywhere in the resource.
    /// </summary>
    private const string pattern = "(?<name>NumberLineStrategy)_(?<type>(find|reproduce|))_(?<expression>([\\d.x+\\-\\/*:()])+)";

    public bool Supports(string achievementResource)
    {
      string resourceLower = achievementResource.ToLower();
      // Checks only the prefix and a keyword found anywhere, so a name that passes here, such as
      // NumberLineStrategyFind, can still fail the regex in Load.
      return resourceLower.StartsWith("NumberLineStrategy", StringComparison.OrdinalIgnoreCase)
        && (resourceLower.Contains("find") || resourceLower.Contains("reproduce"));
    }

    public IAchievement Load(string resource)
    {
      Match m = Regex.Match(resource, pattern, RegexOptions.IgnoreCase);
      if (!m.Success)
      {
        throw new FormatException(resource + " is invalid, correct syntax : NumberLineStrategy_reproduce_X NumberLineStrategy_solve_X+Y NumberLineStrategy_make_X*Y");
      }

      Achievement achievement = ScriptableObject.CreateInstance<Achievement>();

      // using ResourceName instead of the computed
      achievement.name = resource;
      achievement.ThumbnailType = AchievementThumbnailType.Image;

      string exp = m.Groups["expression"].Value;

      ExpressionAnalyser analyser = new ExpressionAnalyser();
      analyser.ProcessExpression(exp);
      if ((analyser.CountTokenOccurence(valrovia.Expressions.ExpressionBinaryOperationType.MUL) > 0) || (analyser.CountTokenOccurence(valrovia.Expressions.ExpressionBinaryOperationType.DIV) > 0))
      {
        throw new ArgumentException(resource + " is invalid, REPRODUCE : Invalid syntax for " + exp + ", Multiply and Divide operator not allowed. (i.e : REPRODUCE_5+10-45.2+12)");
      }

      NumberLineStrategyReproduceState state = new NumberLineStrategyReproduceState();

      try
      {
        // Index 0 is the parser's direct left-to-right path. Any parser exception is rethrown as a
        // FormatException that carries the resource name.
        state.strategy = StrategyStringParser.ParseStrategyData(exp)[0];
      }
      catch (Exception e)
      {
        throw new FormatException(resource + " is invalid : " + e.Message);
      }

      var reproduce = achievement.AddComponent<AchievementNumberLineStrategyReproduce>();
      reproduce.Target = state;
      reproduce.Expression = exp;

      return achievement;
    }
  }
}
