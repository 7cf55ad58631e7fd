/*
 * Initializes node views through two forms: a non-generic one that accepts any view, and a
 * contravariant generic one typed to a specific view kind.
 */
namespace TalreLin.School.Core.Tools.AlgoCode.Views.Definition
{
    public interface IAlgoCodeNodeViewInitializer
    {
        void Initialize(IAlgoCodeNodeView nodeView);
    }

    public interface IAlgoCodeNodeViewInitializer<in N> : IAlgoCodeNodeViewInitializer
    where N : IAlgoCodeNodeView
    {
        void Initialize(N nodeView);
    }
}
