/*
 * Builds a compact equation of the form start ± total jump = result. Intermediate jumps are summed
 * into one delta, and spline-hidden jumps or head-marked results are replaced with hideValue.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;

namespace VALROVIA.NumberLine.Strategy
{
    
    public class StrategyShortEquationGenerator : StrategyEquationGenerator
    {
        public override string GenerateEquation(StrategyData _strategy)
        {
            StringBuilder builder = new StringBuilder();
            // The committed form needs at least three points, while the drag form below needs two.
            if (_strategy.Points.Count  <= 2) return "";


            builder.Append(GenerateFormula(_strategy.Points));
            NumberLinePoint lastPoint = _strategy.Points.Last();

            if (headMarkViewValueHider.ContainPoints(lastPoint)) builder.Append(" = " + hideValue);
            else builder.AppendFormat(" = {0}", lastPoint.FullValue);

            return builder.ToString();
        }

        public override string GenerateEquation(StrategyData _strategy, NumberLinePoint dragPoint)
        {
            StringBuilder builder = new StringBuilder();

            if (_strategy.Points.Count < 2) return ""; 

            builder.Append(GenerateFormula(_strategy.Points));

            // The preview adds the jump from the last point to the drag point and always hides the
            // result. With a formula of "2 + 7", last point 9 and drag point 6, it appends " - 3"
            // and then " = " hideValue.
            decimal deltaValue = dragPoint.DecimalValue - _strategy.Points.Last().DecimalValue;
            builder.AppendFormat(deltaValue >= 0 ? " + {0}" : " - {0}", Math.Abs(deltaValue).ToString());

            builder.AppendFormat(" = {0}", hideValue);
            return builder.ToString();
        }

        /// <summary>
        /// The deltas telescope, so points 2, 5, 9 give "2 + 7". The loop stops at the first point
        /// whose spline is hidden, and the magnitude then becomes hideValue, with the sign taken
        /// from the partial sum before that point. A delta of 0 is written with "+".
        /// </summary>
        private string GenerateFormula(List<NumberLinePoint> points)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(points[0].FullValue);

            decimal deltaValue = 0;
            bool isSplineContained = false;

            for (int i = 1; i < points.Count; i++)
            {
                NumberLinePoint point = points[i];
                if (numberLineSplineValueHider.ContainSpline(point))
                {
                    isSplineContained = true;
                    break;
                }
                else
                {
                    deltaValue += point.DecimalValue - points[i - 1].DecimalValue;
                }
            }            

            builder.AppendFormat(deltaValue >= 0 ? " + {0}" : " - {0}", isSplineContained ? hideValue : Math.Abs(deltaValue).ToString());

            return builder.ToString();
        }
    }
}
