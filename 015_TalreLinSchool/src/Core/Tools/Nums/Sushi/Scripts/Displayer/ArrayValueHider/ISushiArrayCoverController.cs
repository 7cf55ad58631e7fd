/*
 * Controls an array cover: its state and expression can be read, it can be toggled or set
 * explicitly, and its expression string can be changed.
 */
namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.ArrayValueHider
{
    public interface ISushiArrayCoverController
    {
        bool Cover { get; }
        string CoverExpression { get; }

        void ToggleCover();
        void SetCover(bool show);
        void SetCoverExpression(string expression);
    }
}
