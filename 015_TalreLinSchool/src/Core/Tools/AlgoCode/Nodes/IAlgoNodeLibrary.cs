/*
 * Reports whether a token is defined and creates its AlgoNode from the given arguments.
 */
namespace TalreLin.School.Core.Tools.AlgoCode.Nodes
{
    public interface IAlgoNodeLibrary
    {
        bool Defines(string token);
        AlgoNode Instantiate(string token, object[] arguments);
    }
}
