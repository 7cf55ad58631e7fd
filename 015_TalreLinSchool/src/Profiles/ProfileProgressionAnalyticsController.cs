/*
 * Mirrors the player's star count and completed-activity count into analytics user properties. It
 * does this once at initialization and again on each StatusManager star-change event, and it
 * unsubscribes on disposal.
 */
using TalreLin.Analytics;
using TalreLin.School.Core.Progression;
using Zenject;

namespace TalreLin.School.Profiles
{
    public class ProfileProgressionAnalyticsController : IInitializable, System.IDisposable
    {
        [Inject] private readonly IAnalytics analytics;
        [Inject] private readonly StatusManager statusManager;

        public void Initialize()
        {
            // The current values are pushed first, so the properties are set even if no change
            // event ever fires.
            SetStatusInfoUserProperties(statusManager.Status);
            statusManager.onStarsChanged += SetStatusInfoUserProperties;
        }

        private void SetStatusInfoUserProperties(StatusInfo statusinfo)
        {
            // Both properties are sent on every call, even when only the star count changed.
            analytics.SetUserProperty("star_amount", statusinfo.ActivityStarCount);
            analytics.SetUserProperty("activity_complete_amount", statusinfo.ActivityCompleteCount);
        }

        public void Dispose()
        {
            statusManager.onStarsChanged -= SetStatusInfoUserProperties;
        }
    }
}
