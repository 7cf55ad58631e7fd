/*
 * Drives the account-services flows end to end on the online setup that Online2Tests provides:
 * exploration-mode claims, the login screens for student, parent and teacher, and importing a
 * pupil. Screens are assembled in code: GameObjects are created under a scene context, and their
 * serialized fields are written by reflection as a scene file would write them. LoadLoginScene
 * registers the login scene with the online flow's installer and binds every screen controller.
 * Each test then waits for a view to become visible, runs a few frames, invokes a button's
 * onClick, and finally checks the local server's data and the current profile. Dispose hands
 * cleanup to Online2Tests.
 */
using System;
using System.Linq;
using System.Reflection;
using Cysharp.Threading.Tasks;
using Ralvania.Profiles.Session;
using TalreLin.AccountServices.ExplorationMode;
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Login.Controllers;
using TalreLin.AccountServices.UserSession;
using TalreLin.AccountServices.Installers;
using TalreLin.AccountServices.Login.Views;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.Profiles.Views;
using TalreLin.AccountServices.Utilities.InputCodeComponent.Scripts;
using UnityEngine.UI;
using valrovia.ViewSystem;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Zenject;

namespace School.Tests
{
    /// <summary>Exploration mode and the login screens on the online account services (Online2Tests' set-up, local servers).</summary>
    public class Claim001Tests : IDisposable
    {
        /// <summary>
        /// Field initializers run in the order they are written, so Online2Tests sets up its
        /// servers and project before ProjectContext.Instance is read on the next line.
        /// </summary>
        readonly Online2Tests online = new Online2Tests();
        readonly DiContainer container = ProjectContext.Instance.Container;

        public void Dispose() => online.Dispose();

        /// <summary>
        /// Logs in as a student through the same multiplexer the login scene uses, so the synced
        /// profile manager holds the signed-in profile afterwards.
        /// </summary>
        Ralvania.Profiles.IProfile LoginAsStudent()
        {
            container.Resolve<IUserTypeManager>().UserType = UserType.Student;
            ((SignInBrowser)Ralvania.Browser.BrowserUtils.PlatformBrowser).Login = "s1";
            SyncFrames.Run(container.Resolve<LoginAccessControllerMultiplexer>().Login());
            return container.Resolve<Ralvania.Profiles.Synchronization.ISyncProfileManager>().Current;
        }

        /// <summary>
        /// A transition is over once no MonoTransitioner remains in the scene.
        /// </summary>
        static bool TransitionOver() => UnityEngine.Object.FindObjectOfType<TalreLin.Transitions.MonoTransitioner>() == null;

        /// <summary>
        /// Creates an object named after its component type, attaches it to the parent, adds the
        /// component, and writes the given fields through Set.
        /// </summary>
        internal static T Make<T>(Transform parent, params (string field, object value)[] fields) where T : Component
        {
            var item = new GameObject(typeof(T).Name);
            item.transform.SetParent(parent); // under the inactive scene context, so that it wakes once injected
            return Set(item.AddComponent<T>(), fields);
        }

        /// <summary>Sets serialized fields as the scene would.</summary>
        internal static T Set<T>(T item, params (string field, object value)[] fields)
        {
            // Walks the type and then each base type with DeclaredOnly, so private fields declared
            // on a base class are found too. Each level that declares the name is set. A name that
            // no level declares is skipped without error.
            foreach (var (field, value) in fields)
                for (var type = item.GetType(); type != null; type = type.BaseType)
                    type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)?.SetValue(item, value);
            return item;
        }

