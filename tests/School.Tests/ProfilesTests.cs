/*
 * Tests the profile layer at two levels. ProfilesTests drives ProfileManager, its stored state,
 * the session stub and the state manager stub with plain objects, under a fresh engine per test.
 * ProfileScreensTests runs under the host's project context and builds each screen's objects by
 * hand, as the scene would hold them, with Row, List and Press as shared builders. It then clicks
 * their buttons and waits on frames through SyncFrames. The main menu test goes on through the
 * profile scene to the hub and checks which profile's storage file a saved star reaches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Storage;
using Ralvania.Profiles.Synchronization.State;
using Ralvania.Synchronization;
using TalreLin.AccountServices.MainMenu;
using static TalreLin.AccountServices.Profiles.ProfileExtensions;
using TalreLin.AccountServices.Profiles.Views;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using valrovia.ViewSystem;
using VALROVIA.Persistence;
using Xunit;

namespace School.Tests
{
    /// <summary>
    /// Runs on EngineTest with no resource folders, so each test only gets a fresh persistent-data
    /// folder and reset player.
    /// </summary>
    public class ProfilesTests : EngineTest
    {

        [Fact]
        public void ProfileManagerAddsSelectsRemovesWithinItsCapacity()
        {
            var manager = new ProfileManager();
            var ann = new Profile("1", "Ann");
            // AddAndSelect makes Ann current; a plain Add of Bob leaves her current, and another
            // profile with Bob's id "2" is refused with ProfileException whatever its nickname.
            manager.AddAndSelect(ann);
            manager.Add(new Profile("2", "Bob"));
            Assert.Same(ann, manager.Current);
            Assert.Throws<ProfileException>(() => manager.Add(new Profile("2", "again")));

            // Bob is selected before Ann is removed, so one profile remains and it is current.
            manager.Current = manager.Get("2");
            manager.Remove(ann);
            Assert.Equal("Bob", manager.Single().Nickname);
            Assert.Equal("Bob", manager.Current.Nickname);

            // With one profile already held, capacity 1 blocks a further Add, and a capacity of 0
            // is out of range.
            manager.Capacity = 1;
            Assert.Throws<ProfileException>(() => manager.Add(new Profile("3", "Cid")));
            Assert.Throws<ArgumentOutOfRangeException>(() => manager.Capacity = 0);
        }

        [Fact]
        public void SettingAProfilesGroupsToItsOwnGroupsKeepsThem()
        {
            var ann = new Profile("1", "Ann");
            ann.SetGroups(new[] { new VALROVIA.Backend.UserBackend.GroupInfo { Id = "g1" } });
            ann.SetGroups(ann.GetGroups()); // as the backend sync leaves the groups of a user who is no teacher, parent or student
            // Exactly one group remains, with its id, after the groups are read back and set
            // again.
            Assert.Equal("g1", Assert.Single(ann.GetGroups()).Id);
        }

        [Fact]
        public void ProfileManagerStateIsStoredAndLoadedBack()
        {
            // The file lies in the persistent data path, which EngineTest makes fresh for each
            // test.
            var file = Path.Combine(Application.persistentDataPath, "profiles.json");
            var manager = new ProfileManager();
            var storage = new FileBaseDataStorage(new ObjectFileStorer(new JsonSerializor(), file));
            // The storer is initialized on the empty manager before the profiles are added; Save
            // then writes both profiles, with Bob current, to the file.
            new ProfileManagerStorer(manager, manager, storage).Initialize();
            manager.Add(new Profile("1", "Ann"));
            manager.AddAndSelect(new Profile("2", "Bob"));
            storage.Save();

            var loaded = new ProfileManager();
            var loadedStorage = new FileBaseDataStorage(new ObjectFileStorer(new JsonSerializor(), file));
            // The new storage loads the file before its storer is made; the new manager then holds
            // both profiles in their order with Bob's id current.
            loadedStorage.Load();
            new ProfileManagerStorer(loaded, loaded, loadedStorage).Initialize();
            Assert.Equal(new[] { "Ann", "Bob" }, loaded.Select(p => p.Nickname));
            Assert.Equal("2", loaded.Current.Id);
        }

        [Fact]
        public void ProfileSessionsStartReloadAndQuit()
        {
            var manager = new ProfileManager();
            // The stub session manager follows the profile manager: after two profiles are added
            // it lists two sessions.
            var sessions = new ProfileSessionManagerStub(manager);
            var ann = new Profile("1", "Ann");
            var bob = new Profile("2", "Bob");
            manager.Add(ann);
            manager.Add(bob);
            Assert.Equal(2, sessions.Sessions.Count());

            // SyncFrames.Run drives each task to its result; Reload gives back a session object
            // other than the one Start returned.
            var play = SyncFrames.Run(sessions.Start(ann));
            Assert.True(sessions.IsPlaying(ann));
            Assert.NotSame(play, SyncFrames.Run(sessions.Reload(ann)));

            // Starting one profile tears down the others' sessions.
            SyncFrames.Run(sessions.Start(bob));
            Assert.False(sessions.IsPlaying(ann));
            Assert.Same(bob, sessions.GetCurrent().Profile);
            // Quit hands back Bob's session no longer playing, and after it no session is current.
            Assert.False(SyncFrames.Run(sessions.Quit(bob)).IsPlaying);
            Assert.Null(sessions.GetCurrent());

            // Removing Ann from the profile manager removes her session too.
            manager.Remove(ann);
            Assert.False(sessions.TryGet(ann, out _));
        }

        [Fact]
        public void StateManagerStubNotifiesItsObservers()
        {
            var manager = new ProfileManager();
            var profile = new Profile("1", "Ann");
            manager.Add(profile);
            // The factory takes a session manager over the same profile manager and makes Ann's
            // state manager.
            var stateManager = new ProfileStateManagerStub.Factory(new ProfileSessionManagerStub(manager)).Create(profile);
            var seen = new List<ICommit>();
            stateManager.Subscribe(UniRx.Observer.Create<ICommit>(seen.Add));

            // The same commit instance reaches the observer, and only once.
            var commit = new Commit(new byte[] { 1 }, new Dictionary<string, string>());
            stateManager.UpdateState(commit);
            Assert.Same(commit, seen.Single());
        }

        [Fact]
        public void ProfileManagerMadeFromProfilesTakesAnotherProfile()
        {
            // Profiles given to the constructor come first, and Add appends after them.
            var manager = new ProfileManager(new IProfile[] { new Profile("1", "Ann") });
            manager.Add(new Profile("2", "Bob"));
            Assert.Equal(new[] { "Ann", "Bob" }, manager.Select(p => p.Nickname));
        }
    }

    /// <summary>The profile screens on the host's offline School account services, their objects made as the scene holds them.</summary>
    public class ProfileScreensTests : HostTest
    {
        /// <summary>
        /// Both pass straight on to Claim001Tests' helpers of the same names.
        /// </summary>
        static T Make<T>(Transform at, params (string field, object value)[] fields) where T : Component => Claim001Tests.Make<T>(at, fields);
        static T Get<T>(object item, string field) => Claim001Tests.Get<T>(item, field);

        /// <summary>A profile row as its prefab holds it: name, avatar and its actions.</summary>
        internal static ProfileListItemView Row(params string[] actionNames)
        {
            var assets = new GameObject("Assets"); // a prefab never wakes; its clones do
            assets.SetActive(false);
            // The row and its parts are made under the inactive Assets object; each named action
            // gets its own button and icon.
            var row = Make<ProfileListItemView>(assets.transform);
            var actions = new GameObject("Actions", typeof(RectTransform));
            actions.transform.SetParent(row.transform);
            foreach (var action in actionNames)
                Make<ProfileListItemActionView>(actions.transform, ("action", action), ("button", Make<Button>(row.transform)), ("icon", Make<Image>(row.transform)));
            // The row's serialized fields point at its parts, with an empty ProfileViewData as its
            // profile.
            return Claim001Tests.Set(row, ("canvasGroup", Make<CanvasGroup>(row.transform)), ("profileName", Make<Text>(row.transform)), ("profileAvatar", Make<Image>(row.transform)),
                ("actionContainer", actions.transform), ("profile", new ProfileViewData()));
        }

        /// <summary>A scrolling list of profile rows.</summary>
        internal static ProfileListView List(Transform at, ProfileListItemView row)
        {
            // The content is a grid under a ScrollRect; the row from Row serves as the item
            // prefab, and the empty message is turned on.
            var content = new GameObject("Content", typeof(RectTransform), typeof(GridLayoutGroup));
            content.transform.SetParent(at);
            var scroll = Make<ScrollRect>(at);
            scroll.content = (RectTransform)content.transform;
            return Make<ProfileListView>(at, ("scrollRect", scroll), ("fadeEmptyMessage", Make<CanvasGroup>(at)), ("fadeContent", Make<CanvasGroup>(at)),
                ("settings", new ProfileListView.Settings { profileListItemPrefab = row, emptyMessageEnabled = true }));
        }

        internal static void Press(ProfileListItemView row, string action)
        {
            Player.RunFrames(2); // a new row hooks its actions in Start
            // The click goes to the button of the action view that the row returns for this action
            // name.
            Get<Button>(row.GetAction(action), "button").onClick.Invoke();
        }

        [Fact]
        public void ALocalProfileIsCreatedRenamedAndDeletedFromTheManagementScreen()
        {
            var profiles = app.Resolve<Ralvania.Profiles.Synchronization.ISyncProfileManager>();
            Button create = null;
            ProfileListView list = null;
            ProfileEditorView creator = null, editor = null;
            // The scene callback makes a main camera, a list whose rows offer edit, delete and
            // synchronize, a create button, a creator that randomizes the avatar on open, an
            // editor, and the management controller that ties them together.
            Zenject.SceneContext.Create(UnityEngine.SceneManagement.SceneManager.GetActiveScene(), context =>
            {
                var at = context.transform;
                Make<Camera>(at).tag = "MainCamera";
                list = List(at, Row("edit", "delete", "synchronize"));
                (create, creator, editor) = (Make<Button>(at), Claim001Tests.Editor(at, randomizeAvatarOnOpen: true), Claim001Tests.Editor(at));
                Make<TalreLin.AccountServices.Profiles.Controller.ProfileManagementController>(at, ("importController", Make<TalreLin.AccountServices.Profiles.Controller.ProfileImportController>(at,
                    ("importLaunchButton", Make<Button>(at)))), ("backButton", Make<Button>(at)), ("createProfileButton", create), ("profileList", list), ("creatorView", creator), ("editorView", editor));
            });
            // Two frames let the new objects start before the create button is checked.
            Player.RunFrames(2);

            Assert.True(create.gameObject.activeSelf);
            create.onClick.Invoke();
            // The test waits until the creator is visible and runs one more frame before reading
            // its validate button.
            SyncFrames.Run(Cysharp.Threading.Tasks.UniTask.WaitUntil(() => creator.Visible));
            Player.Frame();
            Assert.False(Get<Button>(creator, "validate").interactable); // a blank name
            // Outer spaces are trimmed and the inner run of spaces collapsed, so "  Cleo   Lee "
            // is stored as "Cleo Lee", and the new profile gets an avatar the bundle knows.
            Get<InputField>(creator, "profileName").text = "  Cleo   Lee ";
            Get<Button>(creator, "validate").onClick.Invoke();
            var cleo = profiles.Single();
            Assert.Equal("Cleo Lee", cleo.Nickname);
            Assert.NotNull(app.Resolve<ProfileAvatarBundle>().GetAvatar(TalreLin.AccountServices.Profiles.ProfileExtensions.GetAvatar(cleo)));
            // The new profile's row is kept; the rename and delete steps below press its actions.
            var row = list.GetProfileItem(cleo.Id);

            Press(row, "edit");
            SyncFrames.Run(Cysharp.Threading.Tasks.UniTask.WaitUntil(() => editor.Visible));
            Get<InputField>(editor, "profileName").text = "Cleo";
            Get<Button>(editor, "validate").onClick.Invoke();
            // The rename reaches the row's data only after frames pass, hence the wait before the
            // stored nickname is checked.
            SyncFrames.Run(Cysharp.Threading.Tasks.UniTask.WaitUntil(() => row.Profile.name == "Cleo"));
            Assert.Equal("Cleo", profiles.Single().Nickname);

            Press(row, "delete");
            // Delete asks for confirmation: the warning built for "Cleo" is answered with Ok,
            // after which both the profile and its row go.
            AccountServicesTests.Answer(TalreLin.AccountServices.Localization.LegacyLocalizationManager.Get("TalreLin.Profiles.Delete.Warn.Message", "Cleo"), "Ok");
            SyncFrames.Run(Cysharp.Threading.Tasks.UniTask.WaitUntil(() => !profiles.Any() && !list.ContainsProfileItem(cleo.Id)));
        }

        [Fact]
        public void TheProfileSelectorShowsTheSelectedProfilesName()
        {
            // The menu stays inactive while the selector is made; its name view writes to the text
            // made here.
            var at = new GameObject("Menu").transform;
            at.gameObject.SetActive(false);
            var text = Make<Text>(at);
            var selector = Make<ProfileSelectorView>(at, ("launch", Make<Button>(at)), ("previous", Make<Button>(at)), ("next", Make<Button>(at)), ("profiles", new List<ProfileViewData>()),
                ("avatar", Make<ProfileAvatarView>(at, ("image", Make<Image>(at)))), ("name", Make<ProfileNameView>(at, ("text", text))));
            // Selecting by id "2" shows Ben's name in that text.
            selector.Populate(new[] { new ProfileViewData { id = "1", name = "Ann" }, new ProfileViewData { id = "2", name = "Ben" } });
            selector.SelectProfile("2");
            Assert.Equal("Ben", text.text);
        }

        [Fact]
        public void TheMainMenuListsThePupilsAndStartsTheOneChosen()
        {
            var profiles = app.Resolve<Ralvania.Profiles.Synchronization.ISyncProfileManager>();
            // Two pupils are added before the session starts; the profile scene keeps its storage
            // on disk, and the hub scene only counts its loads.
            profiles.Add(new Profile("1", "Ann"));
            profiles.Add(new Profile("2", "Ben"));
            RegisterProfileScene(diskStorage: true);
            var hubLoads = 0;
            Zenject.SceneContext.RegisterScene("ScHubProgression", _ => hubLoads++);
            ProfileSelectorView selector = null;
            Button launch = null, next = null;
            // The MainMenu scene: a main camera, the selector with its launch, previous and next
            // buttons, avatar and name views, and the controller that uses it.
            Zenject.SceneContext.RegisterScene("MainMenu", context =>
            {
                var at = context.transform;
                Claim001Tests.Make<Camera>(at).tag = "MainCamera";
                (launch, next) = (Claim001Tests.Make<Button>(at), Claim001Tests.Make<Button>(at));
                selector = Claim001Tests.Make<ProfileSelectorView>(at, ("launch", launch), ("previous", Claim001Tests.Make<Button>(at)), ("next", next), ("profiles", new List<ProfileViewData>()),
                    ("avatar", Claim001Tests.Make<ProfileAvatarView>(at, ("image", Claim001Tests.Make<Image>(at)), ("launch", Claim001Tests.Make<Button>(at)), ("profile", new ProfileViewData()))),
                    ("name", Claim001Tests.Make<ProfileNameView>(at, ("text", Claim001Tests.Make<Text>(at)))));
                Claim001Tests.Make<MainMenuController>(at, ("titleContainer", new GameObject("Title")), ("tutorArrow", new GameObject("Arrow")), ("profileSelector", selector),
                    ("pedestal", Claim001Tests.Make<Image>(at)), ("customDecorContainer", at));
            });

            // Errors and exceptions logged through start-up and launch are collected; the list
            // must be empty once the handler is removed.
            var errors = new List<string>();
            Application.LogCallback log = (message, _, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(message); };
            Application.logMessageReceived += log;
            // Starting the user play session leads to the main menu, whose selector becomes
            // visible listing both pupils in order.
            SyncFrames.Run(app.Resolve<TalreLin.AccountServices.UserSession.IUserPlaySessionManager>().Start());
            SyncFrames.Run(Cysharp.Threading.Tasks.UniTask.WaitUntil(() => selector.Visible));
            Assert.Equal(new[] { "Ann", "Ben" }, selector.Profiles.Select(p => p.name));
            // Next moves the choice from Ann to Ben and launch starts Ben's session; the hub scene
            // loading ends the wait.
            next.onClick.Invoke();
            launch.onClick.Invoke();
            SyncFrames.Run(Cysharp.Threading.Tasks.UniTask.WaitUntil(() => hubLoads > 0));
            Assert.Equal("2", app.Resolve<IProfileSessionManager>().GetCurrent().Profile.Id);
            // The profile scene's own container is bound to Ben's profile as well.
            var scene = app.Resolve<Zenject.SceneContextRegistry>().GetSceneContextForScene("ProfileContext").Container;
            Assert.Equal("2", scene.Resolve<IProfile>().Id);
            Application.logMessageReceived -= log;
            Assert.Empty(errors);

            // A star earned in the hub is saved (when the app pauses) in Ben's profile storage, none in Ann's.
            scene.Resolve<TalreLin.School.Core.Progression.StatusManager>().SetActivityStars("1.1.Sushi_Quiz", 3);
            Player.Pause(true);
            // The saved file is read back with the School JSON serializer from Ben's School
            // storage path; Ann's path has no file at all.
            var saved = new FileBaseDataStorage(new ObjectFileStorer(new TalreLin.School.Storage.JsonUtilitySerializer(),
                TalreLin.AccountServices.Profiles.Storage.ProfileStorageUtility.ProfileStoragePath(profiles.Get("2"), "School")));
            saved.Load();
            Assert.Equal(3, saved.Get<TalreLin.School.Core.Progression.StatusInfo>("Status").ActivityStarMap["1.1.Sushi_Quiz"]);
            Assert.False(File.Exists(TalreLin.AccountServices.Profiles.Storage.ProfileStorageUtility.ProfileStoragePath(profiles.Get("1"), "School")));
        }

        [Fact]
        public void RepopulatingTheMultiListShowsAProfilesChangedData()
        {
            ProfileMultiList list = null;
            ProfileListView rows = null;
            Zenject.SceneContext.Create(UnityEngine.SceneManagement.SceneManager.GetActiveScene(), context =>
            {
                var at = context.transform;
                // The tab prefab is a Toggle holding a Text inside an inactive Assets object, like
                // the row from Row.
                var tab = Make<Toggle>(new GameObject("Assets").transform);
                tab.transform.parent.gameObject.SetActive(false);
                Make<Text>(tab.transform);
                var row = Row();
                rows = List(at, row);
                list = Make<ProfileMultiList>(at, ("profileList", rows), ("toggleGroup", Make<ToggleGroup>(at)), ("profiles", new List<ProfileViewData>()),
                    ("settings", new ProfileMultiList.Settings { tabPrefab = tab, listSettings = new ProfileListView.Settings { profileListItemPrefab = row } }));
            });
            Player.RunFrames(2);
            // Builds the same profile, id "1" in group "Class A", with the given name.
            ProfileViewData Ann(string name) => new ProfileViewData { id = "1", name = name, groups = new List<ProfileViewData.Group> { new ProfileViewData.Group { name = "Class A" } } };

            // A second Populate with a changed name for the same id leaves the row for id "1"
            // showing "Anna".
            list.Populate(new[] { Ann("Ann") });
            list.Populate(new[] { Ann("Anna") });
            Assert.Equal("Anna", rows.GetProfileItem("1").Profile.name);
        }
    }
}
