/*
 * Runs the app's online account services inside the engine test against a local server. Each
 * Online2Tests instance is one device with a fresh install. It points the shipped backend settings
 * at this server's URI, binds the online installer in the static container and sets the host's
 * project installers before resolving the project container. Tests log in through the multiplexer,
 * wait on profile synchronizers with SyncFrames, and read new lines of server.Log past a saved
 * count. Player.Pause stands for app pause and resume. A second instance built on the same server
 * acts as a second device. Online2AppTests instead starts the app through the host and checks the
 * link between profile and UI locale.
 */
using System.Linq;
using System.Reflection;
using System;
using Cysharp.Threading.Tasks;
using Ralvania.Browser;
using Ralvania.Profiles.Synchronization;
using Ralvania.Profiles;
using Ralvania.Synchronization;
using TalreLin.AccountServices.Installers;
using TalreLin.AccountServices.Login.Controllers;
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.Storage;
using TalreLin.Views.Spinners;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityEngine;
using VALROVIA.LoginAccess;
using Xunit;
using Zenject;

namespace School.Tests
{
    /// <summary>The online account services (shipped online assets) in the School product, against the local servers: sync, logout, progress in the cloud state, modes, storage, analytics.</summary>
    public class Online2Tests : EngineTest
    {
        internal readonly LocalServer.Server server;
        /// <summary>
        /// Installed as the platform browser, so Login on it chooses which user the sign-in
        /// returns.
        /// </summary>
        readonly SignInBrowser browser = new SignInBrowser();
        readonly DiContainer container;

        /// <summary>
        /// Starts a new local server; the private constructor lets a second device share an
        /// existing one.
        /// </summary>
        public Online2Tests() : this(LocalServer.Server.Start()) { }

        /// <summary>A device: its own fresh install (persistent data) on the given servers.</summary>
        Online2Tests(LocalServer.Server server) : base(RepoPath("001_TalreLinAccountServices/Resources"), RepoPath("015_TalreLinSchool/Resources"), RepoPath("024_VALROVIAGlocalization/Resources"), RepoPath("027_TalreLinAnalytics/Resources"))
        {
            this.server = server;
            Ralvania.Browser.BrowserUtils.PlatformBrowser = browser;
            server.Backend.Clients["school"] = "local";
            // Every test starts with student s1 named Ada on the backend.
            server.Backend.AddUser("s1", "Ada");
            // Both installer assets are rewritten in place before the project context binds them.
            foreach (var name in new[] { "OnlineBackendScriptableInstaller", "ProfileOnlineManagerInstaller" })
                PointAtServer(Resources.Load<ScriptableObject>("AccountServices/" + name));
            // The School product run with the online account services, as the product menu launches it.
            StaticContext.Container.BindInstance(Resources.Load<AccountServicesScriptableInstaller>("AccountServices/OnlineAccountServicesScriptableInstaller"));
            // The host's project installers are used when the project context is set up.
            ProjectContext.Setup = School.Host.ProjectInstallers.Install;
            container = ProjectContext.Instance.Container;
            Player.Frame();
        }

        public override void Dispose()
        {
            // Restores the static browser and setup so that the next test starts from defaults.
            Ralvania.Browser.BrowserUtils.PlatformBrowser = new Ralvania.Browser.DefaultBrowser();
            ProjectContext.Setup = null;
            // Scenes that tests register are unregistered here so that later tests do not see
            // them.
            foreach (var scene in new[] { "ProfileContext", "ScHubProgression", "ScLoginAccess" }) SceneContext.UnregisterScene(scene);
            // The server may already be disposed, by a test that stops it or by a second device's
            // Dispose on the shared server, so ObjectDisposedException is ignored.
            try { server.Dispose(); } catch (ObjectDisposedException) { }
            base.Dispose();
        }

        /// <summary>The shipped settings name 127.0.0.1:8765; this test's server listens on another port.</summary>
        void PointAtServer(object settings)
        {
            // DeclaredOnly skips inherited fields; private and public fields of the settings type
            // itself are visited.
            foreach (var field in settings.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                var value = field.GetValue(settings);
                // String fields have the shipped address replaced by server.BaseUri. Nested
                // objects of serializable, non-Unity class types are walked recursively, while
                // Unity objects and nulls are left alone.
                if (value is string text) field.SetValue(settings, text.Replace("http://127.0.0.1:8765/", server.BaseUri.ToString()));
                else if (value != null && field.FieldType.IsClass && field.FieldType.IsDefined(typeof(SerializableAttribute), false) && !(value is UnityEngine.Object)) PointAtServer(value);
            }
        }

