/*
 * Describes an indexed theme inside a chapter, with root and chapter indices, a name and its
 * sessions.
 */
using System.Collections.Generic;

namespace TalreLin.School.Core.Curriculum
{
    public interface IThemeInfo : IIndexedCurriculumNode
    {
        int RootIndex { get; }

        string Name { get; }

        int ChapterIndex { get; }

        List<ISessionInfo> Sessions { get; }

        IChapterInfo Chapter { get; }
    }
}
