/*
 * Declares the analytics contract. AmplitudeAnalytics implements it by forwarding to the
 * Amplitude-backed AnalyticsHelper, and DebugLogAnalytics implements it by writing each call to
 * the Unity log, so callers can swap one for the other.
 */
using System.Collections.Generic;

namespace TalreLin.Analytics
{
    public interface IAnalytics
    {
        void Initialize(string apiKey);

        void Initialize(string apiKey, string appName);

        void LogEvent(string eventName);

        void LogEvent(string eventName, Dictionary<string, object> properties);

        void SetUserProperty(string propertyName, string value);

        void SetUserProperty(string propertyName, int value);

        void SetUserProperty(string propertyName, bool value);

        /// <summary>
        /// A batch method that accepts multiple user properties in a dictionary.
        /// </summary>
        void SetUserProperties(IDictionary<string, object> properties);

        void SetUserID(string userID);
    }
}
