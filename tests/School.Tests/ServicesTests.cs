// Tests of the app services (parts 003, 011, 021, 026, 027, 031, 032, 033): one per job, then the rules they rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.Accessibility;
using TalreLin.Analytics;
using TalreLin.Analytics.AmplitudeWeb;
using TalreLin.ApplicationEvents;
using TalreLin.Diagnostics.Logs.Zenject;
using TalreLin.Diagnostics.Reports;
using TalreLin.Transitions;
using TalreLin.Zenject.SceneContextHierarchy;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using VALROVIA.Persistence;
using Xunit;
using Zenject;

namespace School.Tests
{
    /// <summary>
    /// Tests run under the analytics resource folder, and every log message of a test is collected
    /// in logs.
    /// </summary>
    public class ServicesTests : EngineTest
    {
        /// <summary>
        /// Messages are kept in arrival order, and the debug analytics test compares them line for
        /// line.
        /// </summary>
        readonly List<string> logs = new List<string>();

        public ServicesTests() : base(RepoPath("027_TalreLinAnalytics/Resources"))
        {
            // The handler is subscribed per instance and removed in Dispose, so one test's handler
            // never collects another test's messages.
            Application.logMessageReceived += OnLog;
        }

        public override void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            base.Dispose();
        }

        void OnLog(string message, string stackTrace, LogType type) => logs.Add(message);

        /// <summary>A scene context on the active scene, installed by install.</summary>
        static DiContainer Context(Action<DiContainer> install)
        {
            // ExtraBindingsInstallMethod is static, so each call replaces the previous one; the
            // accessibility test clears it before creating its own context.
            SceneContext.ExtraBindingsInstallMethod = install;
            return SceneContext.Create(SceneManager.GetActiveScene()).Container;
        }

        /// <summary>
        /// Both Run overloads block until the task ends, through SyncFrames.
        /// </summary>
        static T Run<T>(UniTask<T> task) => SyncFrames.Run(task);

        static void Run(UniTask task) => SyncFrames.Run(task);

        [Fact]
        public void AmplitudeAnalytics_SendsEventsWithUserAndBuildPropertiesThroughTheSdk()
        {
            IAnalytics analytics = new AmplitudeAnalytics();
            // This event is logged before Initialize, and the single outbox entry checked below
            // shows that it was not sent.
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
            // The bundle id and the full version are added to the user properties next to the ones
            // the test set.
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

            // The lines must match exactly: the API key shows masked, and each property ends with
            // a comma, the last one included.
            Assert.Equal(new[]
            {
                "Set API Key : ***",
                "Analytics Event: Lesson Started with properties [lesson] = fractions, [stars] = 2,",
                "User properties: [grade] = 3,",
            }, logs);
        }

        /// <summary>Bound as 001 AnalyticsInstaller binds the web path.</summary>
        static void AmplitudeWeb(DiContainer container, string endpoint)
        {
            // The web service gets the test's key and endpoint; the storer keeps unsent events in
            // the bound IFullDataStorage.
            container.Bind<AmplitudeWebService>().AsSingle().WithArguments(new AmplitudeWebService.Settings { ApiKey = "key", endpoint = endpoint });
            container.BindInterfacesAndSelfTo<AmplitudeWebUnsentEventStorer>().AsSingle();
            container.BindInterfacesTo<AmplitudeWebAnalytics>().AsSingle();
        }

