/*
 * Builds the equation text for a strategy. The first point's full value is followed by one signed
 * jump for each later point, then "=" and the last point's full value. Flags can replace the last
 * jump or the result with a placeholder.
 */
using System;
using System.Linq;
using System.Text;
using VALROVIA.NumberLine;
using VALROVIA.NumberLine.Strategy;

namespace TalreLin.School.Activities.NumberlineStrategy_Quiz
{
  public class StrategyEquationQuizGenerator : StrategyEquationGenerator
  {
    public bool hideLastSplineValue;
    public bool hideLastPointValue;
    public string hideValue = "?";

    /// <summary>
    /// No points gives an empty string, and one point gives just that point's value. Example:
    /// points 3, 8, 6 give "3 + 5 - 2 = 6". With hideLastSplineValue set this becomes "3 + 5 + ? =
    /// 6", and with hideLastPointValue set it ends "= ?".
    /// </summary>
    public override string GenerateEquation(StrategyData _strategy)
    {
      StringBuilder stringBuilder = new StringBuilder();
      if (_strategy.Points.Count > 0)
      {
        stringBuilder.Append(_strategy.Points[0].FullValue);
        if (_strategy.Points.Count > 1)
        {
          for (int index = 1; index < _strategy.Points.Count; ++index)
          {
            // The hidden last jump is always written with " + ", whatever the sign of the real
            // jump.
            if (index == _strategy.Points.Count - 1 && hideLastSplineValue)
              stringBuilder.Append(" + " + hideValue);
            else
            {
              // Each jump is the difference between consecutive points' DecimalValue, converted to
              // double. Its sign picks the operator, and only its absolute value is printed.
              double jump = (double) (_strategy.Points[index].DecimalValue - _strategy.Points[index - 1].DecimalValue);
              if (jump >= 0.0)
                stringBuilder.AppendFormat(" + {0}", jump);
              else
                stringBuilder.AppendFormat(" - {0}", -jump);
            }
          }
          if (hideLastPointValue)
            stringBuilder.Append(" = " + hideValue);
          else
            stringBuilder.AppendFormat(" = {0}", _strategy.Points.Last().FullValue);
        }
      }
      return stringBuilder.ToString();
    }

    public override string GenerateEquation(StrategyData _strategy, NumberLinePoint dragPoint) => throw new NotImplementedException();
  }
}
