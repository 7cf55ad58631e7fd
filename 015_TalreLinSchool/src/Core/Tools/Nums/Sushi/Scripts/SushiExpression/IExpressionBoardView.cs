/*
 * View that displays a list of IExpressionable items on an expression board.
 */
using System.Collections.Generic;
using valrovia.ViewSystem;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.SushiExpression
{
    public interface IExpressionBoardView : IView
    {
        void DisplayerExpressionables(List<IExpressionable> expressionable);
    }
}
