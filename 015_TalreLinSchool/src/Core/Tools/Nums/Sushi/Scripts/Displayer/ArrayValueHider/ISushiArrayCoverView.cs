/*
 * View-system view that displays a cover expression string.
 */
using valrovia.ViewSystem;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.ArrayValueHider
{
    public interface ISushiArrayCoverView : IView
    {
        void SetExpression(string expression);
    }
}
