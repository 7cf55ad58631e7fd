/*
 * Delegate type for callbacks that receive one ExpressionView as their only argument.
 */
namespace valrovia.ExpressionViewer
{
	public delegate void ExpressionViewEvent(ExpressionView expressionView);
}
