using System.IO;
using System.Linq;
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
            storage.filePath = "app.json";
            storage.Install(container);
            DataStorageManagerInstaller.Install(container, new DataStorageManager.Settings());
            container.Resolve<DataStorageManager>().Initialize();
            managers.Add(container.Resolve<DataStorageManager>());
            return container;
        }

        private readonly System.Collections.Generic.List<DataStorageManager> managers = new System.Collections.Generic.List<DataStorageManager>();

        public override void Dispose()
        {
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
            manager.PersistChanges();
            Assert.Equal(0, persisted);

            storage.SetString("greeting", "hello");
            manager.Remove(storage);

            Assert.Equal(1, persisted);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "app.json")));
        }

        [Fact]
        public void TeacherModeUnlocksWithTheAskedCodeAndDrawsAnotherWhenLeft()
        {
            var container = StorageContainer();
            container.BindInstance(new TeacherMode.Settings { codes = new[] { 1234, 5678 } });
            container.Bind<TeacherMode>().AsSingle();
            var mode = container.Resolve<TeacherMode>();
            var changes = 0;
            mode.onTeacherModeChanged += active => changes++;

            var asked = mode.CheckCode(1234) ? 1234 : 5678;
            Assert.False(mode.TryToActivate(asked == 1234 ? 5678 : 1234));
            Assert.True(mode.TryToActivate(asked));
            Assert.True(container.Resolve<IFullDataStorage>().Get<TeacherMode.State>("TeacherMode").active);

            mode.Active = false;
            Assert.Equal(2, changes);
            Assert.False(mode.CheckCode(asked));
        }

        [Fact]
        public void AppVersionIsOutdatedBelowTheStoredMinimalVersionAndOfflineReleasesKeepIt()
        {
            var container = StorageContainer();
            container.Resolve<IFullDataStorage>().Set("AppVersion", new AppVersionManager.State { minimalVersion = "9.0" });
            AppVersionInstaller.Install(container);
            AppReleaseServiceInstaller.Install(container, new AppReleaseServiceSettings { useStub = true });
            var manager = container.Resolve<AppVersionManager>();

            manager.RefreshMinimalVersionAsync().GetAwaiter().GetResult();

            Assert.True(manager.IsOutdated);
            Assert.Equal(new System.Version(9, 0), manager.MinimalVersion.Value);
        }
    }
    /// <summary>The account stack as the host installs it in the project context (offline mode, shipped assets and prefabs).</summary>
    public class AccountServicesTests : EngineTest
    {
        protected readonly DiContainer container;
        readonly System.Collections.Generic.List<string> errors = new System.Collections.Generic.List<string>();

        /// <summary>What the project context holds before the account services (015 AppInstaller, the ProjectContext prefab).</summary>
        class HostInstaller : Installer<HostInstaller>
        {
            public override void InstallBindings()
            {
                Container.BindInstance(new GameObject("UAP").AddComponent<UAP_AccessibilityManager>());
                DataStorageManagerInstaller.Install(Container, new DataStorageManager.Settings());
                Container.Bind<SpinnerView>().FromComponentInNewPrefabResource("AccountServices/SpinnerView").AsSingle();
            }
        }

        public AccountServicesTests() : base(RepoPath("001_TalreLinAccountServices/Resources"), RepoPath("024_VALROVIAGlocalization/Resources"))
        {
            Application.logMessageReceived += OnLog;
            ProjectContext.Setup = p =>
            {
                p.NormalInstallers = new InstallerBase[] { new HostInstaller() };
                var dialogs = Object.Instantiate(Resources.Load<GameObject>("AccountServices/UserDialogSystem"), p.transform);
                p.Installers = new[] { dialogs.GetComponent<MonoInstaller>() };
                p.ScriptableObjectInstallers = new[] { "SceneContextHierarchyScriptableInstaller", "AccountServicesScriptableInstaller" }
                    .Select(name => Resources.Load<ScriptableObjectInstaller>("AccountServices/" + name));
            };
            container = ProjectContext.Instance.Container;
            Player.Frame();
        }

        void OnLog(string message, string stack, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception) errors.Add(message);
        }

        public override void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            ProjectContext.Setup = null;
            base.Dispose();
        }

        [Fact]
        public void ProjectKernelStartsStorageLoginSessionAndProfiles()
        {
            Assert.Empty(errors);
            Assert.NotNull(container.Resolve<IFullDataStorage>());
            Assert.NotNull(container.Resolve<TalreLin.AccountServices.Login.LoginAccessControllerMultiplexer>());
            Assert.NotNull(container.Resolve<Ralvania.Profiles.Synchronization.ISyncProfileManager>());
            Assert.NotNull(container.Resolve<TalreLin.AccountServices.UserSession.IUserPlaySessionManager>());
        }
    }
}
