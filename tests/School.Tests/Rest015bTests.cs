// Tests of 015's profile context jobs (issue 14): consistency repair, reports, progression reset, sticker packs, teacher
// login and books, through the app's project context as the host installs it and a profile context as its scene holds it.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization;
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Profiles.Storage;
using TalreLin.School.Books;
using TalreLin.School.Commands;
using TalreLin.School.Core.Progression;
using TalreLin.School.Profiles;
using TalreLin.School.Reports;
using TalreLin.School.Stickers;
using TalreLin.School.Stickers.Packs;
using TalreLin.School.Storage;
using UnityEngine;
using UnityEngine.StandIn;
using VALROVIA.Backend.UserBackend;
using VALROVIA.Backend.UserBackend.Testing;
using VALROVIA.Glocalization;
using VALROVIA.Persistence;
using Xunit;
using Zenject;
using static VALROVIA.Persistence.FileBaseDataStorage;

namespace School.Tests
{
    public class Rest015bTests : EngineTest
    {
        readonly DiContainer app;
        readonly IProfile ann = new Profile("1", "Ann");
        readonly Sticker star = ScriptableObject.CreateInstance<Sticker>(), moon = ScriptableObject.CreateInstance<Sticker>();

        public Rest015bTests() : base(RepoPath("001_TalreLinAccountServices/Resources"), RepoPath("027_TalreLinAnalytics/Resources"), RepoPath("015_TalreLinSchool/Resources"), RepoPath("024_VALROVIAGlocalization/Resources"))
        {
            ProjectContext.Setup = School.Host.ProjectInstallers.Install;
            app = ProjectContext.Instance.Container;
            Player.Frame();
            star.name = "Star";
            moon.name = "Moon";
            star.Tags = new List<string> { "sky" };
            moon.Tags = new List<string> { "sky" };
        }

        public override void Dispose()
        {
            StaticContext.Clear();
            base.Dispose();
        }

        /// <summary>What the profile scene's context holds: its serialized settings and ProfileContextMonoInstaller (disk storage).</summary>
        class SceneSettings : Installer<SceneSettings>
        {
            readonly Rest015bTests test;
            public SceneSettings(Rest015bTests test) => this.test = test;
            public override void InstallBindings()
            {
                Container.BindInstance(new StickerManager.Settings { stickers = new List<Sticker> { test.star, test.moon }, stickerBundles = new List<StickerBundle>(),
                    stickerResources = new List<string>(), stickerBundleResources = new List<string>() });
                Container.BindInstance(new StickerPackManager.Settings { stickerPacks = new TextAsset("name;threshold;stickers;tags;forced\nFirst;2;;sky;\nLater;9;Moon;;") });
                Container.BindInstance(new ActivityReportManager.Settings { isEnabled = true });
            }
        }

        /// <summary>The profile context of Ann (selected in the profile manager) as the profile scene builds it.</summary>
        DiContainer ProfileContext()
        {
            app.Resolve<ISyncProfileManager>().AddAndSelect(ann);
            var installer = new GameObject("ProfileContext").AddComponent<ProfileContextMonoInstaller>();
            Serialized(installer, "storageMode", ProfileContextInstaller.StorageMode.Disk);
            var context = SceneContext.Create(UnityEngine.SceneManagement.SceneManager.GetActiveScene(), c =>
            {
                c.NormalInstallers = new InstallerBase[] { new SceneSettings(this) };
                c.Installers = new MonoInstaller[] { installer };
            }).Container;
            Player.Frame();
            return context;
        }

        string ProfileFile => ProfileStorageUtility.ProfileStoragePath(ann, "School");

        [Fact]
        public void ConsistencyRepairDropsMistypedStickerKeysAndKeepsTheReportQueue()
        {
            var file = new FileBaseDataStorage(new ObjectFileStorer(new TalreLin.School.Storage.JsonUtilitySerializer(), ProfileFile));
            file.Set(StickerPackManager.StorageKey, new StringWrapper("not a state"));
            file.SetString(ActivityReportManager.queueStorageKey, "[]");
            file.SetString(ActivityReportManager.queueCapacityReachedStorageKey, "3");
            file.Save();

            var storage = ProfileContext().ResolveId<IFullDataStorage>("Profile");
            Assert.False(storage.HasKey(StickerPackManager.StorageKey));
            Assert.Equal("3", storage.GetString(ActivityReportManager.queueCapacityReachedStorageKey));
        }
    }
}
