// Tests of 015 Hub session guidelines (session goals, banana code, sandbox questions), escape in the hub, and Core's achievement adapter:
// one per job, through the classes as their installers bind them, over the shipped School product and a profile in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Login.Controllers;
using TalreLin.AccountServices.StatusMenu.Views;
using TalreLin.AccountServices.Localization;
using TalreLin.AccountServices.TeacherAccess;
using TalreLin.School.App.Installers;
using TalreLin.School.Core.Achievements.Adapter;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;
using TalreLin.School.Hub.Digipad;
using TalreLin.School.Hub.Escape;
using TalreLin.School.Hub.Navigation;
using TalreLin.School.Hub.SessionGuidelines.BananaCode.Scripts;
using TalreLin.School.Hub.SessionGuidelines.Goals.Scripts;
using TalreLin.School.Hub.SessionGuidelines.Sandbox.Scripts;
using TalreLin.School.Products;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VALROVIA.Achievements;
using VALROVIA.Glocalization;
using Xunit;
using Zenject;

namespace School.Tests
{
    /// <summary>
    /// Every test gets a fresh profile container from the constructor. Hub objects are built on
    /// that container or on subcontainers of it.
    /// </summary>
    public class HubBTests : EngineTest
    {
        readonly DiContainer profile = new DiContainer();
        readonly StatusInfo status;
        /// <summary>
        /// counting and adding are the curriculum's first and third sessions, cast to SessionInfo
        /// so tests can set goals on them and open them.
        /// </summary>
        readonly SessionInfo counting, adding;

        public HubBTests() : base(RepoPath("015_TalreLinSchool/Resources"), RepoPath("024_VALROVIAGlocalization/Resources"))
        {
            // The project context's product and session codes (as ProductInstaller and AppInstaller bind them), teacher
            // mode, and a profile context in memory.
            profile.BindInstance(Resources.Load<Product>("School/Product"));
            ProductInstaller.Install(profile);
            profile.BindInterfacesAndSelfTo<SessionCodeManager>().AsSingle();
            // Teacher mode is built with both constructor arguments null. The sandbox tests switch
            // its Active flag directly.
            profile.BindInstance(new TeacherMode(null, null));
            MemoryDataStorageInstaller.Install(profile);
            profile.BindInterfacesAndSelfTo<StatusManager>().AsSingle();
            // The InitializableManager comes from the profile container and runs at once. Every
            // IInitializable bound up to here is therefore initialized before the profile settings
            // are installed.
            profile.Instantiate<InitializableManager>().Initialize();
            // The profile scene's settings, as the School account services give them to its context.
            var settings = Resources.Load<ScriptableObjectInstaller>("School/ProfileContextSettingsInstaller");
            // The settings installer is injected before InstallBindings, so the bindings it makes
            // land in the profile container.
            profile.Inject(settings);
            settings.InstallBindings();
            status = profile.Resolve<StatusManager>().Status;
            var sessions = profile.Resolve<ICurriculum>().Sessions;
            (counting, adding) = ((SessionInfo)sessions[0], (SessionInfo)sessions[2]);
        }

