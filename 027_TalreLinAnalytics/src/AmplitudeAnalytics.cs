/*
 * Adapts the IAnalytics contract to AnalyticsHelper by forwarding every call unchanged to its
 * static members, so all instances share one Amplitude client and one initialization state.
 */
using System.Collections.Generic;

namespace TalreLin.Analytics
{
    public class AmplitudeAnalytics : IAnalytics
    {
        /// <summary>
        /// Only the first Initialize across all instances takes effect, because AnalyticsHelper
        /// ignores InitAnalytics once its state has left NotInitialized.
        /// </summary>
        public void Initialize(string apiKey)
        {
            AnalyticsHelper.InitAnalytics(apiKey);
        }

        public void Initialize(string apiKey, string appName)
        {
            AnalyticsHelper.InitAnalytics(apiKey, appName);
        }

        public void LogEvent(string eventName)
        {
            AnalyticsHelper.LogEvent(eventName);
        }

        /// <summary>
        /// Events logged before any Initialize are discarded by AnalyticsHelper, not queued.
        /// </summary>
        public void LogEvent(string eventName, Dictionary<string, object> properties)
        {
            AnalyticsHelper.LogEvent(eventName, properties);
        }

        /// <summary>
        /// Property setters do nothing until initialization has created the client.
        /// </summary>
        public void SetUserProperty(string propertyName, string value)
        {
            AnalyticsHelper.SetUserProperty(propertyName, value);
        }

        public void SetUserProperty(string propertyName, int value)
        {
            AnalyticsHelper.SetUserProperty(propertyName, value);
        }

        public void SetUserProperty(string propertyName, bool value)
        {
            AnalyticsHelper.SetUserProperty(propertyName, value);
        }

        public void SetUserProperties(IDictionary<string, object> properties)
        {
            AnalyticsHelper.SetUserProperties(properties);
        }

        public void SetUserID(string userID)
        {
            AnalyticsHelper.SetUserID(userID);
        }
    }
}
