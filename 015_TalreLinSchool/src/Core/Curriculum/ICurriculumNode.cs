/*
 * Base for curriculum elements; every element refers back to its curriculum.
 */
namespace TalreLin.School.Core.Curriculum
{
    public interface ICurriculumNode
    {
        ICurriculum Curriculum { get; }
    }
}
