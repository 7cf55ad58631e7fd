/*
 * Curriculum node that exposes a typed child list, restricted to curriculum node types.
 */
using System.Collections.Generic;

namespace TalreLin.School.Core.Curriculum
{
    public interface ICurriculumContainer<T> : ICurriculumNode
        where T : ICurriculumNode
    {
        List<T> Children { get; }
    }
}