        [Fact]
        public void AmplitudeWebAnalytics_PostsBatchesAndKeepsUnsentEventsInStorage()
        {
            var storage = new MemoryDataStorage();
            // The server is not in a using, because the test stops it halfway through to cut the
            // connection.
            var server = LocalServer.Server.Start();
            var container = Context(c =>
            {
                c.Bind<IFullDataStorage>().FromInstance(storage);
                AmplitudeWeb(c, server.BaseUri + "2/httpapi");
            });
            // One frame lets the context finish starting before IAnalytics is resolved.
            Player.Frame();
            var analytics = container.Resolve<IAnalytics>();
            analytics.Initialize("key", "School");
            analytics.SetUserID("pupil-1");
            for (var i = 0; i < 5; i++) analytics.LogEvent("Answer", new Dictionary<string, object> { { "index", i } });
            // Until the server has the batch and the client, answered, has saved its emptied queue.
            Func<int> saved = () => storage.Get<AmplitudeWebUnsentEventStorer.State>(AmplitudeWebUnsentEventStorer.StorageKey).unsentEvents.Count;
            // The loop is capped at 1000 frames, and the 2 ms sleep gives the HTTP exchange real
            // time between frames.
            for (var i = 0; i < 1000 && (server.AnalyticsBatches.Count == 0 || saved() > 0); i++) { Player.Frame(); Thread.Sleep(2); }

            var batch = Assert.Single(server.AnalyticsBatches);
            Assert.Equal("key", (string)batch["api_key"]);
            // All five events went out in one batch, in logging order from 0 to 4.
            Assert.Equal(Enumerable.Range(0, 5), batch["events"].Select(e => (int)e["event_properties"]["index"]));
            Assert.Equal("pupil-1", (string)batch["events"][0]["user_id"]);
            Assert.Equal("School", (string)batch["events"][0]["user_properties"]["app_name"]);

            // With the server gone, the next three events cannot be delivered.
            server.Dispose();
            for (var i = 0; i < 3; i++) analytics.LogEvent("Offline");
            // Thirty frames give the client time to try sending and to save what remains.
            Player.RunFrames(30);
            var stored = storage.Get<AmplitudeWebUnsentEventStorer.State>(AmplitudeWebUnsentEventStorer.StorageKey);
            Assert.Equal(new[] { "Offline", "Offline", "Offline" }, stored.unsentEvents.Select(e => e.eventType));
            // GetUnsentEvents reads the same stored events back.
            Assert.Equal("Offline", container.Resolve<AmplitudeWebUnsentEventStorer>().GetUnsentEvents().First().EventType);
        }

        [Fact]
        public void UnsentEventPropertiesReadBackWithTheirTypes()
        {
            // A semicolon inside the value must survive the encoding as part of the value.
            var line = AmplitudeEventConversion.CreateAmplitudePropertyString(new KeyValuePair<string, object>("note", "a;b"));
            Assert.Equal("a;b", AmplitudeEventConversion.CreateAmplitudePropertyKeyValuePair(line).Value);
            line = AmplitudeEventConversion.CreateAmplitudePropertyString(new KeyValuePair<string, object>("ratio", 0.5f));
            // The value has to come back equal to the float 0.5f, not just as its text.
            Assert.Equal(0.5f, AmplitudeEventConversion.CreateAmplitudePropertyKeyValuePair(line).Value);
        }

        [Fact]
        public void DiagnosticsReport_PostsTheZippedFolderWithMetadata()
        {
            using var server = LocalServer.Server.Start();
            // Two files go under the data folder: a log in its logs subfolder and Unity.log at its
            // top level.
            Directory.CreateDirectory(Path.Combine(DataPath, "data", "logs"));
            File.WriteAllText(Path.Combine(DataPath, "data", "logs", "debugger.log"), "a log");
            File.WriteAllText(Path.Combine(DataPath, "data", "Unity.log"), "engine log");
            var container = Context(c =>
            {
                // These settings are bound for DiagnosticsReporter only, since the builder has
                // settings of its own.
                c.BindInstance(new DiagnosticsReporter.Settings { endPoint = server.BaseUri + "diagnostics" }).WhenInjectedInto<DiagnosticsReporter>();
                c.BindInstance(new DiagnosticsFolderReportBuilder.Settings { sourceFolder = "data" });
                c.BindInterfacesAndSelfTo<DiagnosticsReporter>().AsSingle();
                c.BindInterfacesAndSelfTo<DiagnosticsFolderReportBuilder>().AsSingle();
            });

            Run(container.Resolve<IDiagnosticsReporter>().Report("it froze"));

            var report = Assert.Single(server.Reports);
            Assert.Equal("it froze", report.Fields["message"]);
            Assert.Equal("1.0.0.1", report.Fields["version"]);
            Assert.Equal("com.talrelin.school", report.Fields["bundleId"]);
            Assert.Equal("DiagnosticsReport.zip", report.FileName);
            using var zip = new ZipArchive(new MemoryStream(report.File));
            // Only logs/debugger.log is in the zip, so Unity.log at the top of data is left out;
            // backslashes are turned into slashes for the comparison.
            Assert.Equal(new[] { "logs/debugger.log" }, zip.Entries.Select(e => e.FullName.Replace('\\', '/')));
            // No zip file is left behind in the data path.
            Assert.False(File.Exists(Path.Combine(DataPath, "DiagnosticsReport.zip")));
        }

