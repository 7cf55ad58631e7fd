/*
 * Logs an analytics event each time an achievement is accomplished, between Initialize and
 * Dispose. The event pairs the achievement's description and guid with the current activity's name
 * and its fully qualified configuration name. It also carries the launched session's human index
 * path, all read from the status when the event fires.
 */
using TalreLin.Analytics;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;
using VALROVIA.Achievements;
using Zenject;

namespace TalreLin.School.Core.Achievements.Adapter
{
    public class AchievementAppAnalytics : IInitializable, System.IDisposable
    {
        [Inject] private IAchievementManager achievementManager;
        [Inject] private StatusManager statusManager;
        [Inject] private IAnalytics analytics;

        public void Initialize()
        {
            achievementManager.onAchievementAccomplished += OnAchievementAccomplished;
        }

        public void Dispose()
        {
            achievementManager.onAchievementAccomplished -= OnAchievementAccomplished;
        }

        private void OnAchievementAccomplished(IAchievement achievement)
        {
            // Status.CurrentActivity and LaunchedSession are dereferenced directly, so this
            // handler needs an activity and a session to be active when an achievement is
            // accomplished.
            analytics.LogEvent("Complete Achievement", new System.Collections.Generic.Dictionary<string, object>()
            {
                {"activity_name", statusManager.Status.CurrentActivity.Name},
                {
                    "activity_complete_name",
                    statusManager.Status.CurrentActivity.FullyQualifiedConfigurationName()
                },
                {"session_name", statusManager.Status.LaunchedSession.GetHumanIndexPath()},
                {"achievement_description", achievement.Description},
                {"achievement_id", achievement.Guid}
            });
        }
    }
}
