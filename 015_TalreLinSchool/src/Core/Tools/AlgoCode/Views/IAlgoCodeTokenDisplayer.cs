/*
 * Node view whose displayed token text can be read and set.
 */
namespace TalreLin.School.Core.Tools.AlgoCode.Views
{
    public interface IAlgoCodeTokenDisplayer : IAlgoCodeNodeView
    {
        string TokenText { get; set; }
    }
}