        [Fact]
        public void DiagnosticsReport_RefusedByTheServerThrowsWithItsStatus()
        {
            using var server = LocalServer.Server.Start();
            // The local server has no report handler at this path, and the test expects a 404.
            var reporter = new DiagnosticsReporter(new DiagnosticsReporter.Settings { endPoint = server.BaseUri + "elsewhere" },
                new DiagnosticsFolderReportBuilder(new DiagnosticsFolderReportBuilder.Settings { sourceFolder = "data" }));
            var error = Assert.ThrowsAny<DiagnosticsReporterException>(() => Run(reporter.Report("x")));
            // A server refusal comes back as a plain reporter exception carrying the status, not
            // as a network failure.
            Assert.IsNotType<DiagnosticsReporterNetworkException>(error);
            Assert.Equal(404, error.StatusCode);
        }

        [Fact]
        public void FileLoggerInstaller_CapturesUnityLogsInTheFile()
        {
            var path = Path.Combine(DataPath, "School", "debugger.log");
            var container = Context(c => FileLoggerInstaller.Install(c, new TalreLin.Diagnostics.Logs.FileLogger.Settings { filePath = path }));
            // The message is logged before any frame runs, and it must still be in the file after
            // two frames.
            Debug.Log("before the first frame");
            Player.RunFrames(2);
            Assert.Contains("Log: before the first frame", File.ReadAllText(path));
            Assert.IsType<ApplicationLogger>(container.Resolve<TalreLin.Diagnostics.Logs.IApplicationLogger>());
        }

        class Handler : IApplicationSleepHandler, IApplicationResumeHandler
        {
            public readonly List<string> Calls = new List<string>();
            public void OnApplicationSleep() => Calls.Add("sleep");
            /// <summary>
            /// Resume counts as on time from 40 ms of inactivity onwards; the test sleeps 50 ms.
            /// </summary>
            public void OnApplicationResume(TimeSpan inactivity) => Calls.Add(inactivity >= TimeSpan.FromMilliseconds(40) ? "resume" : "resume too soon");
        }

        [Fact]
        public void ApplicationEventManager_CallsSleepOnceAndResumeWithTheInactivity()
        {
            var handler = new Handler();
            Context(c =>
            {
                // UniRx's main thread dispatcher is set up inside the context's bindings, before
                // the event manager is made.
                UniRx.MainThreadDispatcher.Initialize();
                c.Bind<IApplicationEventHandler>().FromInstance(handler);
                c.BindInterfacesAndSelfTo<ApplicationEventManager>().AsSingle();
            });
            Player.Frame();
            // Pausing and losing focus together must produce one sleep call, and regaining both
            // must produce one resume call whose inactivity is at least the 50 ms slept.
            Player.Pause(true);
            Player.Focus(false);
            Thread.Sleep(50);
            Player.Focus(true);
            Player.Pause(false);
            Assert.Equal(new[] { "sleep", "resume" }, handler.Calls);
        }

        [Fact]
        public void SceneTransitioner_CoversTheScreenAroundTheTask()
        {
            var prefab = new GameObject("Transition");
            var animator = prefab.AddComponent<Animator>();
            // The animator is set on the prefab, with the intro trigger named in and the outro
            // trigger named out.
            var mono = Serialized(Serialized(Serialized(prefab.AddComponent<AnimatorTransitioner>(), "animator", animator), "introTrigger", "in"), "outroTrigger", "out");
            var container = Context(c =>
            {
                c.BindInstance(new SceneTransitioner.Settings { prefab = mono });
                c.BindInterfacesTo<SceneTransitioner>().AsTransient();
            });
            var covered = false;
            Run(container.Resolve<ITransitioner>().Transition(async _ =>
            {
                // The copy on screen is the one AnimatorTransitioner that is not the prefab;
                // Single fails if there is no copy or if there are two.
                var shown = UnityEngine.Object.FindObjectsOfType<AnimatorTransitioner>().Single(t => t != mono);
                // While the task runs, the cover has to be in, with its intro set and its outro
                // not yet set.
                covered = shown.GetComponent<Animator>().GetBool("in") && !shown.GetComponent<Animator>().GetBool("out");
                await UniTask.Yield();
            }));
            Player.Frame();
            Assert.True(covered);
            // After a frame only the prefab is left, so the copy has been destroyed.
            Assert.Equal(new[] { mono }, UnityEngine.Object.FindObjectsOfType<AnimatorTransitioner>());
        }

