/*
 * Builds the full equation for a strategy: the first point's value, then each signed step between
 * consecutive points. The two GenerateEquation overloads differ only in the ending. The plain one
 * closes with the last point's value. The drag-point one adds the step to the dragged point and
 * ends in the hide sign.
 */
using System.Linq;
using System.Text;

namespace VALROVIA.NumberLine.Strategy {
    public class StrategyFullEquationGenerator : StrategyEquationGenerator {
        
        public override string GenerateEquation(StrategyData _strategy) {
            StringBuilder sb = new StringBuilder();
            if (_strategy.Points.Count == 0) {
                return "";
            }
            
            sb.Append(GenerateFomula(_strategy.Points));
            
            // A single point has no steps, so no result is appended. Example: points valued 3, 7,
            // 5 give "3 + 4 - 2 = 5", with the 5 replaced by "?" when its head mark is hidden.
            if (_strategy.Points.Count > 1) {
                NumberLinePoint lastPoint = _strategy.Points.Last();
                bool isHidden = headMarkViewValueHider.ContainPoints(lastPoint);
                sb.AppendFormat(" = {0}", isHidden ? hideValue : lastPoint.FullValue.ToString());
            }
            
            return sb.ToString();
        }

        public override string GenerateEquation(StrategyData _strategy, NumberLinePoint dragPoint) {
            StringBuilder sb = new StringBuilder();
            if (_strategy.Points.Count == 0) {
                // With no points, the drag point's value stands alone.
                return sb.Append(dragPoint.DecimalValue.ToString()).ToString();
            }
            
            sb.Append(GenerateFomula(_strategy.Points));
            decimal difference = dragPoint.DecimalValue - _strategy.Points.Last().DecimalValue;
            // Example: points 3 and 7 with a drag point at 5 give "3 + 4 - 2 = ?".
            sb.AppendFormat(difference >= 0 ? " + {0}" : " - {0}", System.Math.Abs(difference));
            sb.AppendFormat(" = {0}", hideValue);
            
            return sb.ToString();
        }

        private string GenerateFomula(System.Collections.Generic.List<NumberLinePoint> points) {

            StringBuilder sb = new StringBuilder();
            
            sb.Append(points[0].FullValue);

            for (int i = 1; i < points.Count; i++) {
                NumberLinePoint point = points[i];
                bool isSplineHidden = numberLineSplineValueHider.ContainSpline(point);
                decimal difference = point.DecimalValue - points[i-1].DecimalValue;
                // The sign is always shown; only the step's size is replaced when its spline is
                // hidden.
                sb.AppendFormat(difference >= 0 ? " + {0}" : " - {0}", isSplineHidden ? hideValue : System.Math.Abs(difference).ToString());
            }

            return sb.ToString();
        }
    }
}
