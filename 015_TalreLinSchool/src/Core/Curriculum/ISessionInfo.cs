/*
 * Describes a session within a theme, with a name, index, goals and activity list; Index is
 * declared here rather than inherited from IIndexedCurriculumNode.
 */
using System.Collections.Generic;

namespace TalreLin.School.Core.Curriculum
{
    public interface ISessionInfo : ICurriculumNode
    {
        ICurriculum Curriculum { get; }

        IThemeInfo Theme { get; }

        string Name { get; }

        int Index { get; }

        SessionGoals SessionGoals { get; }

        List<IActivityInfo> Activities { get; }
    }
}
