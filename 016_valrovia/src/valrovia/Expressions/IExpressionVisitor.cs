/*
 * Visitor contract for expression trees, with one Visit overload per node kind: general
 * expression, operand, binary, unary and function.
 */
namespace valrovia.Expressions{
	public interface IExpressionVisitor{
		void Visit(Expression expression);
		
		void Visit(ExpressionOperand operand);
		void Visit(ExpressionBinaryOperator binary);
		void Visit(ExpressionUnaryOperator unary);
		void Visit(ExpressionFunction function);
	}
}
