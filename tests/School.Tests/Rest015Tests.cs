// Tests of 015's save files and profile context: through the classes as their installers bind them.
using System.IO;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization;
using Ralvania.Profiles.Synchronization.State;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.Profiles.Storage;
using TalreLin.AccountServices.Storage;
using TalreLin.School.App.Installers;
using TalreLin.School.Localization.Bridge;
using TalreLin.School.Products;
using TalreLin.School.Profiles;
using TalreLin.School.Storage;
using TalreLin.Transitions;
using UnityEngine;
using VALROVIA.Glocalization;
using VALROVIA.Persistence;
using Xunit;
using Zenject;
using StateCommit = TalreLin.School.Profiles.ProfileStateManager.Commit;

namespace School.Tests
{
    /// <summary>
    /// Each test starts from a new container that holds the product info, an in-memory store and a
    /// JsonUtility serializer, and installs on top only what it exercises.
    /// </summary>
    public class Rest015Tests : EngineTest
    {
        /// <summary>
        /// The product's Name goes into the profile file path, and the product storage folder path
        /// is computed from this object.
        /// </summary>
        readonly ProductInfo product = new ProductInfo("School", "School", 2024);
        readonly DiContainer container = new DiContainer();
        /// <summary>
        /// Tests seed and inspect this store directly, with no file behind it.
        /// </summary>
        readonly MemoryDataStorage storage = new MemoryDataStorage();

        public Rest015Tests() : base(RepoPath("001_TalreLinAccountServices/Resources"), RepoPath("027_TalreLinAnalytics/Resources"), RepoPath("015_TalreLinSchool/Resources"), RepoPath("024_VALROVIAGlocalization/Resources"))
        {
            container.Bind<IProductInfo>().FromInstance(product);
            container.Bind<IFullDataStorage>().FromInstance(storage);
            container.BindInterfacesAndSelfTo<JsonUtilitySerializer>().AsSingle();
        }

        /// <summary>The offline profile manager and its sessions (as the account services install them), with Ann playing.</summary>
        IProfile OfflineProfiles()
        {
            ((TalreLin.AccountServices.Installers.StandaloneScriptableInstaller)Resources.Load("AccountServices/OfflineProfileManagerScriptableInstaller")).Install(container);
            container.BindInstance(new ProfileSessionCommandManager.Session.Settings());
            container.Bind<ITransitioner>().FromInstance(ScriptableObject.CreateInstance<ScriptableSceneTransitioner>());
            var manager = container.Resolve<ISyncProfileManager>();
            // The session manager is resolved before Ann is added; the next test uses the opposite
            // order.
            container.Resolve<IProfileSessionManager>();
            manager.AddAndSelect(new Profile("1", "Ann"));
            return manager.Current;
        }

        [Fact]
        public void ProfilesAlreadySavedGetTheirSessionWhenTheSessionManagerIsMade()
        {
            ((TalreLin.AccountServices.Installers.StandaloneScriptableInstaller)Resources.Load("AccountServices/OfflineProfileManagerScriptableInstaller")).Install(container);
            container.BindInstance(new ProfileSessionCommandManager.Session.Settings());
            container.Bind<ITransitioner>().FromInstance(ScriptableObject.CreateInstance<ScriptableSceneTransitioner>());
            // Ann is added before anything asks for ProfileSessionCommandManager, so her session
            // has to come from what is already saved when the manager is made.
            container.Resolve<ISyncProfileManager>().AddAndSelect(new Profile("1", "Ann"));

            // Assert.Single fails on zero sessions and on two, so a profile counted twice would
            // show.
            var session = Assert.Single(container.Resolve<ProfileSessionCommandManager>().Sessions);
            Assert.IsType<ProfileSessionCommandManager.Session>(session);
        }

        [Fact]
        public void AppSaveFileIsWipedWhenTheMajorVersionRisesAndKeptOtherwise()
        {
            // Because the binding is transient, each Resolve makes a new initializer, so each run
            // sees the Settings bound later in the test.
            container.Bind<DataStorageInitializer>().AsTransient();
            // The stored major is 0, which is below the current one; the test expects it to read 1
            // after the run.
            storage.Set(DataPersistenceCleaner.storageKey, new DataPersistenceCleaner.VersionState { Major = 0 });
            storage.SetString("greeting", "hello");
            PlayerPrefs.SetInt("seen", 1);
            var folder = ProductFilesDataStorage.GetProductStorageFolderPath(product);
            Directory.CreateDirectory(folder);
            // Saved data of three kinds: a storage key, a PlayerPrefs key and a file in the
            // product folder.
            File.WriteAllText(Path.Combine(folder, "profile_1.json"), "{}");

            // A single Initialize wipes all three kinds and stores the new major.
            container.Resolve<DataStorageInitializer>().Initialize();
            Assert.False(storage.HasKey("greeting"));
            Assert.False(PlayerPrefs.HasKey("seen"));
            Assert.Empty(Directory.GetFiles(folder));
            Assert.Equal(1, storage.Get<DataPersistenceCleaner.VersionState>(DataPersistenceCleaner.storageKey).Major);

            storage.SetString("greeting", "again");
            // The stored major now equals the current one, so the new greeting survives.
            container.Resolve<DataStorageInitializer>().Initialize();
            Assert.Equal("again", storage.GetString("greeting"));

            // cleanSave wipes the data even when the major did not rise.
            container.BindInstance(new DataStorageInitializer.Settings { cleanSave = true });
            container.Resolve<DataStorageInitializer>().Initialize();
            Assert.False(storage.HasKey("greeting"));
        }

