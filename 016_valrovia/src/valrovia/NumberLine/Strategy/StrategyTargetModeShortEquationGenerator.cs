/*
 * Compresses target mode to start ± jump = target end. The jump stays hidden until the last placed
 * point equals the target end. The result is hidden whenever the head-mark hider holds the end
 * point.
 */
using System;
using System.Text;
using System.Linq;

namespace VALROVIA.NumberLine.Strategy
{
    public class StrategyTargetModeShortEquationGenerator : StrategyEquationGenerator
    {
        public override string GenerateEquation(StrategyData _strategy)
        {
            StringBuilder builder = new StringBuilder();
            if (_strategy.Points.Count < 2) return "";
            builder.Append(GenerateFormula(_strategy));

            NumberLinePoint lastPoint = _strategy.TargetEndPoint;
            builder.AppendFormat(" = {0}", (headMarkViewValueHider.ContainPoints(lastPoint) ? hideValue : lastPoint.DecimalValue.ToString()));
            return builder.ToString();
        }

        public override string GenerateEquation(StrategyData _strategy, NumberLinePoint dragPoint)
        {
            StringBuilder builder = new StringBuilder();

            // The drag form also needs both target points, and it ignores the drag point itself,
            // so its text matches the committed form.
            if (_strategy.Points.Count < 1) return "";
            if (!_strategy.HasTargetPoints()) return "";

            builder.Append(GenerateFormula(_strategy));

            NumberLinePoint lastPoint = _strategy.TargetEndPoint;
            builder.AppendFormat(" = {0}", (headMarkViewValueHider.ContainPoints(lastPoint) ? hideValue : lastPoint.DecimalValue.ToString()));

            return builder.ToString();
        }

        private string GenerateFormula(StrategyData _strategy)
        {
            StringBuilder builder = new StringBuilder();

            NumberLinePoint startPoint = _strategy.Points[0];
            builder.Append(startPoint.FullValue);

            NumberLinePoint endPoint = _strategy.TargetEndPoint;
            // With start 4 and target end 10 this yields "4 + 6" once the end is reached, and "4 +
            // " hideValue before then. A delta of 0 is written with "+".
            decimal deltaValue = endPoint.DecimalValue - startPoint.DecimalValue;

            // True while the last placed point is not yet the target end, and only then is the jump
            // hidden.
            bool endPointIsNotCurrentPoint = !_strategy.Points.Last().Equals(endPoint);
            builder.AppendFormat(deltaValue >= 0 ? " + {0}" : " - {0}", endPointIsNotCurrentPoint ? hideValue : Math.Abs(deltaValue).ToString());
            return builder.ToString();
        }
    }
}
