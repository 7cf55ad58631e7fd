/*
 * Describes an indexed chapter that holds themes; its settable Curriculum hides the read-only one
 * from ICurriculumNode.
 */
using System.Collections.Generic;

namespace TalreLin.School.Core.Curriculum
{
    public interface IChapterInfo : IIndexedCurriculumNode
    {
        List<IThemeInfo> Themes { get; }

        ICurriculum Curriculum { get; set; }
    }
}