        [Fact]
        public void ProfileContextPlaysTheCurrentProfileAndItsFileGoesWithIt()
        {
            var ann = OfflineProfiles();
            // A child of container, as the profile context is, so it resolves the profile manager
            // from its parent.
            var profileContext = container.CreateSubContainer();
            ProfileSessionInstaller.Install(profileContext);
            profileContext.BindInterfacesTo<ProfileStorageRemover>().AsSingle();

            Assert.Same(ann, profileContext.Resolve<IProfile>());
            Assert.Same(ann, profileContext.Resolve<IProfileSession>().Profile);
            // The profile context's session is the same object the app's session manager hands out
            // for Ann.
            Assert.Same(profileContext.Resolve<IProfileSession>(), container.Resolve<IProfileSessionManager>().GetOrCreate(ann));

            var file = ProfileStorageUtility.ProfileStoragePath(ann, product.Name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "{}");
            // Initialize runs before the removal; removing Ann from the manager then has to take
            // her file with it.
            profileContext.Resolve<IInitializable>().Initialize();
            container.Resolve<ISyncProfileManager>().Remove(ann);
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void AStoredStickerPackEntryOfAnotherTypeCountsAsNoStickerProgress()
        {
            var state = new DataPersistenceObjectModel();
            // Stickers/Packs holds a StatusInfo instead of a sticker pack entry, and the commit
            // reads that as 0 progress rather than failing.
            state.GetData()["Stickers/Packs"] = new TalreLin.School.Core.Progression.StatusInfo();
            Assert.Equal(0, new StateCommit(state).StickerProgression);
        }

        [Fact]
        public void ProfileStateIsACommitRankedByProgressionAndRestoringNoneDeletesTheFile()
        {
            var ann = OfflineProfiles();
            container.Bind<IDataStorageManager>().FromInstance(new DataStorageManager(new DataStorageManager.Settings(), null));
            ScriptableObject.CreateInstance<ProfileStateManagerInstaller>().Install(container);
            var session = container.Resolve<IProfileSessionManager>().GetOrCreate(ann);
            // The factory makes Ann's state manager from her session.
            var state = container.Resolve<IFactory<IProfileSession, IProfileStateManager>>().Create(session);

            var commit = new StateCommit(state.GetState());
            // A fresh state has a progression of 0.
            Assert.Equal(0, commit.Progression);
            // Same data with a copied metadata dictionary whose progression key is 5; copying
            // leaves the metadata of commit untouched.
            var ahead = new StateCommit(new Ralvania.Synchronization.Commit(commit.Data, new System.Collections.Generic.Dictionary<string, string>(commit.Metadata) { [StateCommit.progressionKey] = "5" }));
            // Higher progression ranks first: 5 against 0 gives -1 one way and 1 the other.
            Assert.Equal(-1, ahead.CompareTo(commit));
            Assert.Equal(1, commit.CompareTo(ahead));

            var file = ProfileStorageUtility.ProfileStoragePath(ann, product.Name);
            // Only the folder is made here; SetState writes the file.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            state.SetState(ahead);
            Assert.True(File.Exists(file));
            // Restoring null deletes the file rather than writing an empty one.
            state.SetState(null);
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void ALostProfileFileThatTheCloudRefusesIsDeletedAndNotAdded()
        {
            var backend = new ProfileBackendStub(1, 0f);
            var client = new ProfileClientStub(backend.CloudService, backend.ProfileService, 10);
            // The network stub answers with 401 Unauthorized.
            backend.NetworkStub.HttpStatusCode = TalreLin.Net.Http.HttpStatusCode.Unauthorized;
            var folder = ProductFilesDataStorage.GetProductStorageFolderPath(product);
            Directory.CreateDirectory(folder);
            // profile_0.json is a file for a profile that the client's manager does not hold.
            var file = Path.Combine(folder, "profile_0.json");
            File.WriteAllText(file, "{}");

            // The retriever offers the file to the cloud; when the cloud refuses, the file is
            // deleted and no profile is added to the manager.
            SyncFrames.Run(new ProfileStorageRetriever(client.Manager, client.Manager, product).RetrieveLostProfiles());
            Assert.False(File.Exists(file));
            Assert.Empty(client.Manager);
        }

        [Fact]
        public void TheShippedProductsLocalizationModuleFollowsTheUiLocale()
        {
            var product = Resources.Load<Product>("School/Product");
            var glocalization = (ScriptableObjectInstaller)Resources.Load("Glocalization/GlocalizationScriptableInstaller");
            // A scene context on the active scene with only the glocalization installer.
            var context = SceneContext.Create(UnityEngine.SceneManagement.SceneManager.GetActiveScene(), c => c.ScriptableObjectInstallers = new[] { glocalization }).Container;
            context.BindInstance(product);
            context.BindInterfacesAndSelfTo<ProductLocalizationLoader>().AsSingle();
            // Locales and modules are paired by index: module 0 goes with locale 0, which is en,
            // and module 1 goes with fr.
            Glocale en = product.LocaleSettings.Locales[0], fr = product.LocaleSettings.Locales[1];
            LocalizationModule enModule = product.ProductLocalizationModules[0].localizationModule, frModule = product.ProductLocalizationModules[1].localizationModule;

            var loader = context.Resolve<ProductLocalizationLoader>();
            loader.OnLocaleSet(en, en);
            Assert.Contains(enModule, en.LocalizationModules);
            // Moving from en to fr takes en's module out of en's list and puts fr's module into
            // fr's.
            loader.OnLocaleSet(en, fr);
            Assert.DoesNotContain(enModule, en.LocalizationModules);
            Assert.Contains(frModule, fr.LocalizationModules);
        }
    }
}
