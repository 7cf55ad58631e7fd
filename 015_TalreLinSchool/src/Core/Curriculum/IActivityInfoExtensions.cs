/*
 * Builds display names for activities and classifies them for progress tracking. The session
 * extensions filter activity lists with IsTrackable.
 */
using System.Linq;
using System.Text;

namespace TalreLin.School.Core.Curriculum
{
    public static class IActivityInfoExtensions
    {
        /// <summary>
        /// Gives the same Name_Config string as FullyQualifiedName, for example Quiz_Easy.
        /// </summary>
        public static string FullyQualifiedConfigurationName(this IActivityInfo activityInfo)
        {
            return activityInfo.Name + '_' + activityInfo.ConfigurationName;
        }

        public static string FullyQualifiedNameWithTracking(this IActivityInfo activity)
        {
            // Untracked activities get (Untracked) appended with no separator, for example
            // Quiz_Easy(Untracked).
            return new StringBuilder()
                .Append(activity.Name)
                .Append('_')
                .Append(activity.ConfigurationName)
                .Append(activity.TrackingDisabled ? "(Untracked)" : "")
                .ToString();
        }

        public static string FullyQualifiedName(this IActivityInfo activity)
        {
            return new StringBuilder()
                .Append(activity.Name)
                .Append('_')
                .Append(activity.ConfigurationName)
                .ToString();
        }

        public static bool HasAchievements(this IActivityInfo activity)
        {
            return activity.Achievements.Any();
        }

        public static bool IsTrackable(this IActivityInfo activity)
        {
            // An activity counts only if tracking is enabled and its tool is neither a book nor a
            // material.
            return !activity.TrackingDisabled
                   && activity.ToolType != ActivityToolType.Book
                   && activity.ToolType != ActivityToolType.Material;
        }

        public static int GetIndex(this IActivityInfo activityInfo)
        {
            // Returns the position in the owning session's list, or -1 if the activity is absent.
            // Session must already be set, which SessionInfo.Add does.
            return activityInfo.Session.Activities.IndexOf(activityInfo);
        }
    }
}
