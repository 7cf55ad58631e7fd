/*
 * Implements IAnalytics by writing each call to the Unity console instead of sending anything. The
 * API key is masked, and property dictionaries are flattened into one line through a shared
 * StringBuilder.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace TalreLin.Analytics
{
    public class DebugLogAnalytics : IAnalytics
    {
        /// <summary>
        /// Both dictionary methods reuse this builder and clear it before and after use, so no text
        /// carries over between calls.
        /// </summary>
        private readonly StringBuilder stringBuilder = new StringBuilder();

        public void Initialize(string apiKey)
        {
            Debug.Log("Set API Key : " + MaskApiKey(apiKey));
        }

        public void Initialize(string apiKey, string appName)
        {
            Debug.Log("Set API Key : " + MaskApiKey(apiKey) + "; Set Project Name : " + appName);
        }

        private static string MaskApiKey(string apiKey)
        {
            // A null or empty key is logged as is; any other key is replaced by "***".
            return string.IsNullOrEmpty(apiKey) ? apiKey : "***";
        }

        public void LogEvent(string eventName)
        {
            Debug.Log("Analytics Event: " + eventName);
        }

        public void LogEvent(string eventName, Dictionary<string, object> properties)
        {
            stringBuilder.Clear();
            // Each pair is appended as "[key] = value, "; for {"level": 3} the text becomes
            // "[level] = 3, ".
            foreach (var property in properties)
            {
                stringBuilder.Append($"[{property.Key}] = {property.Value}, ");
            }
            if (properties.Count > 0)
            {
                // Only the final character, the trailing space, is removed, leaving "[level] =
                // 3,". With no properties nothing was appended, so nothing is removed.
                stringBuilder.Remove(stringBuilder.Length - 1, 1);
            }
            Debug.Log($"Analytics Event: {eventName} with properties {stringBuilder}");
            stringBuilder.Clear();
        }

        public void SetUserProperty(string propertyName, string value)
        {
            Debug.Log("User property: " + propertyName + " = " + value);
        }

        public void SetUserProperty(string propertyName, int value)
        {
            Debug.Log($"User property: {propertyName} = {value}");
        }

        public void SetUserProperty(string propertyName, bool value)
        {
            Debug.Log($"User property: {propertyName} = {value}");
        }

        public void SetUserProperties(IDictionary<string, object> properties)
        {
            stringBuilder.Clear();
            foreach (var property in properties)
            {
                stringBuilder.Append($"[{property.Key}] = {property.Value}, ");
            }
            if (properties.Count > 0)
            {
                // Same trimming as in LogEvent: one trailing character is removed only when at
                // least one pair was appended.
                stringBuilder.Remove(stringBuilder.Length - 1, 1);
            }
            Debug.Log($"User properties: {stringBuilder}");
            stringBuilder.Clear();
        }

        public void SetUserID(string userID)
        {
            Debug.Log("Set user ID : " + userID);
        }
    }
}
