/*
 * Static helpers that connect a strategy quiz config to the number line: they compute a start
 * offset from the line's zoom and ten-power, copy the config's bounds into the line's bound
 * parameters, and turn the config's locked-point text into starting points. They keep no state, so
 * callers can use them in any order.
 */
using System;
using System.Collections.Generic;
using VALROVIA.NumberLine;

namespace TalreLin.School.Activities.NumberlineStrategy_Quiz
{
  public static class NumberLineStrategyQuizUtils
  {
    /// <summary>
    /// The value is negated, scaled by the zoomed graduation step, and divided by ten to the line's
    /// ten-power. Example: a value of 5 with a step of 100 at ten-power 1 gives -5 * 100 / 10 =
    /// -50.
    /// </summary>
    public static double GetStartPosition(INumberLineController _numberLineController, double _lineValue) => -_lineValue * _numberLineController.GraduationStepZoomed / Math.Pow(10.0, (double) _numberLineController.GradutationTenPower);

    /// <summary>
    /// The two enable flags are always copied, and so are the start ten-power and start position.
    /// Each min/max pair is written only when its flag is on; otherwise the line keeps whatever
    /// bounds it already had.
    /// </summary>
    public static void BoundsNumberLine(INumberLineController _numberLineController, NumberlineStrategyQuizConfig _conf)
    {
      INumberLineBornParameters numberLineBornParameters = _numberLineController.NumberLineBornParameters;
      numberLineBornParameters.BornMinMaxTenPower = _conf.UseTenPowerMinMax;
      numberLineBornParameters.BornMinMaxValue = _conf.UseValueMinMax;
      if (_conf.UseTenPowerMinMax)
      {
        numberLineBornParameters.MinimumTenPower = _conf.TenPowerMin;
        numberLineBornParameters.MaximumTenPower = _conf.TenPowerMax;
      }
      numberLineBornParameters.StartTenPower = _conf.InitialTenPower;
      if (_conf.UseValueMinMax)
      {
        numberLineBornParameters.MinimumOriginPosition = (double) _conf.ValueMin;
        numberLineBornParameters.MaximumOriginPosition = (double) _conf.ValueMax;
      }
      numberLineBornParameters.StartPosition = _conf.InitialPosition;
    }

    /// <summary>
    /// The result is empty when LockedPoints is null or empty.
    /// </summary>
    public static List<NumberLinePoint> GenerateDefaultStrategy(NumberlineStrategyQuizConfig _conf)
    {
      List<NumberLinePoint> numberLinePointList = new List<NumberLinePoint>();
      if (!string.IsNullOrEmpty(_conf.LockedPoints))
      {
        // Entries are separated by '|', and empty entries are dropped. Each entry is parsed with
        // the current culture's number format, and any entry that fails to parse is skipped. For
        // example, "2|5||x" yields points for 2 and 5 only.
        string[] lockedValues = _conf.LockedPoints.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
        for (int index = 0; index < lockedValues.Length; ++index)
        {
          double result = 0.0;
          if (double.TryParse(lockedValues[index], out result))
          {
            NumberLinePoint point = NumberLineUtils.CreateNumberLinePointFromValue(result);
            numberLinePointList.Add(point);
          }
        }
      }
      return numberLinePointList;
    }
  }
}