        class HierarchyInstaller : Installer<HierarchyInstaller>
        {
            /// <summary>
            /// With AsSingle and CopyIntoAllSubContainers, each scene context gets its own loader,
            /// and each loader loads child and sibling scenes relative to its own context.
            /// </summary>
            public override void InstallBindings()
            {
                // As 015 AppInstaller binds the loader, with the transitioner the mono loaders inject.
                Container.Bind<SceneContextLoader>().ToSelf().AsSingle().CopyIntoAllSubContainers();
                // FromResolve makes the interface resolve to the same instance as the class
                // binding within each container.
                Container.Bind<ISceneContextLoader>().To<SceneContextLoader>().FromResolve().CopyIntoAllSubContainers();
                Container.BindInstance(new SceneTransitioner.Settings());
                Container.BindInterfacesTo<SceneTransitioner>().AsTransient();
            }
        }

        [Fact]
        public void SceneContextLoader_LoadsChildAndSiblingScenesAndEscapesBack()
        {
            // ProjectContext.Setup is static, so the finally block resets it along with every
            // registered scene.
            ProjectContext.Setup = p => p.NormalInstallers = new InstallerBase[] { new HierarchyInstaller() };
            foreach (var scene in new[] { "ProfileContext", "ScHub", "ScActivity" }) SceneContext.RegisterScene(scene, _ => { });
            SceneContextMonoLoader escape = null;
            // ScMenu's setup puts a Back object with a SceneContextMonoLoader under its context
            // and keeps that loader as escape.
            SceneContext.RegisterScene("ScMenu", c => escape = new GameObject("Back", typeof(SceneContextMonoLoader)) { transform = { parent = c.transform } }.GetComponent<SceneContextMonoLoader>());
            try
            {
                var root = ProjectContext.Instance.Container.Resolve<SceneContextLoader>();
                var profile = Run(root.LoadSceneAsync("ProfileContext", LoadSceneMode.Single, LoadSceneRelationship.None));
                // Child: the hub's context sits under the profile context.
                var hub = Run(profile.LoadSceneAsync("ScHub", LoadSceneMode.Single, LoadSceneRelationship.Child));
                Assert.True(hub.Context.IsChildOf(profile.Context));
                // Sibling: the activity shares the hub's parent containers rather than nesting
                // under the hub.
                var activity = Run(hub.LoadSceneAsync("ScActivity", LoadSceneMode.Single, LoadSceneRelationship.Sibling));
                Assert.Equal(hub.Context.Container.ParentContainers, activity.Context.Container.ParentContainers);

                // The menu replaces the activity, and its escape loader is aimed back at
                // ScActivity.
                Run(activity.LoadSceneAsyncWithEscape("ScMenu", new LoadSceneParameters(LoadSceneMode.Single), LoadSceneRelationship.Sibling));
                Assert.False(activity.IsLoaded("ScActivity"));
                Assert.Equal("ScActivity", (string)escape.SceneToLoad);
                // Running the escape loads ScActivity again in place of the menu.
                Run(escape.LoadAsync());
                Assert.True(escape.IsLoaded);
                Assert.False(activity.IsLoaded("ScMenu"));
                Assert.True(activity.IsLoaded("ScActivity"));
            }
            finally
            {
                ProjectContext.Setup = null;
                foreach (var scene in new[] { "ProfileContext", "ScHub", "ScActivity", "ScMenu" }) SceneContext.UnregisterScene(scene);
            }
        }

        [Fact]
        public void AccessibilityManager_TogglesTheReaderAndSpeechRate()
        {
            var installer = new GameObject("Accessibility").AddComponent<AccessibilityInstaller>();
            var uap = new GameObject("UAP").AddComponent<UAP_AccessibilityManager>();
            Serialized(installer, "manager", uap);
            Serialized(installer, "settings", new AccessibilityInstaller.Settings { isReaderEnabled = true, saveEnabledState = true });
            // This is cleared so that a hook left by an earlier Context call adds no bindings
            // here.
            SceneContext.ExtraBindingsInstallMethod = null;
            var manager = SceneContext.Create(SceneManager.GetActiveScene(), c => c.Installers = new MonoInstaller[] { installer }).Container.Resolve<AccessibilityManager>();

            // The manager is not enabled at start, even though the settings turn the reader on.
            Assert.False(manager.IsEnabled);
            manager.SetEnable(true);
            Assert.True(manager.IsEnabled && manager.IsActived);
            // With saveEnabledState on, the enabled state is stored in PlayerPrefs as 1.
            Assert.Equal(1, PlayerPrefs.GetInt("UAP_Enabled_State"));
            manager.SetReaderEnabled(false);
            manager.SpeechRate = 70;
            Assert.False(manager.IsReaderEnabled);
            Assert.Equal(70, manager.SpeechRate);
        }
    }
}
