/*
 * Tests the whole host started through App.Start on the test's data folder. The cases cover the
 * boot with its log file and analytics queue, the project-wide spinner, a scene transition, and
 * login, analytics upload and a diagnostics report against a LocalServer. Each test runs five
 * frames after start so the project context and the first scene are ready before it resolves
 * services from the app's container. The network test rewrites every shipped endpoint to the local
 * server's address, then stops the server and expects login to be refused.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using School.Host;
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Login.Controllers;
using TalreLin.Analytics;
using TalreLin.Analytics.AmplitudeWeb;
using TalreLin.Diagnostics.Reports;
using TalreLin.School.Core;
using TalreLin.School.Core.Configs;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Demo;
using TalreLin.School.Localization.Bridge;
using TalreLin.Transitions;
using TalreLin.Views.Spinners;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using VALROVIA.LoginAccess;
using VALROVIA.Persistence;
using Xunit;
using Zenject;

namespace School.Tests
{
    public class HostTests : EngineTest
    {
        [Fact]
        public void HostBootsTheProjectContextAndTheFirstScene()
        {
            var logs = new List<string>();
            var errors = new List<string>();
            // Errors and exceptions go to their own list, so the test can require none of them
            // while still searching the ordinary lines.
            Application.LogCallback onLog = (message, _, type) => (type == LogType.Error || type == LogType.Exception ? errors : logs).Add(message);
            Application.logMessageReceived += onLog;
            var app = App.Start(DataPath);
            // RunFrames returns how many frames it ran, and all five must have run.
            Assert.Equal(5, Player.RunFrames(5));
            Application.logMessageReceived -= onLog;

            Assert.Empty(errors);
            Assert.Contains(logs, line => line.StartsWith("Host: project context ready"));
            Assert.Contains("===> Start Application", logs);
            // The app's container must be the one that ProjectContext.Instance hands out, which is
            // where later scenes resolve from.
            Assert.Same(app.Context.Container, ProjectContext.Instance.Container);
            Assert.Equal("en-US", app.Context.Container.Resolve<VALROVIA.Glocalization.LocaleManager>().CurrentLocaleUI.CultureName);
            Assert.NotNull(app.Context.Container.Resolve<TalreLin.AccountServices.Login.LoginAccessControllerMultiplexer>());
            Assert.Equal(App.FirstScene, SceneManager.GetActiveScene().name);
            // AppInstaller's services, and the pedagogy settings that every activity injects.
            foreach (var type in new[] { typeof(ConfigManager), typeof(ConfigBypasser), typeof(SessionCodeManager), typeof(PedagogyManager), typeof(DemoManager), typeof(ProductLocalizationLoader), typeof(TalreLin.School.Core.Valuables.Scripts.ValueableBk), typeof(TalreLin.School.Core.Tools.Pipes.PipeVlbBk) })
                app.Context.Container.Resolve(type);
            // Each Resolve above throws if its binding is missing. The two checks here read values
            // from the shipped configuration and pedagogy settings.
            Assert.True(app.Context.Container.Resolve<ConfigManager>().IsPresent("Customer_Quiz_1"));
            Assert.Equal(20, app.Context.Container.Resolve<PedagogyManager.Settings>().pipeStartInputToolThreshold);
            // The run's log file, and the analytics event of the start kept in the app's queue (nothing listens).
            Assert.Contains("Log: Host: project context ready", File.ReadAllText(Path.Combine(DataPath, "School", "debugger.log")));
            // Nothing receives analytics here, so the launch event stays in the unsent queue that
            // the app's storage keeps under the storer's key.
            var queue = app.Context.Container.Resolve<IFullDataStorage>().Get<AmplitudeWebUnsentEventStorer.State>(AmplitudeWebUnsentEventStorer.StorageKey);
            Assert.Contains(queue.unsentEvents, e => e.eventType == "Calculate Launch Time");
        }

        [Fact]
        public void TheProjectSpinnerOutlivesTheFirstSceneStartsHiddenAndShowsAroundATask()
        {
            var app = App.Start(DataPath);
            Player.RunFrames(5);
            var spinner = app.Context.Container.Resolve<SpinnerView>();
            // A Unity object's truth test checks that it exists; group stays null if the spinner
            // does not.
            var group = spinner ? spinner.GetComponent<CanvasGroup>() : null;
            // Parented under the project context rather than under a scene object.
            Assert.True(spinner && spinner.transform.parent == app.Context.transform);
            Assert.Equal((false, 0f), (spinner.Visible, group.alpha));

            var task = new object();
            spinner.SetVisible(true, task);
            // Sixty frames let the fade finish in either direction.
            Player.RunFrames(60);
            Assert.Equal((true, 1f), (spinner.Visible, group.alpha));
            spinner.SetVisible(false, task);
            Player.RunFrames(60);
            Assert.Equal((false, 0f), (spinner.Visible, group.alpha));
        }

        [Fact]
        public void ASceneTransitionCoversTheScreenWhileItsSceneLoads()
        {
            var app = App.Start(DataPath);
            Player.RunFrames(5);
            var covered = false;
            // SyncFrames.Run drives frames until the transition's task finishes. The check runs
            // inside the callback, after the load but before the transition ends, while the cover
            // should still be up.
            SyncFrames.Run(app.Context.Container.Resolve<ITransitioner>().Transition(async _ =>
            {
                await new TalreLin.Commands.LoadSceneCommand("ScNext", new LoadSceneParameters(LoadSceneMode.Single)).Execute();
                // The Panel view under the ViewTransitioner is the cover. It must be both visible
                // and active in the hierarchy.
                var cover = Object.FindObjectOfType<ViewTransitioner>().transform.Find("Panel").GetComponent<valrovia.ViewSystem.View>();
                covered = cover.Visible && cover.gameObject.activeInHierarchy;
            }));
            Assert.True(covered);
            Assert.Equal("ScNext", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void WithTheLocalServerUpTheLoginQueuedAnalyticsAndAReportArriveAndDownTheLoginRefuses()
        {
            var app = App.Start(DataPath);
            Player.RunFrames(5);
            var container = app.Context.Container;
            var login = container.Resolve<LoginAccessControllerMultiplexer>();
            container.Resolve<IUserTypeManager>().UserType = UserType.Student;
            var server = LocalServer.Server.Start();
            // The shipped settings name 127.0.0.1:8765; this test's server listens on another port.
            string Local(string shipped) => shipped.Replace("http://127.0.0.1:8765/", server.BaseUri.ToString());
            // Each endpoint is rewritten in place on the settings object its service already
            // holds, so the service's next request goes to the local server.
            var ping = container.Resolve<TalreLin.AccountServices.Backend.ConnectionChecker.Settings>();
            ping.endpoint = Local(ping.endpoint);
            var analytics = container.Resolve<AmplitudeWebService>().settings;
            analytics.endpoint = Local(analytics.endpoint);
            var reporter = container.Resolve<DiagnosticsReporter>();
            // The reporter keeps its settings in a private field, so they are reached through
            // reflection.
            var report = (DiagnosticsReporter.Settings)typeof(DiagnosticsReporter).GetField("settings", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(reporter);
            report.endPoint = Local(report.endPoint);

            // With the user type set to student above, the login through the local server must
            // return the id "student".
            Assert.Equal("student", SyncFrames.Run(login.Login()).Id);
            for (var i = 0; i < 5; i++) container.Resolve<IAnalytics>().LogEvent("Tap");
            // The upload happens in the background. The loop runs up to 1000 frames, with 2 ms
            // sleeps so the HTTP exchange can progress, and stops as soon as one batch has
            // arrived.
            for (var i = 0; i < 1000 && server.AnalyticsBatches.Count == 0; i++) { Player.Frame(); System.Threading.Thread.Sleep(2); }
            // Exactly one batch must arrive, and it must include the launch event that had been
            // queued since start.
            Assert.Contains(Assert.Single(server.AnalyticsBatches)["events"], e => (string)e["event_type"] == "Calculate Launch Time");
            SyncFrames.Run(reporter.Report("it froze"));
            // The report's file is a zip archive that must include the run's log file.
            using (var zip = new System.IO.Compression.ZipArchive(new MemoryStream(Assert.Single(server.Reports).File)))
                Assert.Contains(zip.Entries, e => e.FullName == "debugger.log");

            server.Dispose();
            // With the server gone, the connection ping fails and login throws before any account
            // call.
            var refused = Assert.Throws<LoginAccessException>(() => SyncFrames.Run(login.Login()));
            Assert.Equal($"Ping to {server.BaseUri} failed: No internet connection", refused.Message);
        }
    }
}
