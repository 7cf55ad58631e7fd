// Tests of the app services (parts 003, 011, 021, 026, 027, 031, 032, 033): one per job, then the rules they rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalreLin.Analytics;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace School.Tests
{
    public class ServicesTests : IDisposable
    {
        static readonly string Root = FindRoot();
        readonly string dataPath = Path.Combine(Path.GetTempPath(), "services-" + Guid.NewGuid().ToString("N"));
        readonly List<string> logs = new List<string>();

        public ServicesTests()
        {
            Player.Reset();
            Player.Boot(dataPath, Path.Combine(Root, "027_TalreLinAnalytics/Resources"));
            Application.logMessageReceived += OnLog;
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            Player.Reset();
        }

        void OnLog(string message, string stackTrace, LogType type) => logs.Add(message);

        static string FindRoot()
        {
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "School.csproj"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        [Fact]
        public void AmplitudeAnalytics_SendsEventsWithUserAndBuildPropertiesThroughTheSdk()
        {
            IAnalytics analytics = new AmplitudeAnalytics();
            analytics.LogEvent("Before Init");
            analytics.Initialize("api-key", "School");
            analytics.SetUserID("pupil-1");
            analytics.SetUserProperty("grade", 3);
            analytics.LogEvent("Lesson Started", new Dictionary<string, object> { { "lesson", "fractions" } });

            var sent = Assert.Single(Amplitude.Instance.Outbox);
            Assert.Equal("Lesson Started", sent.EventType);
            Assert.Equal("fractions", sent.EventProperties["lesson"]);
            Assert.Equal("pupil-1", sent.UserId);
            Assert.Equal(3, sent.UserProperties["grade"]);
            Assert.Equal("com.talrelin.school", sent.UserProperties["app_bundle_id"]);
            Assert.Equal("1.0.0.1", sent.UserProperties["app_full_version"]);
        }

        [Fact]
        public void DebugLogAnalytics_WritesEventsAndUserPropertiesToTheLog()
        {
            IAnalytics analytics = new DebugLogAnalytics();
            analytics.Initialize("api-key");
            analytics.LogEvent("Lesson Started", new Dictionary<string, object> { { "lesson", "fractions" }, { "stars", 2 } });
            analytics.SetUserProperties(new Dictionary<string, object> { { "grade", 3 } });

            Assert.Equal(new[]
            {
                "Set API Key : ***",
                "Analytics Event: Lesson Started with properties [lesson] = fractions, [stars] = 2,",
                "User properties: [grade] = 3,",
            }, logs);
        }
    }
}
