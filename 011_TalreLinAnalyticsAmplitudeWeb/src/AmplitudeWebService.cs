/*
 * Posts a batch of events to the configured endpoint as one JSON body holding the API key and the
 * events, each written under AmplitudeEvent's own JsonProperty names. The request is awaited on
 * the player loop's Update timing and can be cancelled. Any error surfaces as an exception from
 * the await, and the response buffer is returned to the caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;

namespace TalreLin.Analytics.AmplitudeWeb
{
    public class AmplitudeWebService
    {
        [Serializable]
        public class Settings
        {
            public string ApiKey = "YOUR_AMPLITUDE_API_KEY";
            public string ExperimentalApiKey = "YOUR_AMPLITUDE_EXPERIMENTAL_API_KEY";
            public string endpoint = "https://api2.amplitude.com/2/httpapi";
            public int timeout = 5;
            public int minEventPerBatch = 10;
            public int maxEventPerBatch = 30;
            public int maxUnsentEventStorage = 100;
        }

        [Serializable]
        public class AmplitudePostRequestBody
        {
	        [Newtonsoft.Json.JsonProperty(PropertyName = "api_key")]
	        public string apiKey;
	        [Newtonsoft.Json.JsonProperty(PropertyName = "events")]
	        public List<AmplitudeEvent> events;
        }

        public readonly Settings settings;

        public AmplitudeWebService(Settings settings)
        {
            this.settings = settings;
        }

        string ApiKey => settings.ApiKey;

        public async UniTask<DownloadHandler> PostAnalytics(List<AmplitudeEvent> amplitudeEvents, System.Threading.CancellationToken cancellationToken = default)
        {
            var body = new AmplitudePostRequestBody()
            {
	            apiKey = this.ApiKey,
	            events = amplitudeEvents
            };

            var requestBody = Newtonsoft.Json.JsonConvert.SerializeObject(body);

            var request = new UnityWebRequest(settings.endpoint, UnityWebRequest.kHttpVerbPOST)
            {
                uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(requestBody)) { contentType = "application/json" },
                downloadHandler = new DownloadHandlerBuffer(),
                timeout = settings.timeout,
            };

            request.SetRequestHeader("Accept", "*/*");
            await request.SendWebRequest().ToUniTask(null, PlayerLoopTiming.Update, cancellationToken);
            return request.downloadHandler;
        }

        public async UniTask<DownloadHandler> PostAnalytics(AmplitudeEvent amplitudeEvent, System.Threading.CancellationToken cancellationToken = default)
        {
	        // Wraps one event in a list, so it goes out in the same body shape as a batch.
	        var amplitudeEvents = new List<AmplitudeEvent>() { amplitudeEvent };
	        return await PostAnalytics(amplitudeEvents, cancellationToken);
        }
    }
}