        /// <summary>
        /// Adds T only when GetComponent finds none. Asking for Transform therefore returns the
        /// object's own transform instead of trying to add a second one. Parenting keeps the local
        /// values, since worldPositionStays is false.
        /// </summary>
        static T Child<T>(Component parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>Hub objects: built inactive, their serialized fields set, then injected and started.</summary>
        void Start(GameObject root)
        {
            // Injection happens while the root is still inactive, so the components' Unity
            // callbacks on SetActive(true) already see their injected fields. The frame then lets
            // Start run.
            profile.InjectGameObject(root);
            root.SetActive(true);
            Player.Frame();
        }

        [Fact]
        public void SessionGoals_AreOfferedOnlyForASessionWithGoalsAndListedOnce()
        {
            var hub = new GameObject("Hub");
            hub.SetActive(false);
            var view = Child<SessionGoalBundleView>(hub.transform, "Goals");
            var content = Child<Transform>(view, "Content");
            Serialized(view, "goalsTitle", Child<Text>(view, "Title"));
            Serialized(view, "content", content);
            Serialized(view, "readableTextPrefab", new GameObject("Goal").AddComponent<Text>());
            var button = Child<Button>(hub.transform, "ShowGoals");
            var controller = Child<SessionGoalsViewController>(hub.transform, "Controller");
            // The controller gets the view and the button. The view gets a title, a content parent
            // and a Text prefab, from which the assertion below expects one line per goal.
            Serialized(controller, "sessionGoalsView", view);
            Serialized(controller, "showGoalsButton", button);
            Start(hub);
            // Goals are given only to adding; counting keeps what the curriculum has, and the last
            // assertion expects it to hide the button.
            adding.SessionGoals = new SessionGoals { Title = "Adding", Goals = new[] { "Add two numbers", "Say the sum" } };

            status.OpenSession(adding, StatusInfo.FromPath.Main);
            Assert.True(button.gameObject.activeSelf);
            // The button is pressed twice, with a frame after each press. The content must still
            // hold exactly the two goals and the view must stay visible, so a second press neither
            // duplicates the list nor hides it.
            button.onClick.Invoke();
            Player.Frame();
            button.onClick.Invoke();
            Player.Frame();
            Assert.Equal(new[] { "Add two numbers", "Say the sum" }, content.GetComponentsInChildren<Text>().Select(t => t.text));
            Assert.True(view.Visible);

            // Opening another session hides the button again, so the offer follows whichever
            // session is open.
            status.OpenSession(counting, StatusInfo.FromPath.Main);
            Assert.False(button.gameObject.activeSelf);
        }

        [Fact]
        public void BananaCode_ShowsTheLaunchedSessionsCodeAsDigitPictures()
        {
            var hub = new GameObject("Hub");
            hub.SetActive(false);
            var view = Child<BananaCodeView>(hub.transform, "Code");
            var digits = Child<Transform>(view, "Digits");
            Serialized(view, "container", digits);
            var controller = Child<BananaCodeViewController>(hub.transform, "Controller");
            var button = Child<Button>(hub.transform, "ShowCode");
            Serialized(controller, "bananaCodeView", view);
            Serialized(controller, "showCodeButton", button);
            Start(hub);

            // With no session open there is no code to show, and ShowBananaCode throws
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(controller.ShowBananaCode);
            status.OpenSession(adding, StatusInfo.FromPath.Main);
            // With adding open, one press shows three digit views in order. Each has the digit as
            // its text and an image named after it.
            button.onClick.Invoke();
            var shown = digits.GetComponentsInChildren<BananaDigitView>();
            Assert.Equal(new[] { "1", "2", "1" }, shown.Select(d => d.Text));
            Assert.Equal(new[] { "1", "2", "1" }, shown.Select(d => d.Image.name));
            Assert.True(view.Visible);
            // A code that is not a digit of the bundle.
            Assert.Throws<ArgumentException>(() => profile.Resolve<BananaCodeSettings>().getSprite("A"));
        }

        /// <summary>A sandbox activity of the "Adding" session with its questions, its scene installed by SandboxQuestionInstaller.</summary>
        (SandboxQuestionToolView, SandboxQuestionPopupView) SandboxScene(bool teacher, string configuration)
        {
            // Teacher mode and the open activity are set before the subcontainer is built. What
            // SandboxQuestionInstaller's objects read when they are resolved and initialized is
            // therefore already in place.
            profile.Resolve<TeacherMode>().Active = teacher;
            status.OpenSession(adding, StatusInfo.FromPath.Main);
            // The activity is a tracked sandbox whose questions have a title and two lines.
            status.OpenActivity(new ActivityInfo("Nums_Sandbox", configuration, ActivityAdvancementType.Basic, ActivityToolType.Sandbox, ActivityTrackingMode.Enabled)
                { SandboxQuestions = new SandboxQuestions { Title = "Questions", Content = new[] { "How many?", "Why?" } } });
            // A subcontainer of profile stands for the sandbox scene. It sees the profile bindings
            // and adds glocalization and legacy localization of its own.
            var scene = profile.CreateSubContainer();
            var glocalization = (GlocalizationScriptableInstaller)Resources.Load("Glocalization/GlocalizationScriptableInstaller");
            scene.Inject(glocalization);
            glocalization.InstallBindings();
            LegacyLocalizationManagerInstaller.Install(scene);
            var canvas = new GameObject("Canvas");
            // The tool view goes under a Tools child of the canvas and the popup under the canvas
            // itself.
            SandboxQuestionInstaller.Install(scene, Child<Transform>(canvas.transform, "Tools"), canvas.transform);
            // ResolveRoots creates the non-lazy bindings. An InitializableManager made from the
            // subcontainer then initializes them, and a frame passes before both views are
            // returned.
            scene.ResolveRoots();
            scene.Instantiate<InitializableManager>().Initialize();
            Player.Frame();
            return (scene.Resolve<SandboxQuestionToolView>(), scene.Resolve<SandboxQuestionPopupView>());
        }

        [Fact]
        public void SandboxQuestions_AreOfferedToTheTeacherAndTheTabAndPopupHandOver()
        {
            var (tool, popup) = SandboxScene(true, "Nums_Sandbox_1");
            Assert.Equal("Tools", tool.transform.parent.name);
            Assert.True(tool.Tab.Visible);
            // After the first Text found, the popup's texts, inactive ones included, must be the
            // two questions in order.
            Assert.Equal(new[] { "How many?", "Why?" }, popup.GetComponentsInChildren<Text>(true).Skip(1).Select(t => t.text));

            // The tab and the popup hand over to each other. The tab's button shows the popup and
            // hides the tab, and the Close child's button reverses both.
            tool.Tab.GetComponent<Button>().onClick.Invoke();
            Assert.True(popup.Visible && !tool.Tab.Visible);
            popup.transform.Find("Close").GetComponent<Button>().onClick.Invoke();
            Assert.True(!popup.Visible && tool.Tab.Visible);
        }

        [Theory]
        [InlineData(false, "Nums_Sandbox_1")]
        [InlineData(true, "Nums_Sandbox_Default")]
        public void SandboxQuestions_StayHiddenFromStudentsAndInDefaultConfigurations(bool teacher, string configuration)
        {
            var (tool, _) = SandboxScene(teacher, configuration);
            // Either condition alone hides the tab: a student with a numbered configuration, or a
            // teacher with the Default configuration.
            Assert.False(tool.Tab.Visible);
        }

        /// <summary>
        /// Accepts any resource and makes a fresh Achievement named after it, so achievements here
        /// are keyed by plain names.
        /// </summary>
        class NamedLoader : IAchievementLoader
        {
            public bool Supports(string achievementResource) => true;

            public IAchievement Load(string achievementResource)
            {
                var achievement = ScriptableObject.CreateInstance<Achievement>();
                achievement.name = achievementResource;
                return achievement;
            }
        }

        [Fact]
        public void AchievementAdapter_KeepsGoalStatesInTheSandboxProgressionAndPutsTheQuestionsBesideTheMenu()
        {
            var canvas = new GameObject("Canvas");
            var answers = Child<Transform>(canvas.transform, "Answers");
            var scene = profile.CreateSubContainer();
            scene.BindInstance(new DisposableManager(null, null, scene));
            scene.BindInstance(Child<AchievementMenuView>(answers, "Menu"));
            AchievementManagerInstaller.Install(scene);
            // NamedLoader is the only loader type given, so both LoadAndAdd calls below go through
            // it.
            Installer<IEnumerable<Type>, AchievementLoaderInstaller>.Install(scene, new[] { typeof(NamedLoader) });
            var installer = new GameObject("Adapter").AddComponent<AchievementAdapterInstaller>();
            scene.Inject(installer);
            installer.InstallBindings();

            // The question tool sits beside the menu under Answers, while the popup sits directly
            // on the canvas.
            Assert.Same(answers, scene.Resolve<SandboxQuestionToolView>().transform.parent);
            Assert.Same(canvas.transform, scene.Resolve<SandboxQuestionPopupView>().transform.parent);
            var manager = scene.Resolve<IAchievementManager>();
            ((IInitializable)manager).Initialize();
            var counted = manager.LoadAndAdd("Count to ten");
            var said = manager.LoadAndAdd("Say the sum");
            var progression = new ActivitySandboxProgression { name = "Nums_Sandbox" };
            progression.Achievements["Count to ten"] = new AchievementData { guid = "Count to ten", accomplished = true };
            // The stored progression holds Count to ten as accomplished, and a Gone entry that
            // matches no loaded achievement.
            progression.Achievements["Gone"] = new AchievementData { guid = "Gone" };

            // Initializing the saver copies the stored state onto the loaded achievement, adds an
            // entry for Say the sum and drops Gone. That leaves exactly the two loaded names, and
            // a later Achieve is written back to its entry.
            scene.Resolve<AchievementSaver>().Initialize(progression);
            Assert.True(counted.Accomplished);
            Assert.Equal(new[] { "Count to ten", "Say the sum" }, progression.Achievements.Keys.OrderBy(k => k));
            manager.Achieve(said);
            Assert.True(progression.Achievements["Say the sum"].accomplished);
        }

        [Fact]
        public void Escape_ClosesTheTopmostLayerFirstThenAsksTheTeacherToLogOutAndLetsAStudentQuitOnce()
        {
            var hub = new GameObject("Hub");
            var dialog = Child<LoginAccessSimpleDialogView>(hub.transform, "Logout");
            var settings = Child<SettingMenuView>(hub.transform, "Settings");
            var menu = Child<LoginAccessStatusMenuView>(hub.transform, "Menu");
            var digicode = Child<DigicodeManager>(hub.transform, "Digipad");
            Serialized(digicode, "digipadAnimator", Child<Animator>(digicode, "Animator"));
            // Profiles and sessions live in memory, and the user type starts as Teacher.
            var profiles = new ProfileManager();
            var sessions = new ProfileSessionManagerStub(profiles);
            var users = new UserTypeManager(null, null, UserType.Teacher);
            var scene = profile.CreateSubContainer();
            // Each hub piece is bound under its own runtime type, so the escape controller
            // resolves the concrete view classes.
            foreach (var instance in new object[] { dialog, settings, menu, digicode, Child<NavigationManager>(hub.transform, "Navigation"), users })
                scene.Bind(instance.GetType()).FromInstance(instance);
            scene.Bind<IProfileSessionManager>().FromInstance(sessions);
            var installer = ScriptableObject.CreateInstance<HubEscapeControllerInstaller>();
            scene.Inject(installer);
            installer.InstallBindings();
            // The test calls Update on this TickableManager itself, so the controller runs only
            // when Escape is called.
            var ticks = scene.Instantiate<TickableManager>();
            // Each call is one press, a single tick, then a release, so it counts as exactly one
            // key press.
            void Escape() { Keyboard.Press(KeyCode.Escape); ticks.Update(); Keyboard.Release(KeyCode.Escape); }

            // Every layer is open on the main screen: dialog, settings, digipad, menu.
            digicode.GetComponentInChildren<Animator>().SetBool("Displayed", true);
            // The first press closes only the dialog. The next two close settings and the digipad,
            // in an order the test does not check. The fourth closes the menu, and with every
            // layer shut the fifth opens the logout dialog for the teacher.
            Escape();
            Assert.False(dialog.Visible);
            Assert.True(settings.Visible && menu.Visible);
            Escape();
            Escape();
            Assert.False(settings.Visible || digicode.DigipadVisible);
            Escape();
            Assert.False(menu.Visible);
            Escape();
            Assert.True(dialog.Visible);

            // A student quits the profile's session at once, and only once.
            var ann = new Profile("1", "Ann");
            profiles.Add(ann);
            // A profile session is started and run through SyncFrames. The user then becomes a
            // student and the dialog is hidden, so the next press ends the session at once.
            SyncFrames.Run(sessions.Start(ann));
            users.UserType = UserType.Student;
            dialog.SetVisible(false);
            Escape();
            Assert.Null(sessions.GetCurrent());
            // A second press with no session left must not throw.
            Escape();
        }
    }
}
