// Stand-in for the Amplitude Unity SDK client, written for this project from its callers (027 AnalyticsHelper):
// one shared client that, once initialized with an API key, stamps each logged event with the current user id and
// user properties and keeps it in its outbox (the real SDK would upload that outbox to Amplitude's servers).
using System;
using System.Collections.Generic;

public partial class Amplitude
{
    public sealed class Event
    {
        public string EventType;
        public IDictionary<string, object> EventProperties;
        public string UserId;
        public IDictionary<string, object> UserProperties;
        public long Time;
    }

    static Amplitude instance;
    public static Amplitude Instance => instance ??= new Amplitude();

    public bool logging;
    public string ApiKey { get; private set; }
    public bool CoppaControl { get; private set; }
    public string UserId { get; private set; }
    public Dictionary<string, object> UserProperties { get; } = new Dictionary<string, object>();
    /// <summary>Events logged since init, oldest first.</summary>
    public List<Event> Outbox { get; } = new List<Event>();

    public void init(string apiKey)
    {
        ApiKey = apiKey;
    }

    public void enableCoppaControl()
    {
        CoppaControl = true;
    }

    public void setUserId(string userId)
    {
        UserId = userId;
    }

    public void setUserProperty(string property, string value) => UserProperties[property] = value;
    public void setUserProperty(string property, int value) => UserProperties[property] = value;
    public void setUserProperty(string property, bool value) => UserProperties[property] = value;

    public void setUserProperties(IDictionary<string, object> properties)
    {
        foreach (var pair in properties) UserProperties[pair.Key] = pair.Value;
    }

    public void clearUserProperties()
    {
        UserProperties.Clear();
    }

    public void logEvent(string eventType) => logEvent(eventType, null);

    public void logEvent(string eventType, IDictionary<string, object> eventProperties)
    {
        // Without an API key the client has nowhere to send, so the event is dropped.
        if (string.IsNullOrEmpty(ApiKey)) return;
        var properties = eventProperties == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventProperties);
        Outbox.Add(new Event
        {
            EventType = eventType,
            EventProperties = properties,
            UserId = UserId,
            UserProperties = new Dictionary<string, object>(UserProperties),
            Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
        });
        if (logging) Console.WriteLine($"Amplitude: {eventType}");
    }
}
