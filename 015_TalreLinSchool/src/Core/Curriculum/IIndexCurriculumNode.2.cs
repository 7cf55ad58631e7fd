namespace TalreLin.School.Core.Curriculum
{
    /// <summary>
    /// Indexed node that knows the container holding it.
    /// </summary>
    public interface IIndexCurriculumNode<T> : IIndexedCurriculumNode
        where T : ICurriculumNode
    {
        ICurriculumContainer<T> Container { get; }
    }
}
