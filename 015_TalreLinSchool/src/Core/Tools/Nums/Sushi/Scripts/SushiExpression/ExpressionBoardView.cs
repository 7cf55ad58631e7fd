/*
 * Base for views that draw the board's list of expressions.
 */
using System.Collections.Generic;
using valrovia.ViewSystem;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.SushiExpression
{
	public abstract class ExpressionBoardView : View, IExpressionBoardView
	{
		public abstract void DisplayerExpressionables(List<IExpressionable> expressionable);
	}
}
