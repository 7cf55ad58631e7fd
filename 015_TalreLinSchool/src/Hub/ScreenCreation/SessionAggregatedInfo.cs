/*
 * Summarises one session for the session-list screens. It filters the session's basic activities
 * down to trackable ones and counts how many the given StatusInfo marks complete. From that count
 * it works out whether the session is hidden and whether its advanced part is unlocked. Everything
 * is computed in the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;

namespace TalreLin.School.Hub.ScreenCreation
{
    public class SessionAggregatedInfo
    {
        /// <summary>
        /// AlsoBooks also treats Book activities as trackable, even when IsTrackable returns false
        /// for them.
        /// </summary>
        public enum TrackingMode
        {
            Default,
            AlsoBooks,
        }

        public readonly ISessionInfo sessionInfo;
        public readonly bool isHidden;
        public readonly bool isAdvancedUnlocked;
        private readonly IEnumerable<IActivityInfo> trackableBasicActivity;


        public SessionAggregatedInfo(ISessionInfo sessionInfo, StatusInfo status, ProgressionStatusManager progressionStatusManager, TrackingMode trackingMode = TrackingMode.Default)
        {
            this.sessionInfo = sessionInfo;

            // This is a deferred LINQ query, so each Count or Any below runs the filter over
            // sessionInfo.Activities again.
            trackableBasicActivity = sessionInfo.Activities.Where(a => a.AdvancementType == ActivityAdvancementType.Basic).Where(activity => activity.IsTrackable() || (trackingMode == TrackingMode.AlsoBooks) && (activity.ToolType == ActivityToolType.Book));
            var trackableIntermediateActivity = sessionInfo.Activities.Where(a => a.AdvancementType == ActivityAdvancementType.Intermediate).Where(activity => activity.IsTrackable() || (trackingMode == TrackingMode.AlsoBooks) && (activity.ToolType == ActivityToolType.Book));

            // Each completed trackable basic activity counts as one star.
            int sumOfStars = trackableBasicActivity.Count(status.GetActivityComplete);

            /* A Session is hidden only if it is not a session that doesn't count (Session 0 or Preconfigured session)
                OR It's not unlocked with a code
                OR it has no progression */
            isHidden = sumOfStars == 0
                && (sessionInfo.Theme.Index != 0 || sessionInfo.Index != 0)
                && ! status.WasSessionUnlockedWithDigicode(sessionInfo)
                //To display locked session because has progression
                && ! trackableBasicActivity.Any(info => progressionStatusManager.HasProgression(info.FullyQualifiedName()));

            // For example, with 3 trackable basic activities, 3 completed unlocks the advanced
            // part and 2 do not. A session with no trackable basic activities is unlocked with 0
            // stars.
            isAdvancedUnlocked = sumOfStars >= trackableBasicActivity.Count();
        }
    }
}
