/*
 * Switches to an answerable model and returns that IModelAnswerable.
 */
namespace TalreLin.School.Core.Tools.Model
{
    public interface IModelAnswerableSwitcher
    {
        IModelAnswerable SwitchToAnswerable();
    }
}
