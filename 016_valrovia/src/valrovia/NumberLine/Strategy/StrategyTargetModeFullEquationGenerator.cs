/*
 * Builds the step-by-step target-mode equation: the start value, each jump with its sign, then the
 * last value. Jumps into a spline-hidden point show hideValue. For points 2, 5, 3 the result is "2
 * + 3 - 2 = 3".
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;

namespace VALROVIA.NumberLine.Strategy
{

	public class StrategyTargetModeFullEquationGenerator : StrategyEquationGenerator
	{
        public override string GenerateEquation(StrategyData _strategy)
        {
            StringBuilder builder = new StringBuilder();
            if (_strategy.Points.Count < 2) return "";
            builder.Append(GenerateFomula(_strategy.Points));

            NumberLinePoint lastPoint = _strategy.Points.Last();
            bool isHidden = headMarkViewValueHider.ContainPoints(lastPoint);
            // The start uses FullValue while the result uses DecimalValue.
            builder.AppendFormat(" = {0}", isHidden ? hideValue : lastPoint.DecimalValue.ToString());
            return builder.ToString();
        }

        public override string GenerateEquation(StrategyData _strategy, NumberLinePoint dragPoint)
        {
            StringBuilder builder = new StringBuilder();
            // The preview needs only one placed point.
            if (_strategy.Points.Count < 1) return "";
            builder.Append(GenerateFomula(_strategy.Points));

            decimal deltaValue = dragPoint.DecimalValue - _strategy.Points.Last().DecimalValue;
			
            // The preview reverses what is hidden: the jump to the drag point shows only its sign,
            // while the drag point's value is written as the result.
            builder.AppendFormat(deltaValue >= 0 ? " + {0}" : " - {0}", hideValue);
            builder.AppendFormat(" = {0}", dragPoint.DecimalValue);
            
            return builder.ToString();
        }

        private string GenerateFomula(List<NumberLinePoint> points)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(points[0].FullValue);
            for (int i = 1; i < points.Count; i++)
            {
                NumberLinePoint point = points[i];
                bool isSplineContained = numberLineSplineValueHider.ContainSpline(point);
                decimal deltaValue = point.DecimalValue - points[i - 1].DecimalValue;

                builder.AppendFormat(deltaValue >= 0 ? " + {0}" : " - {0}", isSplineContained ? hideValue : Math.Abs(deltaValue).ToString());
            }

            return builder.ToString();
        }
    }
}
