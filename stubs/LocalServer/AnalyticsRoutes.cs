// Stand-in for Amplitude's HTTP API v2 (POST /2/httpapi), written for this project from its caller
// (011 AmplitudeWebService): takes a JSON batch {api_key, events[]}, keeps it in memory and answers as the API does.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace LocalServer
{
    public sealed partial class Server
    {
        /// <summary>Every accepted analytics batch, oldest first.</summary>
        public List<JObject> AnalyticsBatches { get; } = new List<JObject>();

        partial void AddAnalyticsRoutes()
        {
            Map("POST", "/2/httpapi", request =>
            {
                JObject batch;
                try { batch = JObject.Parse(request.Text); }
                catch (Newtonsoft.Json.JsonException) { return Response.Json(new { code = 400, error = "Invalid JSON request body" }, 400); }
                if (string.IsNullOrEmpty((string)batch["api_key"]))
                    return Response.Json(new { code = 400, error = "Invalid or missing api_key" }, 400);
                if (!(batch["events"] is JArray events) || events.Count == 0)
                    return Response.Json(new { code = 400, error = "Request missing required field", missing_field = "events" }, 400);
                lock (AnalyticsBatches) AnalyticsBatches.Add(batch);
                return Response.Json(new { code = 200, events_ingested = events.Count, payload_size_bytes = request.Body.Length });
            });
        }
    }
}
