/*
 * Turns achievement resource names into number line strategy solve achievements. Supports accepts
 * names that start with the prefix and mention neither "find" nor "reproduce". Load takes the
 * expression after the prefix and an optional make_/solve_ part, checks that it has exactly two
 * operands, and builds an achievement. That achievement holds the expression, the strategies
 * parsed from it, and its answer point.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using VALROVIA.Achievements;
using VALROVIA.NumberLine;

namespace TalreLin.School.Activities.NumberlineStrategy_Sandbox.Achievements
{
  public class AchievementNumberLineStrategySolveLoader : IAchievementLoader
  {
    private const string pattern = @"(?<name>NumberLineStrategy)_(?<type>(make|solve)_)?(?<expression>([\d.x+\-\/*:()])+)";

    public bool Supports(string achievementResource)
    {
      string lower = achievementResource.ToLower();
      // The check ignores case. Because the text is lowercased first, the exclusions also ignore
      // case: for example, "NumberLineStrategy_Reproduce_3" is rejected.
      return lower.StartsWith("NumberLineStrategy", StringComparison.OrdinalIgnoreCase) && !lower.Contains("find") && !lower.Contains("reproduce");
    }

    public IAchievement Load(string resource)
    {
      // The expression group accepts only digits, '.', 'x', + - / * :, and parentheses. The match
      // needs no anchors, so anything after the first character outside that set is dropped from
      // the expression.
      Match match = Regex.Match(resource, @"(?<name>NumberLineStrategy)_(?<type>(make|solve)_)?(?<expression>([\d.x+\-\/*:()])+)", RegexOptions.IgnoreCase);
      if (!match.Success)
        throw new FormatException(resource + " is invalid, correct syntax : NumberLineStrategy_reproduce_X NumberLineStrategy_solve_X+Y NumberLineStrategy_make_X*Y");
      Achievement instance = ScriptableObject.CreateInstance<Achievement>();
      instance.name = resource;
      instance.ThumbnailType = AchievementThumbnailType.Image;
      string expression = match.Groups["expression"].Value;
      ExpressionAnalyser expressionAnalyser = new ExpressionAnalyser();
      expressionAnalyser.ProcessExpression(expression);
      // An expression must hold exactly two operand tokens. For example, "5*6" passes, while "5"
      // or "1+2+3" throws an ArgumentException.
      if (expressionAnalyser.OperandTokens.Count != 2)
        throw new ArgumentException(resource + " is invalid, SOLVE : Invalid syntax for " + expression + ", only one argument accepted. (i.e : SOLVE_5*6 SOLVE_3/4 SOLVE_30+28 SOLVE_13-6)");
      AchievementNumberLineStrategySolve achivement = instance.AddComponent<AchievementNumberLineStrategySolve>();
      State.NumberLineStrategySolveState target = new State.NumberLineStrategySolveState();
      // Every strategy parsed from the expression becomes a possible target. The answer point is
      // kept separately, so the solve state's comparison can accept strategies that reach the same
      // end through that point.
      target.strategies = StrategyStringParser.ParseStrategyData(expression);
      target.correctAnswerPoint = StrategyStringParser.GetCurrentNumberLinePoint(expression);
      achivement.Expression = expression;
      achivement.Target = target;
      return instance;
    }
  }
}
