/*
 * Wraps a single static Amplitude client. InitAnalytics moves a three-step state from
 * NotInitialized through Pending to Initialized: it configures the client, sends app and build
 * details as user properties, then replays any events queued while Pending. LogEvent sends, queues
 * or discards an event depending on that state. The user-property setters and SetUserID call the
 * client directly and do nothing while it is still null. IsGDPRCountry is a standalone check on a
 * country code and an EU flag.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace TalreLin.Analytics
{
    public class AnalyticsHelper
    {
        private enum InitializationState
        {
            NotInitialized,
            Pending,
            Initialized
        }

        private static Amplitude amplitude;

        public static Amplitude API => amplitude;

        private static string amplitudeAPIKey;
        public static string AppName => appName;
        private static string appName;

        /// <summary>
        /// Application.genuine is read once per process and reused by later
        /// SetDefaultUserProperties calls.
        /// </summary>
        private static bool isGenuineCached;
        private static bool genuine;

        /// <summary>
        /// Events logged while Pending, stored as name plus properties; a null dictionary marks an
        /// event logged without properties.
        /// </summary>
        private static List<KeyValuePair<string, Dictionary<string, object>>> pendingEvents = new List<KeyValuePair<string, Dictionary<string, object>>>();
        private static InitializationState initializationState = InitializationState.NotInitialized;

        public static void InitAnalytics(string apiKey, string appName)
        {
            // appName is stored even when the following call is ignored because initialization has
            // already started.
            AnalyticsHelper.appName = appName;
            InitAnalytics(apiKey);
        }

        public static void SetDefaultUserProperties()
        {
            if (!isGenuineCached)
            {
                genuine = Application.genuine;
                isGenuineCached = true;
            }

            SetUserProperty("app_name", appName);
            SetUserProperty("app_version", Application.version);
            SetUserProperty("app_identifier", Application.identifier);
            SetUserProperty("app_installer_name", Application.installerName);
            SetUserProperty("app_install_mode", Application.installMode.ToString());
            SetUserProperty("app_genuine", genuine);
            SetUserProperty("app_bundle_id", AppInfoUtility.GetBundleId());
            SetUserProperty("app_full_version", AppInfoUtility.GetFullVersion());
            SetUserProperty("app_is_debug_build", Debug.isDebugBuild);
        }

        public static void SetUserProperty(string propertyName, string value)
        {
            API?.setUserProperty(propertyName, value);
        }

        public static void SetUserProperty(string propertyName, int value)
        {
            API?.setUserProperty(propertyName, value);
        }

        public static void SetUserProperty(string propertyName, bool value)
        {
            API?.setUserProperty(propertyName, value);
        }

        public static void SetUserProperties(IDictionary<string, object> properties)
        {
            API?.setUserProperties(properties);
        }

        public static void SetUserID(string userID)
        {
            API?.setUserId(userID);
        }

        public static void LogEvent(string evt)
        {
            // In NotInitialized no case matches, so the event is discarded rather than queued.
            switch (initializationState)
            {
                case InitializationState.Initialized:
                    API?.logEvent(evt);
                    break;
                case InitializationState.Pending:
                    pendingEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(evt, null));
                    break;
            }
        }
        
        public static void LogEvent(string evt, Dictionary<string, object> properties)
        {
            switch (initializationState)
            {
                case InitializationState.Initialized:
                    API?.logEvent(evt, properties);
                    break;
                case InitializationState.Pending:
                    pendingEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(evt, properties));
                    break;
            }
        }

        /// <summary>
        /// Pending lasts only from the state change until ContinueInit sets Initialized within this
        /// same call, so events are queued only if they are logged during that span.
        /// </summary>
        public static void InitAnalytics(string apiKey)
        {
            if (initializationState == InitializationState.NotInitialized)
            {
                amplitudeAPIKey = apiKey;
                initializationState = InitializationState.Pending;
                ContinueInit();
            }
        }

        private static void GetGeolocationInformations(Action<GeolocationInformation> onComplete)
        {
            // Each emitted value goes to onComplete; an error is only logged with a prefix, and
            // onComplete is not called.
            GeolocationUtility.GetGeolocationInformations().Subscribe(informations => { onComplete?.Invoke(informations); },
                ex => Debug.LogException(new Exception("in AnalyticsHelper: " + ex))
            );
        }

        private static void ContinueInit()
        {
            amplitude = Amplitude.Instance;

            amplitude.logging = Debug.isDebugBuild;
            amplitude.enableCoppaControl();
            amplitude.init(amplitudeAPIKey);

            // Default user properties are set after init and before the queued events are
            // replayed, so they are applied ahead of those events.
            SetDefaultUserProperties();
            
            initializationState = InitializationState.Initialized;

            Debug.Log("Analytics initialization completed");

            // The state is already Initialized here, so any LogEvent call from now on is sent to
            // the client directly instead of being added to the list.
            ResolvePendingEvents();
        }

        public static void Unregister()
        {
            // In the editor user properties are left untouched; elsewhere they are cleared on the
            // client if one exists.
            if (Application.isEditor)
            {
                return;
            }
            amplitude?.clearUserProperties();
        }

        /// <summary>
        /// Returns true if isEU is set or the code is NO, IS, LI or GB. For example ("GB", false)
        /// gives true and ("US", false) gives false. Codes are compared exactly, so lowercase "gb"
        /// gives false.
        /// </summary>
        public static bool IsGDPRCountry(string countryCode, bool isEU)
        {
            var usInfluencedCountry = countryCode == "NO" || countryCode == "IS" || countryCode == "LI";
            var otherCountry = countryCode == "GB"; // Manage bad geoip providers
            return isEU || usInfluencedCountry || otherCountry;
        }

        private static void ResolvePendingEvents()
        {
            foreach (var ev in pendingEvents)
            {
                // A null value is replayed through the single-argument overload, so LogEvent(evt,
                // null) is replayed the same way as LogEvent(evt).
                if (ev.Value == null)
                {
                    API?.logEvent(ev.Key);
                }
                else
                {
                    API?.logEvent(ev.Key, ev.Value);
                }
            }
            
            pendingEvents.Clear();
        }
    }
}
