/*
 * Contract for converting a math expression to a display form and back.
 */
namespace VALROVIA.MathExpression {
    public interface IMathExpressionFormatter {
        string Format(string mathExpression);
        string Unformat(string mathExpression);
    }
}
