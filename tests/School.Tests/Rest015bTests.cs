// Tests of 015's profile context jobs: consistency repair, reports, progression reset, sticker packs, teacher
// login and books, clock words and the demo's account, through the app's project context as the host installs it and a profile context as its scene holds it.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization;
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Login.Controllers;
using TalreLin.AccountServices.Profiles.Storage;
using TalreLin.School.Books;
using TalreLin.School.Commands;
using TalreLin.School.Core.Achievements.Loaders;
using TalreLin.School.Core.Tools.NumberSound;
using TalreLin.School.Demo;
using TalreLin.School.Core.Progression;
using TalreLin.School.Profiles;
using TalreLin.School.Reports;
using TalreLin.School.Stickers;
using TalreLin.School.Stickers.Packs;
using TalreLin.School.Storage;
using TalreLin.Zenject.SceneContextHierarchy;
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
    /// <summary>
    /// Each test works on the host's app container. Tests that need Ann's profile first write files
    /// through ProfileFile or change app settings, then call ProfileContext, so the profile scene
    /// starts from that state.
    /// </summary>
    public class Rest015bTests : HostTest
    {
        /// <summary>
        /// Her id and name give ProfileStoragePath its file, so the file the tests seed and reread
        /// is the one her profile scene uses.
        /// </summary>
        readonly IProfile ann = new Profile("1", "Ann");

        /// <summary>
        /// Ann's profile context, loaded as her play session's start command loads it: the profile scene, whose context holds
        /// its settings and ProfileContextMonoInstaller (disk storage).
        /// </summary>
        DiContainer ProfileContext()
        {
            // Ann is added and selected before the scenes are registered and loaded, so the
            // context that loads below is hers.
            app.Resolve<ISyncProfileManager>().AddAndSelect(ann);
            // With disk storage, the profile's data lives in the file at ProfileFile. That lets
            // tests seed it before the load and read it again afterwards.
            RegisterProfileScene(diskStorage: true);
            // ScHubProgression is registered with an installer that binds nothing.
            SceneContext.RegisterScene("ScHubProgression", _ => { });
            return LoadProfileScene();
        }

        /// <summary>
        /// Runs the async load to completion with SyncFrames and returns the new scene context's
        /// container. Calling it a second time builds a fresh context from what the first one
        /// saved, which the sticker pack test relies on.
        /// </summary>
        DiContainer LoadProfileScene() =>
            SyncFrames.Run(app.Resolve<SceneContextLoader>().LoadSceneAsync("ProfileContext",
                UnityEngine.SceneManagement.LoadSceneMode.Single, LoadSceneRelationship.None)).Context.Container;

        /// <summary>
        /// Tests wrap this path in a FileBaseDataStorage with the same JsonUtilitySerializer,
        /// either to write state before the scene loads or to read back what it saved.
        /// </summary>
        string ProfileFile => ProfileStorageUtility.ProfileStoragePath(ann, "School");

        [Fact]
        public void ConsistencyRepairDropsMistypedStickerKeysAndKeepsTheReportQueue()
        {
            var file = new FileBaseDataStorage(new ObjectFileStorer(new TalreLin.School.Storage.JsonUtilitySerializer(), ProfileFile));
            file.Set(StickerPackManager.StorageKey, new StringWrapper("not a state"));
            file.SetString(ActivityReportManager.queueStorageKey, "[]");
            file.SetString(ActivityReportManager.queueCapacityReachedStorageKey, "3");
            // The file is saved before ProfileContext, so the profile storage starts from exactly
            // this content.
            file.Save();

            // The "Profile" id picks the profile's storage out of the IFullDataStorage bindings;
            // the books test resolves the "App" one.
            var storage = ProfileContext().ResolveId<IFullDataStorage>("Profile");
            Assert.False(storage.HasKey(StickerPackManager.StorageKey));
            Assert.Equal("3", storage.GetString(ActivityReportManager.queueCapacityReachedStorageKey));
        }

        [Fact]
        public void AMistypedStatusResetsTheWholeProfile()
        {
            var file = new FileBaseDataStorage(new ObjectFileStorer(new TalreLin.School.Storage.JsonUtilitySerializer(), ProfileFile));
            file.Set(StatusManager.storageKey, new StringWrapper("not a status"));
            file.SetString(ActivityReportManager.queueCapacityReachedStorageKey, "3");
            file.Save();

            var storage = ProfileContext().ResolveId<IFullDataStorage>("Profile");
            Assert.False(storage.HasKey(ActivityReportManager.queueCapacityReachedStorageKey));
        }

        [Fact]
        public void ReportsPublishedOfflineAreKeptInTheProfileAndSentOnceTheUserLogsIn()
        {
            var profile = ProfileContext();
            var storage = profile.ResolveId<IFullDataStorage>("Profile");
            // Only "Addition_1" is checked afterwards: first inside the stored queue text, then in
            // the report the backend receives.
            profile.Resolve<ActivityReportManager>().Publish(new ActivityReport("1", "Addition", "Addition_1", "Adding", 2, true, 30, System.DateTime.UtcNow, 3, "1.0"));
            Assert.Contains("Addition_1", storage.GetString(ActivityReportManager.queueStorageKey));

            // The connection checker is pointed at the local server so the login can go through.
            // The report itself is checked in BackendStub, not on the server.
            using var server = LocalServer.Server.Start();
            app.Resolve<TalreLin.AccountServices.Backend.ConnectionChecker.Settings>().endpoint = server.BaseUri.ToString();
            app.Resolve<IUserTypeManager>().UserType = UserType.Student;
            SyncFrames.Run(app.Resolve<LoginAccessControllerMultiplexer>().Login());
            // The five frames after the synchronous login come before the asserts, giving the
            // queued report time to go out.
            Player.RunFrames(5);
            // Assert.Single makes sure the queued report arrives exactly once.
            Assert.Equal("Addition_1", Assert.Single(app.Resolve<BackendStub>().Reports).activityConfigurationName);
            // Once the report has been sent, the queue is stored as the empty list "[]".
            Assert.Equal("[]", storage.GetString(ActivityReportManager.queueStorageKey));
        }

        [Fact]
        public void ResetProgressionWipesStarsProgressAndStickersAndRaisesTheStatusVersion()
        {
            var profile = ProfileContext();
            var status = profile.Resolve<StatusManager>();
            status.SetActivityStars("1.1.Sushi_Quiz", 3);
            // The version is read after SetActivityStars, so the +1 checked below counts only the
            // reset's own raise.
            var version = status.Status.version;
            profile.Resolve<ProgressionStatusManager>().SetProgression(new TalreLin.School.Core.Activities.ActivityProgression { name = "Sushi_Quiz", stars = 3 });
            profile.Resolve<StickerInstanceManager>().CreateStickerInstance(profile.Resolve<StickerManager>().GetSticker("Star"));

            // Ann plays (as her session's start command leaves it) when she asks for the reset.
            typeof(ProfileSession).GetProperty("PlaySession").SetValue(profile.Resolve<IProfileSession>(), new ProfilePlaySession(ann));

            SyncFrames.Run(profile.Resolve<TalreLin.AccountServices.Commands.IResetProgressionCommand>().Execute());
            Assert.Equal(0, status.GetActivityStars("1.1.Sushi_Quiz"));
            Assert.Equal(version + 1, status.Status.version);
            Assert.False(profile.Resolve<ProgressionStatusManager>().HasProgression("Sushi_Quiz"));
            // A fresh storage loaded from the same file shows the cleared sticker instances were
            // also saved, not only emptied in memory.
            var saved = new FileBaseDataStorage(new ObjectFileStorer(new TalreLin.School.Storage.JsonUtilitySerializer(), ProfileFile));
            saved.Load();
            Assert.Empty(saved.Get<StickerInstanceManagerState>(StickerInstanceManager.StorageKey).Instances);
        }

        [Fact]
        public void StarsUnlockStickerPacksFilledByTagWithoutOwnedStickersAndTheirCollectionIsKept()
        {
            // The shipped table: "First" from one completed activity, filled by tag; "Second" from three, holding the moon.
            var profile = ProfileContext();
            var packs = profile.Resolve<StickerPackManager>();
            var stickers = profile.Resolve<StickerManager>();
            // With 2 and Star owned, exactly one pack comes out. 2 is past First's one activity
            // but short of Second's three.
            var first = Assert.Single(packs.ObtainStickerPacksToRecollect(2, new[] { stickers.GetSticker("Star") }));
            Assert.Equal("First", first.name);
            // First is filled with Moon rather than Star, because stickers already owned are left
            // out.
            Assert.Equal(new[] { stickers.GetSticker("Moon") }, first.StickersPopulated);
            first.SetRecollected(true);

            // A second load of the profile scene gives a new manager, which must read the
            // recollected flag back from the profile.
            var reloaded = LoadProfileScene().Resolve<StickerPackManager>();
            Assert.True(reloaded.GetStickerPack("First").GetRecollected());
            // With 9, both thresholds are passed, yet only Second is listed because First is
            // already recollected.
            Assert.Equal(new[] { "Second" }, reloaded.ObtainStickerPacksToRecollect(9).Select(pack => pack.name));
        }

        [Fact]
        public void TeacherLoginTakesBackTheProfilesWhoseFilesWereLeftAndTurnsTeacherModeOn()
        {
            var folder = TalreLin.School.Products.ProductFilesDataStorage.GetProductStorageFolderPath(app.Resolve<TalreLin.School.Products.IProductInfo>());
            Directory.CreateDirectory(folder);
            // The file holds only "{}", so the id "7" checked below can only come from the file
            // name profile_7.json.
            File.WriteAllText(Path.Combine(folder, "profile_7.json"), "{}");
            app.Resolve<IUserTypeManager>().UserType = UserType.Teacher;
            app.Resolve<AuthenticatorStub>().UserId = "teacher";

            var teacher = app.Resolve<TeacherLoginAccessController>();
            // The app resolves the teacher controller to the School's own subclass.
            Assert.IsType<TalreLin.School.LoginAccess.SchoolTeacherLoginAccessController>(teacher);
            // The returned account's Id is the stub's user id.
            Assert.Equal("teacher", SyncFrames.Run(teacher.Login()).Id);
            Assert.NotNull(app.Resolve<ISyncProfileManager>().Get("7"));
            Assert.True(app.Resolve<TalreLin.AccountServices.TeacherAccess.TeacherMode>().Active);
        }

        [Fact]
        public void ClockWordsAndTimeGoalsAreSaidInTheAppsLocale()
        {
            var locales = app.Resolve<LocaleManager>();
            var clock = new NumberTimeManager();
            // Join(false) gives lowercase words here, while the achievement's description below
            // begins with a capital.
            Assert.Equal("fifteen minutes to ten", clock.GetTime(new System.DateTime(2000, 1, 1, 9, 45, 0), locales.CurrentLocaleUI.CultureInfo).Join(false));
            Assert.Equal("Fifteen minutes to ten", ((VALROVIA.Achievements.Achievement)new AchievementTextBasedLoader().Load("timetext_WHATIS_9h45")).Description);
            // The French reading passes CurrentLocaleUI after the switch, so the culture always
            // comes from the locale manager, not from the clock.
            locales.SetLocaleUI("fr-FR");
            Assert.Equal("huit heures et quarante minutes", clock.GetTime(new System.DateTime(2000, 1, 1, 8, 40, 0), locales.CurrentLocaleUI.CultureInfo).Join(false));
        }

        [Fact]
        public void TheDemoReadsTreatmentsForTheAccountIdChosenInTheProductMenu()
        {
            // As the product menu binds its demo settings at launch, after "Set account" with "demo-7".
            StaticContext.Container.BindInstance(new DemoManagerInstaller.Settings { useCustomAccountID = true, customAccountID = "demo-7" });
            // A Register treatment for this major version is reported under demo-7. The account id
            // is then cleared, so the later teacher login does not start from it.
            var treatments = app.Resolve<TalreLin.Treatments.TreatmentsManager>();
            treatments.SetAccountID("demo-7");
            treatments.ReportTreatment($"Teachers.Demo{TalreLin.Analytics.AppInfoUtility.GetVersionMajor()}.Register");
            treatments.SetAccountID(null);
            app.Resolve<IUserTypeManager>().UserType = UserType.Teacher;
            app.Resolve<AuthenticatorStub>().UserId = "teacher";
            // The scene's demo controller, injected before its Awake as the scene context does.
            var item = new GameObject("DemoController");
            // The object stays inactive until Inject has filled the controller, so its Awake sees
            // the injected fields.
            item.SetActive(false);
            app.Inject(item.AddComponent<DemoController>());
            item.SetActive(true);
            // One frame runs before the login.
            Player.Frame();

            SyncFrames.Run(app.Resolve<TeacherLoginAccessController>().Login());
            // The subscription reported under demo-7 is found even though the teacher's user id is
            // "teacher", because the bound settings choose the custom account id.
            Assert.True(app.Resolve<DemoManager>().UserHasSubscribedDemo);
        }

        [Fact]
        public void BooksAreListedFromTheContentHostThenFromTheAppStorageAndMapEveryPage()
        {
            using var server = LocalServer.Server.Start();
            BookInfoFetcher.root = server.BaseUri.ToString();
            // Two bundles are served: Story1 at the root of the version folder and Story2 under
            // fr-FR/. The server log counts every request made.
            foreach (var (folder, book) in new[] { ("", "Story1"), ("fr-FR/", "Story2") })
                server.Map("GET", $"/{TalreLin.Analytics.AppInfoUtility.GetVersionMajor()}/School/Gym/{folder}BookInfoBundle.json", _ => LocalServer.Response.Text(
                    "{\"books\":[{\"bookName\":\"" + book + "\",\"pageFormat\":\"" + book + "_{0}\",\"pathFormat\":\"story/{0}.jpg\",\"firstPageIndex\":3,\"lastPageIndex\":4}]}"));
            // Every fetcher built by Fetcher shares this App storage, which is how the second one
            // finds the list stored by the first.
            var storage = app.ResolveId<IFullDataStorage>("App");
            BookInfoFetcher Fetcher() => new BookInfoFetcher("School", storage, app.Resolve<LocaleManager>());
            var fetcher = Fetcher();
            fetcher.Initialize();
            // Page names come from pageFormat with the index, and paths from pathFormat. Index 4
            // gives "Story1_4", which maps to "story/4.jpg".
            var manifest = Manifest.CreateFromBookInfoFetcher(fetcher);
            Assert.Equal("story/4.jpg", manifest["Story1_4"]);
            Assert.Equal(new[] { BookName.Story1 }, fetcher.GetAllBookName());

            var cached = Fetcher();
            cached.Initialize();
            // The pages run from firstPageIndex 3 to lastPageIndex 4 inclusive, which gives a
            // PageCount of 2.
            Assert.Equal(2, Assert.Single(cached.GetAllBookInfo()).PageCount);
            // Still only one request, because the second fetcher read the list from storage.
            Assert.Single(server.Log);

            // Another profile's language: its own list is fetched, not the one stored for the first; a forced refresh fetches again.
            app.Resolve<LocaleManager>().SetLocaleUI("fr-FR");
            var french = Fetcher();
            french.Initialize();
            Assert.Equal(new[] { BookName.Story2 }, french.GetAllBookName());
            french.Initialize(forceRefresh: true);
            // Three requests in all: the default list, the French list and the forced refresh.
            Assert.Equal(3, server.Log.Count);
        }
    }
}
