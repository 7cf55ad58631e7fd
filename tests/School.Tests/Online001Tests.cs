using System;
using System.Linq;
using System.Reflection;
using Cysharp.Threading.Tasks;
using Ralvania.Browser;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization;
using Ralvania.Profiles.Synchronization.State;
using Ralvania.Synchronization;
using TalreLin.AccountServices.Installers;
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Login.Controllers;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.Storage;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VALROVIA.LoginAccess;
using Xunit;
using Zenject;

namespace School.Tests
{
    /// <summary>The account stack of the online mode (the shipped online assets) against the local servers.</summary>
    public class Online001Tests : EngineTest
    {
        readonly LocalServer.Server server = LocalServer.Server.Start();
        readonly SignInBrowser browser = new SignInBrowser();
        readonly DiContainer container;

        public Online001Tests() : base(RepoPath("001_TalreLinAccountServices/Resources"), RepoPath("024_VALROVIAGlocalization/Resources"), RepoPath("027_TalreLinAnalytics/Resources"))
        {
            BrowserUtils.PlatformBrowser = browser;
            server.Backend.Clients["school"] = "local";
            server.Backend.AddUser("s1", "Ada");
            PointAtServer(Resources.Load<BackendScriptableInstaller>("AccountServices/OnlineBackendScriptableInstaller"));
            PointAtServer(Resources.Load<ProfileOnlineManagerInstaller>("AccountServices/ProfileOnlineManagerInstaller"));
            ProjectContext.Setup = p =>
            {
                p.NormalInstallers = new InstallerBase[] { new AccountServicesTests.HostInstaller() };
                var dialogs = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("AccountServices/UserDialogSystem"), p.transform);
                p.Installers = new[] { dialogs.GetComponent<MonoInstaller>() };
                p.ScriptableObjectInstallers = new[] { "SceneContextHierarchyScriptableInstaller", "OnlineAccountServicesScriptableInstaller" }
                    .Select(name => Resources.Load<ScriptableObjectInstaller>("AccountServices/" + name));
            };
            container = ProjectContext.Instance.Container;
            Player.Frame();
        }

        public override void Dispose()
        {
            BrowserUtils.PlatformBrowser = new DefaultBrowser();
            ProjectContext.Setup = null;
            SceneContext.UnregisterScene("ScLoginAccess");
            try { server.Dispose(); } catch (ObjectDisposedException) { }
            base.Dispose();
        }

        /// <summary>The shipped settings name 127.0.0.1:8765; this test's server listens on another port of this machine.</summary>
        void PointAtServer(object settings)
        {
            foreach (var field in settings.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                var value = field.GetValue(settings);
                if (value is string text) field.SetValue(settings, text.Replace("http://127.0.0.1:8765/", server.BaseUri.ToString()));
                else if (value != null && field.FieldType.IsClass && field.FieldType.IsDefined(typeof(SerializableAttribute), false) && !(value is UnityEngine.Object)) PointAtServer(value);
            }
        }

        IProfile LoginAsStudent()
        {
            container.Resolve<IUserTypeManager>().UserType = UserType.Student;
            browser.Login = "s1";
            SyncFrames.Run(container.Resolve<LoginAccessControllerMultiplexer>().Login());
            return container.Resolve<ISyncProfileManager>().Current;
        }

        [Fact]
        public void StudentLoginSynchronizesTheProfileWithTheBackendAndTheCloud()
        {
            var profile = LoginAsStudent();

            Assert.Equal("s1", profile.Id);
            Assert.Equal("Ada", profile.Nickname);
            Assert.Equal(SynchronizationState.Synchronized, container.Resolve<ISynchronizerManager<IProfile>>().GetState(profile));
            Assert.Contains("com.talrelin.school/metadata", server.ProfileBlobs("s1"));
        }

        [Fact]
        public void ResumeSynchronizesTheProfileAgain()
        {
            container.Resolve<TalreLin.AccountServices.Profiles.Synchronization.Triggers.SynchronizeOnResumeTrigger.Settings>().intervalThreshold = 0;
            var synchronizer = container.Resolve<ISynchronizerManager<IProfile>>().Get(LoginAsStudent());
            SyncFrames.Run(UniTask.WaitUntil(() => !synchronizer.IsSynchronizing));
            var requests = server.Log.Count;

            Player.Pause(true);
            Player.RunFrames(2);
            Player.Pause(false);
            SyncFrames.Run(UniTask.WaitUntil(() => server.Log.Count > requests && !synchronizer.IsSynchronizing));

            Assert.Contains(server.Log.Skip(requests), request => request.StartsWith("GET /v1/storage/meta/"));
        }

        static ProfileStateManagerStub StateOf(ISynchronizer<IProfile> synchronizer) =>
            (ProfileStateManagerStub)((CompositeSynchronizer<IProfile>)synchronizer).Synchronizers.OfType<ProfileStateCloudSynchronizer>().Single().StateManager;

        [Fact]
        public void AStateSavedByAnotherDeviceIsRestoredAtTheNextSync()
        {
            var profile = LoginAsStudent();
            // The other device writes the profile's state blob through its own profile cloud storage.
            var cloud = container.Resolve<IFactory<IProfile, ICloudStorageServiceWithRefreshableToken>>().Create(profile);
            SyncFrames.Run(cloud.RefreshToken(default));
            var saved = new Ralvania.CloudStorage.Models.CreateRequest { File = System.Text.Encoding.UTF8.GetBytes("progress"), Metadata = new ProfileProgression(0.5f, 4, 1).Metadata };
            SyncFrames.Run(cloud.Create(saved, "com.talrelin.school/state"));

            SyncFrames.Run(container.Resolve<ISyncProfileManager>().Synchronize(profile));

            Assert.Equal("progress", StateOf(container.Resolve<ISynchronizerManager<IProfile>>().Get(profile)).ResourceData);
            Assert.Equal(4, profile.Get<ProfileProgression>().dataGeneration);
        }

        [Fact]
        public void LocalProfilesGetTheStubSynchronizer()
        {
            var profile = new Profile("local1", "Local");
            profile.AddGroup(new VALROVIA.Backend.UserBackend.GroupInfo { Id = "local" });

            Assert.IsType<ProfileSynchronizerStub>(container.Resolve<ISynchronizerManager<IProfile>>().GetOrCreate(profile));
        }

        [Fact]
        public void LogoutIsRefusedWhileTheProfileCannotBeSynchronized()
        {
            var profile = LoginAsStudent();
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
