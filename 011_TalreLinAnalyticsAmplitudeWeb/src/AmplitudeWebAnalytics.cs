/*
 * Queues analytics events in memory, sends them in batches to the web service, and saves the queue
 * so that unsent events survive a restart. Initialize fills device and app properties, reloads
 * stored events oldest first and tries a send. Each LogEvent then snapshots the current user state
 * into a new event, sends once enough calls have built up, and saves the queue. One send runs at a
 * time, and a batch leaves the queue only after its post succeeds, so failed events are retried on
 * the next send.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Cysharp.Threading.Tasks;
using TalreLin.Analytics.AmplitudeWeb;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TalreLin.Analytics.AmplitudeWeb
{
    public class AmplitudeWebAnalytics : IAnalytics, IDisposable
    {
        private readonly AmplitudeWebUnsentEventStorer unsentEventStorer;
        private readonly AmplitudeWebService webService;
        private readonly AmplitudeUserState userState;

        private readonly AmplitudeWebService.Settings settings;
        private readonly CappedQueue<AmplitudeEvent> events;

        private bool isFirstRequestDone;
        private const int firstRequestEventBatchSize = 5;
        /// <summary>
        /// Counts LogEvent calls since the last triggered send, not the events in the queue.
        /// </summary>
        private int requestCount;
        private bool isSending;

        /// <summary>
        /// Static, so Application.genuine is read at most once per process and shared by every
        /// instance.
        /// </summary>
        static bool genuine;
        static bool isGenuineCached;

        public AmplitudeWebAnalytics(AmplitudeWebUnsentEventStorer unsentEventStorer, AmplitudeWebService webService)
        {
	        this.unsentEventStorer = unsentEventStorer;
            this.webService = webService;
            settings = webService.settings;
            events = new CappedQueue<AmplitudeEvent>(settings.maxUnsentEventStorage);

            userState = new AmplitudeUserState()
            {
                GeneralUserProperties = new AmplitudeGeneralUserProperties(),
                CustomUserProperties = new Dictionary<string, object>()
            };
        }

        public void Initialize(string apiKey)
        {
            Initialize(apiKey, string.Empty);
        }

        public void Initialize(string apiKey, string appName)
        {
            SetSDKUserProperties();
            SetDefaultUserProperties(appName);
            
            // Ordering by Time puts restored events oldest first, so they are sent before anything
            // logged in this session.
            events.AddRange(unsentEventStorer.GetUnsentEvents().OrderBy(t => t.Time));

            SendAnalytics().Forget();
        }

        void SetDefaultUserProperties(string appName)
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

        void SetSDKUserProperties()
        {
	        // Uses the platform's unique identifier for this device.
	        userState.GeneralUserProperties.deviceId = SystemInfo.deviceUniqueIdentifier;
	        userState.GeneralUserProperties.platform = Application.platform.ToString();
	        userState.GeneralUserProperties.osName = SystemInfo.operatingSystem;
	        userState.GeneralUserProperties.country = RegionInfo.CurrentRegion.NativeName;
	        userState.GeneralUserProperties.language = Application.systemLanguage.ToString();
	        userState.GeneralUserProperties.deviceModel = SystemInfo.deviceModel;
        }

        public void LogEvent(string eventName)
        {
	        LogEventAsync(eventName, new Dictionary<string, object>()).Forget();
        }
        
        public void LogEvent(string eventName, Dictionary<string, object> properties)
        {
	        LogEventAsync(eventName, properties).Forget();
        }

        async UniTaskVoid LogEventAsync(string eventName, Dictionary<string, object> properties, System.Threading.CancellationToken cancellationToken = default)
        {
            // With the default minEventPerBatch of 10, the first send fires on the 5th call and
            // each later one on every 10th call after that, since requestCount is reset when a
            // send fires. If minEventPerBatch is below 5, the first send fires earlier.
            requestCount++;
            
            events.Enqueue(new AmplitudeEvent(eventName, properties, userState));

            // If first request is less than the batch size, the ratio of sent data to "open" event might grow. 
            if ((!isFirstRequestDone && requestCount >= firstRequestEventBatchSize) || requestCount >= settings.minEventPerBatch)
            {
                isFirstRequestDone = true;
                requestCount = 0;
                await SendAnalytics(cancellationToken);
            }

            // Runs after any send has finished, so the saved queue no longer holds a batch just
            // sent; it also runs on calls that did not send.
            unsentEventStorer.Save(events);
        }

        async UniTask SendAnalytics(System.Threading.CancellationToken cancellationToken = default)
        {
            // The isSending flag skips a send while another is awaiting its post, so the same
            // batch is never posted twice at once.
            if (events.Count == 0 || isSending) 
	            return;
            isSending = true;
            
            // Copies at most maxEventPerBatch events from the front; events logged while the post
            // is awaited are not in this batch.
            var eventBatch = events.Take(settings.maxEventPerBatch).ToList();
            
            try
            {
	            await webService.PostAnalytics(eventBatch, cancellationToken);
                // Runs only when the post did not throw, so on any error the batch stays queued
                // for the next send.
                events.Dequeue(eventBatch.Count);
            }
            catch (UnityWebRequestException exception)
            {
                // UniTask throws UnityWebRequestException when the request ends in a connection or
                // HTTP error; its response code is logged here.
                Debug.Log($"{GetType().Name} batch of {eventBatch.Count} not sent, Error={exception.ResponseCode} : {exception.Message}");
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                // Failed to send events.
            }
            finally
            {
                // Cleared in finally so that a failed send does not block later sends.
                isSending = false;
            }
        }
        
        /// <summary>
        /// Each overload overwrites any earlier value under the same name; events already logged
        /// keep their own copy.
        /// </summary>
        public void SetUserProperty(string propertyName, string value)
        {
	        userState.CustomUserProperties[propertyName] = value;
        }
        public void SetUserProperty(string propertyName, int value)
        {
	        userState.CustomUserProperties[propertyName] = value;
        }
        public void SetUserProperty(string propertyName, bool value)
        {
	        userState.CustomUserProperties[propertyName] = value;
        }
        public void SetUserProperties(IDictionary<string, object> properties)
        {
            foreach (var pair in properties)
            {
                userState.CustomUserProperties[pair.Key] = pair.Value;
            }
        }
        public void SetUserID(string userID)
        {
	        userState.GeneralUserProperties.userId = userID;
        }

        public void Dispose()
        {
	        // Saves the queue as it stands, including a batch whose post is still in flight.
	        unsentEventStorer.Save(events);
        }
    }
}