        [Fact]
        public void AClaimGrantedWhilePausedTurnsExplorationModeOnAndReloadsTheSessionOnResume()
        {
            LoginAsStudent();
            var hubLoads = 0;
            // The profile context scene loads as empty. Counting hub loads shows when the session
            // has been (re)started.
            SceneContext.RegisterScene("ProfileContext", _ => { });
            SceneContext.RegisterScene("ScHubProgression", _ => hubLoads++);
            SyncFrames.Run(container.Resolve<IUserPlaySessionManager>().Start());
            var sessions = container.Resolve<IProfileSessionManager>();
            // The current play session is kept so that it can be compared after the reload.
            var played = sessions.GetCurrent().PlaySession;
            // The scene's refresh controller, injected before its Awake as the scene context does (any pause counts here).
            var item = new GameObject("ExplorationClaimRefresh");
            item.SetActive(false);
            container.Inject(Set(item.AddComponent<ExplorationClaimRefreshController>(), ("pauseInterval", 0f)));
            item.SetActive(true);
            Player.Frame();
            var mode = container.Resolve<ExplorationMode>();
            // Before the server grants the claim, exploration mode is off.
            Assert.False(mode.Enabled);

            // The exploration claim is added only on the server. The app learns of it only when it
            // checks after a pause.
            online.server.Backend.Users["s1"].claims.Add(new LocalServer.BackendClaim { id = "c1", name = "exploration", type = "role" });
            // Pausing, running two frames and resuming is the pause that the refresh controller
            // reacts to.
            Player.Pause(true);
            Player.RunFrames(2);
            Player.Pause(false);
            // The test waits for the second hub load and for its transition to finish before it
            // checks the reloaded session.
            SyncFrames.Run(UniTask.WaitUntil(() => hubLoads == 2 && TransitionOver()));

            Assert.True(mode.Enabled);
            // The reload gives the profile a new play session object.
            Assert.NotSame(played, sessions.GetCurrent().PlaySession);
        }
    
        /// <summary>The login scene with the online flow controller and its five screens: those the test builds, the others inactive.</summary>
        static void LoadLoginScene(Func<Transform, Component[]> screens)
        {
            // The builder runs when the scene loads. It installs the online login mode's
            // start-scene installer and fills in the scene's objects.
            SceneContext.RegisterScene("ScLoginAccess", context =>
            {
                context.ScriptableObjectInstallers = new ScriptableObjectInstaller[] { Resources.Load<LoginAccessMode>("AccountServices/Online").DefaultStartSceneController };
                // Placeholder screens go under an inactive parent, so their components never wake.
                var others = new GameObject("Others");
                others.SetActive(false);
                others.transform.SetParent(context.transform);
                // The login scene needs a camera tagged MainCamera.
                Make<Camera>(context.transform).tag = "MainCamera";
                var built = screens(context.transform).ToList();
                // Each of the five controller types that the test did not build gets a
                // placeholder, so every controller the flow resolves is bound.
                foreach (var type in new[] { typeof(UserTypeSelectionMenuController), typeof(WelcomeBackMenuController), typeof(AvatarSelectionMenuController), typeof(JoinClassMenuController), typeof(UnconventionalOnboardingMenuController) })
                    if (!built.Any(screen => screen.GetType() == type)) built.Add(others.AddComponent(type));
                // Each screen is bound by its concrete type to the instance built here, which is
                // how the flow finds it.
                SceneContext.ExtraBindingsInstallMethod = scene => built.ForEach(screen => scene.Bind(screen.GetType()).FromInstance(screen));
            });
            UnityEngine.SceneManagement.SceneManager.LoadScene("ScLoginAccess");
            // One frame lets the scene load and its context install.
            Player.Frame();
        }

