/*
 * Expressionable tied to a Sushi that produces up and down expressions, each taking a division
 * flag.
 */
namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.SushiExpression
{
    public interface ISushiExpressionable : IExpressionable
    {
        Sushi Sushi { get; }
        string ExpressionUp(bool division);
        string ExpressionDown(bool division);
    }
}
