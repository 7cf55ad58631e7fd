/*
 * Curriculum node that also carries an integer index.
 */
namespace TalreLin.School.Core.Curriculum
{
    public interface IIndexedCurriculumNode : ICurriculumNode
    {
        int Index { get; }
    }
}
