/*
 * Describes one indexed activity in the curriculum: its session, name and configuration name,
 * advancement and tool type, tracking flag, list of achievement strings, and sandbox questions.
 */
using System.Collections.Generic;

namespace TalreLin.School.Core.Curriculum
{
    public interface IActivityInfo : IIndexedCurriculumNode
    {
        ISessionInfo Session { get; }

        string Name { get; }

        string ConfigurationName { get; }

        ActivityAdvancementType AdvancementType { get; }

        ActivityToolType ToolType { get; }

        bool TrackingDisabled { get; }

        List<string> Achievements { get; }

        SandboxQuestions SandboxQuestions { get; }

}
}