        /// <summary>
        /// Reads a private field declared on the object's own runtime type. Unlike Set, it does not
        /// look in base classes.
        /// </summary>
        internal static T Get<T>(object item, string field) => (T)item.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item);

        /// <summary>A profile editor as the scenes hold it: name field, avatar arrows, validate; hidden until shown.</summary>
        internal static ProfileEditorView Editor(Transform at, bool randomizeAvatarOnOpen = false) => Hidden<ProfileEditorView>(at, ("profileName", Make<InputField>(at)),
            ("overlay", Make<Button>(at)), ("validate", Make<Button>(at)), ("close", Make<Button>(at)), ("spinner", Make<View>(at)), ("inline", new GameObject("Inline").transform),
            ("avatarEditor", Make<ProfileAvatarEditorView>(at, ("next", Make<Button>(at)), ("previous", Make<Button>(at)), ("avatar", Make<Image>(at)), ("profile", new ProfileViewData()))),
            ("profile", new ProfileViewData()), ("randomizeAvatarOnOpen", randomizeAvatarOnOpen));

        /// <summary>A screen's view: hidden until its controller plays it.</summary>
        internal static T Hidden<T>(Transform at, params (string field, object value)[] fields) where T : View => Set(Make<T>(at, fields), ("invisibleOnStart", true), ("visible", false));

        /// <summary>
        /// The user-type screen has its three role buttons, a spinner and an overlay.
        /// </summary>
        static UserTypeSelectionMenuView UserTypes(Transform at) => Hidden<UserTypeSelectionMenuView>(at, ("studentButton", Make<Button>(at)), ("teacherButton", Make<Button>(at)),
            ("parentButton", Make<Button>(at)), ("spinner", Make<View>(at)), ("overlay", Make<View>(at)));

        /// <summary>Taps a button of a screen once the flow shows it (its Start, which listens, runs a frame after).</summary>
        static void Tap(View screen, string button)
        {
            // Waits until the flow shows the screen, then runs five frames so that its Start has
            // subscribed to the button.
            SyncFrames.Run(UniTask.WaitUntil(() => screen.Visible));
            Player.RunFrames(5);
            // The click is raised by invoking onClick directly on the button read from the
            // screen's private field.
            Get<Button>(screen, button).onClick.Invoke();
        }

        /// <summary>
        /// The flow counts as having arrived only when the active scene has that name and the
        /// transition is over.
        /// </summary>
        static bool SceneIs(string name) => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == name && TransitionOver();

        [Fact]
        public void ANewStudentJoinsTheirClassByCodeAndKeepsTheAvatarTheyPick()
        {
            // The class code is five letters, matching the code input screen used below.
            online.server.Backend.AddGroup("g1", "Class A", "ABCDE", "t1");
            ((SignInBrowser)Ralvania.Browser.BrowserUtils.PlatformBrowser).Login = "s1";
            var hubLoads = 0;
            SceneContext.RegisterScene("ProfileContext", _ => { });
            SceneContext.RegisterScene("ScHubProgression", _ => hubLoads++);
            UserTypeSelectionMenuView types = null;
            JoinClassMenuView join = null;
            AvatarSelectionMenuView avatarScreen = null;
            InputField code = null;
            Button validateCode = null;
            ProfileEditorView editor = null;
            LoadLoginScene(at =>
            {
                types = UserTypes(at);
                code = Make<InputField>(at);
                validateCode = Make<Button>(at);
                var item = Make<CodeInputItemView>(at, ("text", Make<Text>(at)), ("cursor", new GameObject("Cursor")));
                join = Hidden<JoinClassMenuView>(at, ("codeInputView", Make<CodeInputView>(at, ("codeInputItemPrefab", item), ("codeItemContainer", new GameObject("Items").transform),
                    ("focusArea", Make<Button>(at)), ("codeInput", code), ("validateButton", validateCode), ("spinner", Make<View>(at)))));
                avatarScreen = Hidden<AvatarSelectionMenuView>(at, ("profileEditorView", editor = Editor(at)));
                return new Component[] { Make<UserTypeSelectionMenuController>(at, ("screen", types)), Make<JoinClassMenuController>(at, ("screen", join)), Make<AvatarSelectionMenuController>(at, ("screen", avatarScreen)) };
            });

            Tap(types, "studentButton");
            SyncFrames.Run(UniTask.WaitUntil(() => join.Visible));
            Player.RunFrames(5);
            // A code with no matching class shows the invalid-code message with the code in
            // capitals. The dialog is answered with Ok.
            code.text = "zzzzz";
            validateCode.onClick.Invoke();
            AccountServicesTests.Answer($"{container.Resolve<VALROVIA.Glocalization.LocalizationManager>().Get<string>("TalreLin.ErrorMessage.InvalidClassCode")} : ZZZZZ", "Ok");
            // After the error the field is cleared and the join screen stays open.
            SyncFrames.Run(UniTask.WaitUntil(() => code.text == ""));
            Assert.True(join.Visible);
            // Lower-case "abcde" is accepted for the class code ABCDE.
            code.text = "abcde";
            validateCode.onClick.Invoke();
            SyncFrames.Run(UniTask.WaitUntil(() => avatarScreen.Visible));
            Player.RunFrames(5);
            var avatars = Get<ProfileAvatarEditorView>(editor, "avatarEditor");
            // The next arrow moves to another avatar. Its sprite name is kept to check what was
            // saved.
            Get<Button>(avatars, "next").onClick.Invoke();
            var chosen = Get<Image>(avatars, "avatar").sprite.name;
            Get<Button>(editor, "validate").onClick.Invoke();
            SyncFrames.Run(UniTask.WaitUntil(() => hubLoads > 0));

            var profile = container.Resolve<IProfileSessionManager>().GetCurrent().Profile;
            // The student is now in the class on the server, the local profile lists that class,
            // and the picked avatar was kept.
            Assert.Contains(online.server.Backend.Users["s1"], online.server.Backend.Groups[0].profiles);
            Assert.Equal("g1", Assert.Single(profile.GetGroups()).Id);
            Assert.Equal(chosen, profile.GetAvatar());
            Assert.Equal(UserType.Student, container.Resolve<IUserTypeManager>().UserType);
        }

        [Fact]
        public void AParentWhoSignsInReachesTheMainMenu()
        {
            // p1 is neither a teacher nor in any class.
            online.server.Backend.AddUser("p1", "Pat");
            ((SignInBrowser)Ralvania.Browser.BrowserUtils.PlatformBrowser).Login = "p1";
            UserTypeSelectionMenuView types = null;
            LoadLoginScene(at => new Component[] { Make<UserTypeSelectionMenuController>(at, ("screen", types = UserTypes(at))) });

            // Choosing parent signs in and goes straight to the main menu.
            Tap(types, "parentButton");
            SyncFrames.Run(UniTask.WaitUntil(() => SceneIs("MainMenu")));
            Assert.True(container.Resolve<LoginAccessControllerMultiplexer>().LoggedIn);
        }

        [Fact]
        public void ATeacherWithNoClassIsOnboardedUntilTheirFirstClassExists()
        {
            // The teacher has no class yet, so the flow sends them to onboarding.
            online.server.Backend.AddUser("t1", "Tom", teacher: true);
            ((SignInBrowser)Ralvania.Browser.BrowserUtils.PlatformBrowser).Login = "t1";
            UserTypeSelectionMenuView types = null;
            UnconventionalOnboardingMenuView onboarding = null;
            LoadLoginScene(at =>
            {
                onboarding = Hidden<UnconventionalOnboardingMenuView>(at, ("onboardingMessage", Make<Text>(at)), ("goToTalreLinAccountButton", Make<Button>(at)),
                    ("spinner", Make<View>(at)), ("noomAnimator", Make<Animator>(at)), ("profile", new ProfileViewData { name = "Tom" }));
                return new Component[] { Make<UserTypeSelectionMenuController>(at, ("screen", types = UserTypes(at))), Make<UnconventionalOnboardingMenuController>(at, ("screen", onboarding)) };
            });

            Tap(types, "teacherButton");
            Tap(onboarding, "goToTalreLinAccountButton");
            // The class is created on the server only after the teacher has been sent to make one.
            // The wait message is then answered so the flow checks again and finds it.
            online.server.Backend.AddGroup("g1", "Class A", "ABCDE", "t1");
            AccountServicesTests.Answer(container.Resolve<VALROVIA.Glocalization.LocalizationManager>().Get<string>("TalreLin.UnconventionalOnboardingMenu.WaitMessage"), "Ok");
            SyncFrames.Run(UniTask.WaitUntil(() => SceneIs("MainMenu")));
            Assert.Contains(Player.OpenedUrls, url => url.EndsWith("/classes"));
            // The onboarding screen is hidden once the main menu is reached.
            Assert.False(onboarding.Visible);
        }

        [Fact]
        public void ATeacherImportsAPupilOfTheirClass()
        {
            online.server.Backend.AddUser("t1", "Tom", teacher: true);
            // The class already holds s1, so the import list has that pupil to offer.
            online.server.Backend.AddGroup("g1", "Class A", "ABCDE", "t1").profiles.Add(online.server.Backend.Users["s1"]);
            container.Resolve<IUserTypeManager>().UserType = UserType.Teacher;
            ((SignInBrowser)Ralvania.Browser.BrowserUtils.PlatformBrowser).Login = "t1";
            // The teacher is signed in before the import screen is built.
            SyncFrames.Run(container.Resolve<LoginAccessControllerMultiplexer>().Login());
            Button launch = null;
            ProfileListView rows = null;
            // The import controller is built in the active scene through its own scene context
            // instead of through a registered scene.
            SceneContext.Create(UnityEngine.SceneManagement.SceneManager.GetActiveScene(), context =>
            {
                var at = context.transform;
                // The tab template sits under an inactive parent, so the template itself never
                // wakes. Its Text child is the tab's label.
                var tab = Make<Toggle>(new GameObject("Assets").transform);
                tab.transform.parent.gameObject.SetActive(false);
                Make<Text>(tab.transform);
                rows = ProfileScreensTests.List(at, null);
                var tabs = Make<ToggleGroup>(at);
                var list = Make<ProfileMultiList>(at, ("profileList", rows), ("toggleGroup", tabs), ("profiles", new System.Collections.Generic.List<ProfileViewData>()),
                    ("settings", new ProfileMultiList.Settings { tabPrefab = tab, listSettings = new ProfileListView.Settings() }));
                var view = Hidden<ProfileImportView>(at, ("profileList", list), ("importMultiple", Make<Button>(at)), ("waiting", Make<View>(at)), ("link", Make<Button>(at)),
                    ("linkDisplay", Make<Text>(at)), ("viewSettings", new ProfileImportViewSettings { importSingleItemPrefab = ProfileScreensTests.Row("import") }));
                Make<TalreLin.AccountServices.Profiles.Controller.ProfileImportController>(at, ("importLaunchButton", launch = Make<Button>(at)), ("importView", view));
            });
            // Two frames let the new context inject and start its components.
            Player.RunFrames(2);

            launch.onClick.Invoke();
            // Waits until the list has loaded the class's pupils from the server and shows s1.
            SyncFrames.Run(UniTask.WaitUntil(() => rows.ContainsProfileItem("s1")));
            ProfileScreensTests.Press(rows.GetProfileItem("s1"), "import");
            var profiles = container.Resolve<Ralvania.Profiles.Synchronization.ISyncProfileManager>();
            // The import is finished once the synced profile manager holds s1, under its server
            // nickname.
            SyncFrames.Run(UniTask.WaitUntil(() => profiles.Get("s1") != null));
            Assert.Equal("Ada", profiles.Get("s1").Nickname);
        }

        [Fact]
        public void AStudentStillSignedInIsWelcomedBackAndStartsTheSessionFromTheAvatar()
        {
            var profile = LoginAsStudent();
            // The avatar and culture are set so that the welcome-back screen has a complete
            // profile to show.
            profile.SetAvatar("owl");
            profile.SetCultureName("en-US");
            var hubLoads = 0;
            SceneContext.RegisterScene("ProfileContext", _ => { });
            SceneContext.RegisterScene("ScHubProgression", _ => hubLoads++);
            Button launch = null;
            WelcomeBackMenuView welcome = null;
            LoadLoginScene(at =>
            {
                welcome = Hidden<WelcomeBackMenuView>(at, ("profile", new ProfileViewData()), ("wrongUserButton", Make<Button>(at)), ("wrongUserButtonText", Make<Text>(at)), ("welcomeBackMessage", Make<Text>(at)));
                launch = Make<Button>(at);
                Set(welcome, ("profileAvatarView", Make<ProfileAvatarView>(at, ("image", Make<Image>(at)), ("launch", launch), ("profile", new ProfileViewData()))));
                return new Component[] { Make<WelcomeBackMenuController>(at, ("screen", welcome)) };
            });

            // Hidden until the flow's welcome-back screen plays and shows it.
            SyncFrames.Run(UniTask.WaitUntil(() => welcome.Visible));
            Player.RunFrames(5); // the screens' Start (which listens to the avatar) runs a frame after they show
            // The hub is not loaded until the avatar is tapped.
            Assert.Equal(0, hubLoads);
            launch.onClick.Invoke();
            SyncFrames.Run(UniTask.WaitUntil(() => hubLoads > 0));
            // Ten frames let the session start finish after the hub load before the check.
            Player.RunFrames(10);

            // The session starts on the same profile that was already signed in; no new profile is
            // created.
            Assert.Same(profile, container.Resolve<IProfileSessionManager>().GetCurrent().Profile);
        }
    }
}
