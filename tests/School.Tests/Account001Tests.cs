using System.IO;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Backend;
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Login.Controllers;
using TalreLin.AccountServices.Login.Utilities;
using LoginDialogs = TalreLin.AccountServices.Login.Utilities.LoginAccessControllerExtensions;
using TalreLin.AccountServices.UserDialog;
using TalreLin.AccountServices.UserDialog.Choice;
using UnityEngine.UI;
using VALROVIA.Backend.UserBackend;
using VALROVIA.Backend.UserBackend.Testing;
using VALROVIA.LoginAccess;
using TalreLin.AccountServices.AppVersion;
using TalreLin.AccountServices.AppVersion.Releases;
using TalreLin.AccountServices.Installers;
using TalreLin.AccountServices.Storage;
using TalreLin.AccountServices.TeacherAccess;
using TalreLin.Views.Spinners;
using UnityEngine;
using UnityEngine.StandIn;
using VALROVIA.Persistence;
using Xunit;
using Zenject;

namespace School.Tests
{
    public class Account001Tests : EngineTest
    {
        /// <summary>The app storage as StorageScriptableInstaller binds it, with the DataStorageManager over it.</summary>
        private DiContainer StorageContainer()
        {
            var container = new DiContainer();
            var storage = ScriptableObject.CreateInstance<StorageScriptableInstaller>();
            // The file name matters: DataStorageManagerSavesOnlyChangedStorage looks for app.json
            // under Application.persistentDataPath.
            storage.filePath = "app.json";
            storage.Install(container);
            DataStorageManagerInstaller.Install(container, new DataStorageManager.Settings());
            // The manager is initialized explicitly here, then recorded so that Dispose can call
            // LateDispose on it.
            container.Resolve<DataStorageManager>().Initialize();
            managers.Add(container.Resolve<DataStorageManager>());
            return container;
        }

        /// <summary>
        /// Holds every manager StorageContainer created, one per call.
        /// </summary>
        private readonly System.Collections.Generic.List<DataStorageManager> managers = new System.Collections.Generic.List<DataStorageManager>();

        public override void Dispose()
        {
            // Each recorded manager gets LateDispose before the base teardown runs.
            managers.ForEach(manager => manager.LateDispose());
            base.Dispose();
        }

