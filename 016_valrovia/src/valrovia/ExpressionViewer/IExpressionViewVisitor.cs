/*
 * Visitor contract over expression view kinds, with one Visit overload per view type; C# picks the
 * overload from the argument's compile-time type.
 */
namespace valrovia.ExpressionViewer
{
    public interface IExpressionViewVisitor
    {
        void Visit(ExpressionView view);
        void Visit(ExpressionBinaryOperatorView binary);
        void Visit(ExpressionExponentialOperatorView exponential);
        void Visit(ExpressionTokenView token);
    }
}