        IProfile LoginAsStudent()
        {
            // The user type is set before Login so that the multiplexer signs in as a student.
            container.Resolve<IUserTypeManager>().UserType = UserType.Student;
            browser.Login = "s1";
            SyncFrames.Run(container.Resolve<LoginAccessControllerMultiplexer>().Login());
            // Returns the profile that the login made current.
            return container.Resolve<ISyncProfileManager>().Current;
        }

        [Fact]
        public void StudentLogoutSynchronizesAndRemovesTheProfile()
        {
            var profile = LoginAsStudent();
            var login = container.Resolve<LoginAccessControllerMultiplexer>();

            // Logout returns the user who was logged out.
            Assert.Equal("s1", SyncFrames.Run(login.Logout()).Id);

            Assert.False(login.LoggedIn);
            // The profile is gone both from the profile manager and from the synchronizers.
            Assert.DoesNotContain(profile, container.Resolve<ISyncProfileManager>());
            Assert.False(container.Resolve<ISynchronizerManager<IProfile>>().Contains(profile));
        }

        /// <summary>Signs in as the student and starts their play session: the profile scene as it holds its context, then the hub (empty here).</summary>
        TalreLin.School.Core.Progression.StatusManager StartStudentSession()
        {
            var profile = LoginAsStudent();
            // Waits for the login's synchronization to finish before the profile scene is used.
            SyncFrames.Run(UniTask.WaitUntil(() => !container.Resolve<ISynchronizerManager<IProfile>>().Get(profile).IsSynchronizing));
            HostTest.RegisterProfileScene(diskStorage: true);
            // The hub scene is registered with no bindings.
            SceneContext.RegisterScene("ScHubProgression", _ => { });
            SyncFrames.Run(container.Resolve<TalreLin.AccountServices.UserSession.IUserPlaySessionManager>().Start());
            // StatusManager is resolved from the ProfileContext scene's container, not from the
            // project container.
            return container.Resolve<SceneContextRegistry>().GetSceneContextForScene("ProfileContext")
                .Container.Resolve<TalreLin.School.Core.Progression.StatusManager>();
        }

        [Fact]
        public void AStudentsStarsReachTheCloudStateAndASecondDeviceReadsThem()
        {
            var status = StartStudentSession();
            var synchronizer = container.Resolve<ISynchronizerManager<IProfile>>().Get(container.Resolve<ISyncProfileManager>().Current);
            // Later checks skip this many log lines, so only requests made after this point count.
            var requests = server.Log.Count;

            // The activity's end gives its stars; the profile's storage is saved when the app pauses.
            status.SetActivityStars("1.1.Sushi_Quiz", 3);
            // Pausing saves the profile's storage; the wait ends once a POST to the state storage
            // has been seen and the synchronizer is idle.
            Player.Pause(true);
            SyncFrames.Run(UniTask.WaitUntil(() => server.Log.Skip(requests).Any(r => r.StartsWith("POST /v1/storage/School/state")) && !synchronizer.IsSynchronizing));
            Assert.Equal(SynchronizationState.Synchronized, synchronizer.State);

            // A second device on the same server, with its own install; using disposes it, and
            // with it the shared server, at the end.
            using var device = new Online2Tests(server);
            // The stars written on the first device (3) are read back on the second.
            Assert.Equal(3, device.StartStudentSession().GetActivityStars("1.1.Sushi_Quiz"));
        }

        [Fact]
        public void TeacherOnlyModeSignsInAsATeacher()
        {
            // The teacher login screen of the start scene, and the teacher-only mode's start-scene installer.
            var view = new GameObject("LoginAccessTeacherMenu").AddComponent<TalreLin.AccountServices.Login.Views.LoginAccessTeacherMenuView>();
            // Fills the view's private button fields, which the view expects.
            foreach (var name in new[] { "loginButton", "cancelButton" }) Serialized(view, name, new GameObject(name).AddComponent<UnityEngine.UI.Button>());
            // Kept across LoadScene so that the loaded scene's context can bind it.
            UnityEngine.Object.DontDestroyOnLoad(view.gameObject);
            // Every scene context created from now on binds this view.
            SceneContext.ExtraBindingsInstallMethod = scene => scene.BindInstance(view);
            var mode = Resources.Load<LoginAccessMode>("AccountServices/Teacher");
            // The loaded scene installs the teacher mode's start-scene controller.
            SceneContext.RegisterScene("ScLoginAccess", scene => scene.ScriptableObjectInstallers = new ScriptableObjectInstaller[] { mode.DefaultStartSceneController });

            UnityEngine.SceneManagement.SceneManager.LoadScene("ScLoginAccess");
            // Two frames let the scene load and its installers run.
            Player.RunFrames(2);

            Assert.Equal(UserType.Teacher, container.Resolve<IUserTypeManager>().UserType);
            // Teacher sign-in adds the user_type=teacher authorization parameter.
            Assert.Contains(container.Resolve<VALROVIA.Backend.OAuth.OAuthSettings>().additionalAuthorizationParameters, p => p.key == "user_type" && p.value == "teacher");
        }