        [Fact]
        public void DataStorageManagerSavesOnlyChangedStorage()
        {
            var container = StorageContainer();
            var manager = container.Resolve<DataStorageManager>();
            var storage = container.Resolve<IFullDataStorage>();
            var persisted = 0;
            manager.onDataModelPersisted += (id, saved) => persisted++;
            // With nothing changed yet, PersistChanges is expected to raise no
            // onDataModelPersisted event, so the count stays 0.
            manager.PersistChanges();
            Assert.Equal(0, persisted);

            storage.SetString("greeting", "hello");
            // After one SetString, removing the storage from the manager should persist it exactly
            // once and write app.json.
            manager.Remove(storage);

            Assert.Equal(1, persisted);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "app.json")));
        }

        [Fact]
        public void TeacherModeUnlocksWithTheAskedCodeAndDrawsAnotherWhenLeft()
        {
            var container = StorageContainer();
            // Two candidate codes. The test does not know which one the mode will ask for.
            container.BindInstance(new TeacherMode.Settings { codes = new[] { 1234, 5678 } });
            container.Bind<TeacherMode>().AsSingle();
            var mode = container.Resolve<TeacherMode>();
            var changes = 0;
            mode.onTeacherModeChanged += active => changes++;

            // CheckCode finds the asked code: if 1234 passes, asked is 1234, otherwise the test
            // takes 5678.
            var asked = mode.CheckCode(1234) ? 1234 : 5678;
            // The code that was not asked must be refused before the asked one is tried.
            Assert.False(mode.TryToActivate(asked == 1234 ? 5678 : 1234));
            Assert.True(mode.TryToActivate(asked));
            // A successful activation is stored as a TeacherMode.State under the "TeacherMode" key
            // with active set.
            Assert.True(container.Resolve<IFullDataStorage>().Get<TeacherMode.State>("TeacherMode").active);

            mode.Active = false;
            // Two changes are expected: one for the activation and one for setting Active to
            // false.
            Assert.Equal(2, changes);
            // After leaving teacher mode, the previously asked code no longer checks, so another
            // has been drawn.
            Assert.False(mode.CheckCode(asked));
        }

        [Fact]
        public void AppVersionIsOutdatedBelowTheStoredMinimalVersionAndOfflineReleasesKeepIt()
        {
            var container = StorageContainer();
            // The minimal version "9.0" is stored under "AppVersion" before the installer runs, so
            // the manager can find it there.
            container.Resolve<IFullDataStorage>().Set("AppVersion", new AppVersionManager.State { minimalVersion = "9.0" });
            AppVersionInstaller.Install(container);
            // useStub selects the offline release service. The assertions below show that it
            // leaves the stored minimum as it is.
            AppReleaseServiceInstaller.Install(container, new AppReleaseServiceSettings { useStub = true });
            var manager = container.Resolve<AppVersionManager>();

            // GetAwaiter().GetResult() blocks until the UniTask finishes, so the assertions see
            // the refreshed state.
            manager.RefreshMinimalVersionAsync().GetAwaiter().GetResult();

            Assert.True(manager.IsOutdated);
            // The stored string "9.0" comes back as System.Version 9.0.
            Assert.Equal(new System.Version(9, 0), manager.MinimalVersion.Value);
        }

        [Fact]
        public void CoordinatedLabelsAllTakeTheSmallestBestFitSize()
        {
            var texts = new[] { "Yes", "Perhaps not" }.Select(words =>
            {
                var text = new GameObject(words, typeof(RectTransform)).AddComponent<Text>();
                text.text = words;
                text.resizeTextForBestFit = true;
                // Both labels get the same 120 by 40 box with best fit on, so only their text
                // differs.
                text.rectTransform.sizeDelta = new Vector2(120, 40);
                return text;
            }).ToArray();
            // Serialized fills the scaler's private textsToCoordinate field with both labels.
            Serialized(new GameObject("Scaler").AddComponent<TalreLin.AccountServices.Login.Views.Components.UITextCoordinatedScaler>(), "textsToCoordinate", texts);
            Player.RunFrames(3);
            // After three frames, both labels are expected to use the same best-fit size, 18.
            Assert.All(texts, text => Assert.Equal(18, text.cachedTextGenerator.fontSizeUsedForBestFit));
        }
    }
    /// <summary>The account stack as the host installs it in the project context (offline mode, shipped assets and prefabs).</summary>
    public class AccountServicesTests : EngineTest
    {
        /// <summary>
        /// The project context container that the constructor builds. xunit makes a new instance
        /// for each test, so each test gets a freshly set up context.
        /// </summary>
        protected readonly DiContainer container;
        /// <summary>
        /// Error and exception messages logged during the constructor and the test. The offline
        /// play session test requires it to stay empty.
        /// </summary>
        readonly System.Collections.Generic.List<string> errors = new System.Collections.Generic.List<string>();

        /// <summary>What the project context holds before the account services (015 AppInstaller, the ProjectContext prefab).</summary>
        internal class HostInstaller : Installer<HostInstaller>
        {
            public override void InstallBindings()
            {
                // An accessibility manager on a new "UAP" GameObject is bound as an instance,
                // along with a DataStorageManager with default settings.
                Container.BindInstance(new GameObject("UAP").AddComponent<UAP_AccessibilityManager>());
                DataStorageManagerInstaller.Install(Container, new DataStorageManager.Settings());
                // A single SpinnerView comes from the AccountServices/SpinnerView prefab resource.
                // ResumeAfterAPause checks that it is hidden at the end.
                Container.Bind<SpinnerView>().FromComponentInNewPrefabResource("AccountServices/SpinnerView").AsSingle();
            }
        }

        /// <summary>
        /// Resources are loaded from the two repository folders given to the base class.
        /// </summary>
        public AccountServicesTests() : base(RepoPath("001_TalreLinAccountServices/Resources"), RepoPath("024_VALROVIAGlocalization/Resources"))
        {
            Application.logMessageReceived += OnLog;
            // The setup callback runs with the project context. It adds HostInstaller as a normal
            // installer, instantiates the UserDialogSystem prefab under the context and uses its
            // MonoInstaller, then loads two scriptable object installers by name from
            // AccountServices/.
            ProjectContext.Setup = p =>
            {
                p.NormalInstallers = new InstallerBase[] { new HostInstaller() };
                var dialogs = Object.Instantiate(Resources.Load<GameObject>("AccountServices/UserDialogSystem"), p.transform);
                p.Installers = new[] { dialogs.GetComponent<MonoInstaller>() };
                p.ScriptableObjectInstallers = new[] { "SceneContextHierarchyScriptableInstaller", "AccountServicesScriptableInstaller" }
                    .Select(name => Resources.Load<ScriptableObjectInstaller>("AccountServices/" + name));
            };
            // Setup is assigned before this first read of ProjectContext.Instance.
            container = ProjectContext.Instance.Container;
            // Each scene the account services list gets their installers in its scene context when it loads.
            foreach (var scene in container.Resolve<IEnumerable<AccountServicesScriptableInstaller.SceneInstaller>>())
                SceneContext.RegisterScene(scene.sceneField.SceneName, context => context.ScriptableObjectInstallers = scene.installers);
            // One frame runs before any test body starts.
            Player.Frame();
        }

        void OnLog(string message, string stack, LogType type)
        {
            // Warnings and plain logs are ignored. Only Error and Exception count.
            if (type == LogType.Error || type == LogType.Exception) errors.Add(message);
        }

        public override void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            // Setup is cleared and the MainMenu scene registration removed, so the next test's
            // constructor starts from its own setup.
            ProjectContext.Setup = null;
            SceneContext.UnregisterScene("MainMenu");
            base.Dispose();
        }

        /// <summary>Logs in through the multiplexer as a student of the offline stub backend (the ping goes to the local server).</summary>
        UniTask<IUserInfo> LoginAsStudent(LocalServer.Server server)
        {
            // The server's base URI becomes the connection checker's endpoint before login.
            container.Resolve<ConnectionChecker.Settings>().endpoint = server.BaseUri.ToString();
            container.Resolve<IUserTypeManager>().UserType = UserType.Student;
            // The login task is returned unawaited. Callers either run it with SyncFrames.Run or
            // answer its dialogs first with Answer.
            return container.Resolve<LoginAccessControllerMultiplexer>().LoginWithUserDialog(container.Resolve<IUserDialogManager>());
        }

        /// <summary>Answers the choice dialog that shows this message, once it is open, as the user would.</summary>
        internal static void Answer(string message, string button)
        {
            // Open looks for the first choice dialog whose "Message" child Text equals the
            // message. It returns null while there is none.
            UserChoiceDialog Open() => Object.FindObjectsOfType<UserChoiceDialog>().FirstOrDefault(d => d.transform.Find("Message").GetComponent<Text>().text == message);
            // Polls one frame and one millisecond at a time. The assert fails the test if the
            // dialog has not appeared within 5000 frames.
            for (var frame = 0; Open() == null; frame++) { Assert.True(frame < 5000); Player.Frame(); System.Threading.Thread.Sleep(1); }
            // The button is found as a child named after the given label, and its onClick is
            // invoked directly.
            Open().transform.Find(button).GetComponent<Button>().onClick.Invoke();
        }

        [Fact]
        public void StudentLogsInAndOutWithTheProgressDialogs()
        {
            using var server = LocalServer.Server.Start();
            var login = container.Resolve<LoginAccessControllerMultiplexer>();

            // The stub backend's student has the Id "student".
            Assert.Equal("student", SyncFrames.Run(LoginAsStudent(server)).Id);
            Assert.True(login.LoggedIn);
            SyncFrames.Run(login.LogoutWithUserCancellation(container.Resolve<IUserDialogManager>()));
            Assert.False(login.LoggedIn);
        }

        [Fact]
        public void FailedLoginShowsTheErrorUntilTheUserAnswers()
        {
            using var server = LocalServer.Server.Start();
            // With authentication disabled, the pending login is expected to show the error
            // dialog.
            container.Resolve<AuthenticatorStub>().CanAuthenticate = false;
            var login = LoginAsStudent(server);

            Answer(LoginDialogs.SomethingWrong_Message, "Ok");
            // The stored login task throws LoginAccessException only once the error dialog has
            // been answered.
            Assert.Throws<LoginAccessException>(() => SyncFrames.Run(login));
        }

        [Fact]
        public void LoginIsCancelledFromItsProgressDialog()
        {
            using var server = LocalServer.Server.Start();
            var login = LoginAsStudent(server);

            // Pressing Ok on the logging-in progress dialog cancels the login, so the task throws
            // OperationCanceledException and nobody is logged in.
            Answer(LoginDialogs.LoggingInMessage, "Ok");
            Assert.Throws<System.OperationCanceledException>(() => SyncFrames.Run(login));
            Assert.False(container.Resolve<LoginAccessControllerMultiplexer>().LoggedIn);
        }

        [Fact]
        public void ResumeAfterAPauseLogsOutWhenTheExpiredSessionCannotBeRefreshed()
        {
            using var server = LocalServer.Server.Start();
            SyncFrames.Run(LoginAsStudent(server));
            // The session token is replaced by an old one, and the next line makes any further
            // authentication fail, so a refresh cannot succeed.
            container.Resolve<VALROVIA.Backend.OAuth.IOAuthManager>().CurrentToken = new VALROVIA.Backend.OAuth.AuthorizationToken("old", "Bearer", 0, "old", "");
            container.Resolve<AuthenticatorStub>().CanAuthenticate = false;

            // As the application event manager tells its resume handlers after a minute asleep.
            container.ResolveAll<TalreLin.ApplicationEvents.IApplicationEventHandler>().OfType<TalreLin.ApplicationEvents.IApplicationResumeHandler>().ToList()
                .ForEach(handler => handler.OnApplicationResume(System.TimeSpan.FromMinutes(1)));
            // Waits up to 100 frames for the logout to happen, stopping early once LoggedIn turns
            // false.
            for (var frame = 0; frame < 100 && container.Resolve<LoginAccessControllerMultiplexer>().LoggedIn; frame++) Player.Frame();

            Assert.False(container.Resolve<LoginAccessControllerMultiplexer>().LoggedIn);
            // The spinner shown while resuming must be hidden again after the logout.
            Assert.False(container.Resolve<SpinnerView>().Visible);
        }

        [Fact]
        public void OfflinePlaySessionStartsInTheMainMenuAndQuitsToTheLogin()
        {
            var session = container.Resolve<TalreLin.AccountServices.UserSession.IUserPlaySessionManager>();
            // Starting the session with no login is expected to load MainMenu as the active scene.
            // Quitting returns to ScLoginAccess.
            SyncFrames.Run(session.Start());
            Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            SyncFrames.Run(session.Quit());
            Assert.Equal("ScLoginAccess", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Empty(errors);
        }

        [Fact]
        public void EscapeInTheMainMenuQuitsTheApplication()
        {
            SyncFrames.Run(container.Resolve<TalreLin.AccountServices.UserSession.IUserPlaySessionManager>().Start());
            // Escape is held for one frame and then released. The main menu is expected to request
            // quitting.
            Keyboard.Press(KeyCode.Escape);
            Player.Frame();
            Keyboard.Release(KeyCode.Escape);
            Assert.True(Player.QuitRequested);
        }
    }
}
