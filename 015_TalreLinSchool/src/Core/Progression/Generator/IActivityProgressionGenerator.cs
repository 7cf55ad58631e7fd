/*
 * Builds an ActivityProgression for an activity from its IActivityInfo curriculum entry.
 */
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Curriculum;

namespace TalreLin.School.Core.Progression.Generator
{
    public interface IActivityProgressionGenerator
    {
        ActivityProgression GenerateGameAppConfig(IActivityInfo activityInfo);
    }
}