        [Fact]
        public void TeacherLogoutSynchronizesAndRemovesTheClassProfiles()
        {
            server.Backend.AddUser("t1", "Mr T", teacher: true);
            // Group g1 belongs to teacher t1 and contains student s1.
            server.Backend.AddGroup("g1", "Class", "ABC", "t1").profiles.Add(server.Backend.Users["s1"]);
            container.Resolve<IUserTypeManager>().UserType = UserType.Teacher;
            browser.Login = "t1";
            var login = container.Resolve<LoginAccessControllerMultiplexer>();
            SyncFrames.Run(login.Login());
            // The teacher imports a pupil of the class, as the profile import does.
            var profiles = container.Resolve<ISyncProfileManager>();
            // SynchronizedAdd imports the pupil's profile as a synchronized profile.
            SyncFrames.Run(profiles.SynchronizedAdd(new Profile { Id = "s1", Nickname = "Ada" }));
            var requests = server.Log.Count;

            SyncFrames.Run(login.Logout());

            Assert.Empty(profiles);
            // Logout read the storage metadata before removing the class profiles.
            Assert.Contains(server.Log.Skip(requests), request => request.StartsWith("GET /v1/storage/meta/"));
            Assert.False(container.Resolve<TalreLin.AccountServices.TeacherAccess.TeacherMode>().Active);
            // After logout the login-access scene is active.
            Assert.Equal("ScLoginAccess", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void LegacyLocalizationFallsBackForAKeyWithoutText()
        {
            Assert.True(TalreLin.AccountServices.Localization.LegacyLocalizationManager.IsReady);
            // GetWithFallback returns the given fallback "plus" for a key with no text.
            Assert.Equal("plus", TalreLin.AccountServices.Localization.LegacyLocalizationManager.GetWithFallback("Missing.Plus", "plus"));
        }

        /// <summary>A scene object with a mode component, injected before its Awake as the scene context does.</summary>
        GameObject ModeObject<T>(string flag) where T : Component
        {
            var item = new GameObject(typeof(T).Name);
            // Inactive until the flag is serialized and the component injected, so Awake sees
            // both.
            item.SetActive(false);
            container.Inject(Serialized(item.AddComponent<T>(), flag, true));
            item.SetActive(true);
            return item;
        }

        [Fact]
        public void TheExplorationClaimTurnsExplorationModeOnAndHidesWhatItLocks()
        {
            // Gives s1 a role claim named "exploration" before signing in.
            server.Backend.Users["s1"].claims.Add(new LocalServer.BackendClaim { id = "c1", name = "exploration", type = "role" });
            LoginAsStudent();

            // Refresh returns true when the claim turns exploration mode on.
            Assert.True(SyncFrames.Run(container.Resolve<TalreLin.AccountServices.ExplorationMode.IExplorationClaimController>().Refresh()));
            var locked = ModeObject<TalreLin.AccountServices.ExplorationMode.ExplorationModeComponent>("shouldDisableWithExplorationMode");
            // One frame lets the component apply the mode.
            Player.Frame();

            Assert.True(container.Resolve<TalreLin.AccountServices.ExplorationMode.ExplorationMode>().Enabled);
            Assert.False(locked.activeSelf);
        }

        [Fact]
        public void TeacherModeHidesAndShowsItsObjectsWhenToggled()
        {
            var mode = container.Resolve<TalreLin.AccountServices.TeacherAccess.TeacherMode>();
            var pupilsOnly = ModeObject<TalreLin.AccountServices.TeacherAccess.TeacherModeComponent>("shouldDisableWithTeacherMode");
            Player.Frame();
            Assert.True(pupilsOnly.activeSelf);

            // Toggling Active shows and hides the object at once, with no frame in between.
            mode.Active = true;
            Assert.False(pupilsOnly.activeSelf);
            mode.Active = false;
            Assert.True(pupilsOnly.activeSelf);
        }

        [Fact]
        public void AnalyticsReportTheUserAndTheSelectedProfile()
        {
            var logs = new System.Collections.Generic.List<string>();
            // Log messages are captured only while the login runs.
            Application.LogCallback onLog = (message, stack, type) => logs.Add(message);
            Application.logMessageReceived += onLog;
            LoginAsStudent();
            Application.logMessageReceived -= onLog;

            Assert.Contains("User property: user_type = Student", logs);
            Assert.Contains(logs, log => log.StartsWith("Analytics Event: Select Profile") && log.Contains("Ada"));
        }

        [Fact]
        public void AppDataIsSavedWhenTheAppIsPaused()
        {
            // The School product's app storage (its own file per product).
            container.ResolveId<VALROVIA.Persistence.IFullDataStorage>(TalreLin.School.App.Installers.DataStorageScopes.APP).SetString("greeting", "hello");
            var file = System.IO.Path.Combine(Application.persistentDataPath, "School", "app.json");
            // Before the pause, the app file does not yet hold the new value.
            Assert.False(System.IO.File.Exists(file) && System.IO.File.ReadAllText(file).Contains("hello"));

            Player.Pause(true);
            // Pause and one frame are enough for the app storage to be written.
            Player.Frame();

            Assert.Contains("hello", System.IO.File.ReadAllText(file));
        }

        [Fact]
        public void StudentLoginSynchronizesTheProfileWithTheBackendAndTheCloud()
        {
            var profile = LoginAsStudent();
            // The login's own update of the new profile (its culture) is synchronized too.
            SyncFrames.Run(UniTask.WaitUntil(() => !container.Resolve<ISynchronizerManager<IProfile>>().Get(profile).IsSynchronizing));

            Assert.Equal("s1", profile.Id);
            Assert.Equal("Ada", profile.Nickname);
            Assert.Equal(SynchronizationState.Synchronized, container.Resolve<ISynchronizerManager<IProfile>>().GetState(profile));
            // The profile's metadata blob reached the server's storage for s1.
            Assert.Contains("School/metadata", server.ProfileBlobs("s1"));
        }

        [Fact]
        public void AStudentsAvatarChoiceIsSynchronizedAndReachesTheServer()
        {
            var profile = LoginAsStudent();
            var profiles = container.Resolve<ISyncProfileManager>();
            SyncFrames.Run(UniTask.WaitUntil(() => !container.Resolve<ISynchronizerManager<IProfile>>().Get(profile).IsSynchronizing));

            // As the avatar selection screen validates the choice.
            profile.SetAvatar("owl");
            // SynchronizedUpdate sends the changed avatar before the state is checked.
            SyncFrames.Run(profiles.SynchronizedUpdate(profile));

            Assert.Equal(SynchronizationState.Synchronized, container.Resolve<ISynchronizerManager<IProfile>>().GetState(profile));
            var cloud = container.Resolve<IFactory<IProfile, ICloudStorageServiceWithRefreshableToken>>().Create(profile);
            // The cloud storage for the profile needs a fresh token before Read.
            SyncFrames.Run(cloud.RefreshToken(default));
            Assert.Contains("owl", System.Text.Encoding.UTF8.GetString(SyncFrames.Run(cloud.Read("School/metadata")).File));
        }

        [Fact]
        public void AStudentCannotUpdateAnotherStudentsProfile()
        {
            server.Backend.AddUser("s2", "Bob");
            LoginAsStudent();

            // Signed in as s1, updating s2 throws, and s2's username on the server stays "Bob".
            Assert.ThrowsAny<Exception>(() => SyncFrames.Run(container.Resolve<UserBackend.Student.IStudentService>().UpdateStudent(new VALROVIA.Backend.UserBackend.UserStudentInfo("s2", "Mallory"))));
            Assert.Equal("Bob", server.Backend.Users["s2"].username);
        }

        [Fact]
        public void ResumeSynchronizesTheProfileAgain()
        {
            // A threshold of 0 makes any resume start a synchronization.
            container.Resolve<TalreLin.AccountServices.Profiles.Synchronization.Triggers.SynchronizeOnResumeTrigger.Settings>().intervalThreshold = 0;
            var synchronizer = container.Resolve<ISynchronizerManager<IProfile>>().Get(LoginAsStudent());
            SyncFrames.Run(UniTask.WaitUntil(() => !synchronizer.IsSynchronizing));
            var requests = server.Log.Count;

            Player.Pause(true);
            Player.RunFrames(2);
            Player.Pause(false);
            // Waits for new requests and an idle synchronizer after resuming.
            SyncFrames.Run(UniTask.WaitUntil(() => server.Log.Count > requests && !synchronizer.IsSynchronizing));

            Assert.Contains(server.Log.Skip(requests), request => request.StartsWith("GET /v1/storage/meta/"));
        }

        [Fact]
        public void LocalProfilesGetTheStubSynchronizer()
        {
            var profile = new Profile("local1", "Local");
            // A profile in the group with Id "local" gets ProfileSynchronizerStub instead of an
            // online synchronizer.
            profile.AddGroup(new VALROVIA.Backend.UserBackend.GroupInfo { Id = "local" });

            Assert.IsType<ProfileSynchronizerStub>(container.Resolve<ISynchronizerManager<IProfile>>().GetOrCreate(profile));
        }

        [Fact]
        public void LogoutIsRefusedWhileTheProfileCannotBeSynchronized()
        {
            var profile = LoginAsStudent();
            // With the server stopped the profile cannot synchronize, so logout throws
            // LoginAccessException and the profile is kept.
            server.Dispose();

            Assert.Throws<LoginAccessException>(() => SyncFrames.Run(container.Resolve<LoginAccessControllerMultiplexer>().Logout()));
            Assert.Contains(profile, container.Resolve<ISyncProfileManager>());
        }

        [Fact]
        public void TeacherFlowOffersTheLoginAndStartsTheTeacherSession()
        {
            server.Backend.AddUser("t1", "Mr T", teacher: true);
            container.Resolve<IUserTypeManager>().UserType = UserType.Teacher;
            browser.Login = "t1";
            // The teacher login screen of the start scene.
            var view = new GameObject("LoginAccessTeacherMenu").AddComponent<TalreLin.AccountServices.Login.Views.LoginAccessTeacherMenuView>();
            // Buttons start non-interactable, so the login button becoming interactable shows that
            // the flow offers it.
            Button NewButton(string name) { var button = new GameObject(name).AddComponent<Button>(); button.transform.SetParent(view.transform); button.interactable = false; return button; }
            var login = NewButton("Login");
            Serialized(Serialized(view, "loginButton", login), "cancelButton", NewButton("Cancel"));
            UnityEngine.Object.DontDestroyOnLoad(view.gameObject);
            SceneContext.ExtraBindingsInstallMethod = scene => scene.BindInstance(view);
            // The teacher login mode's start-scene installer, as the account services install it in the start scene.
            var mode = Resources.Load<LoginAccessMode>("AccountServices/Teacher");
            SceneContext.RegisterScene(mode.DefaultStartScene.SceneName, scene => scene.ScriptableObjectInstallers = new ScriptableObjectInstaller[] { mode.DefaultStartSceneController });
            SceneManager.LoadScene("ScLoginAccess");

            // No session yet: the flow offers the login button.
            SyncFrames.Run(UniTask.WaitUntil(() => login.interactable));
            login.onClick.Invoke();
            SyncFrames.Run(UniTask.WaitUntil(() => SceneManager.GetActiveScene().name == "MainMenu"));

            Assert.True(container.Resolve<TalreLin.AccountServices.TeacherAccess.TeacherMode>().Active);
        }
    }
}

namespace School.Tests
{
    /// <summary>The account services as the app (015 AppInstaller, started by the host) binds them.</summary>
    public class Online2AppTests : EngineTest
    {
        [Fact]
        public void TheSelectedProfileSetsTheInterfaceLanguageAndAChosenLanguageIsKeptInTheProfile()
        {
            // Starts the app through the host with this test's data path and uses its context
            // container.
            var container = School.Host.App.Start(DataPath).Context.Container;
            Player.Frame();
            var locales = container.Resolve<VALROVIA.Glocalization.LocaleManager>();
            var profile = new Ralvania.Profiles.Profile("p1", "Ada");
            profile.SetCultureName("fr-FR");

            // Selecting a profile whose culture is fr-FR sets the UI locale to fr-FR.
            container.Resolve<Ralvania.Profiles.Synchronization.ISyncProfileManager>().AddAndSelect(profile);
            Assert.Equal("fr-FR", locales.CurrentLocaleUI.CultureName);

            locales.SetLocaleUI("en-US");
            // Choosing a UI locale writes its culture name back into the selected profile.
            Assert.Equal("en-US", profile.GetCultureName());
        }
    }
}
