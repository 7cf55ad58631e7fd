/*
 * Pairs an activity with a session identifier and caches a tool string that
 * HubLocalizationUtility.GetDefaultActivity derives from the activity's Name when the object is
 * constructed.
 */
using TalreLin.School.Core.Curriculum;

namespace TalreLin.School.Hub.ScreenCreation
{
    public class ActivityViewInfo
    {
        public readonly IActivityInfo activity;
        public readonly string tool;
        public readonly string sessionID;

        public ActivityViewInfo(IActivityInfo activity, string sessionID)
        {
            this.activity = activity;
            this.sessionID = sessionID;
            this.tool = HubLocalizationUtility.GetDefaultActivity(activity.Name);
        }
    }
}
