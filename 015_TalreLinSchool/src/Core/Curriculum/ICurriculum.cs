/*
 * Holds separate lists of chapters, themes and sessions, and each list is extended through its own
 * Add overload.
 */
using System.Collections.Generic;

namespace TalreLin.School.Core.Curriculum
{
    public interface ICurriculum
    {
        List<IChapterInfo> Chapters { get; }

        List<ISessionInfo> Sessions { get; }

        List<IThemeInfo> Themes { get; }

        void Add(IChapterInfo chapter);

        void Add(IThemeInfo themeInfo);

        void Add(ISessionInfo sessionInfo);
    }
}
