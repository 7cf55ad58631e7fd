// Tests of 015's hub: screen navigation, and the session screen built from the shipped curriculum with its progression.
using System.Collections.Generic;
using System.Linq;
using TalreLin.AccountServices.Localization;
using TalreLin.Analytics;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;
using TalreLin.School.Hub;
using TalreLin.School.Hub.Navigation;
using TalreLin.School.Hub.ScreenCreation;
using TalreLin.School.Products;
using TalreLin.Zenject.SceneContextHierarchy;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VALROVIA.Persistence;
using Xunit;
using Zenject;

namespace School.Tests
{
    /// <summary>
    /// Each test builds its own hub objects and its own DI container, so no navigation or status
    /// state carries over from one test to the next.
    /// </summary>
    public class HubATests : EngineTest
    {
        /// <summary>
        /// The two resource folders given to EngineTest are where the Resources.Load calls below
        /// find the School product and the glocalization installer.
        /// </summary>
        public HubATests() : base(RepoPath("015_TalreLinSchool/Resources"), RepoPath("024_VALROVIAGlocalization/Resources")) { }

        /// <summary>
        /// Gives every object a RectTransform. With the default null parent the rect stays at the
        /// scene root, as the canvas does.
        /// </summary>
        static RectTransform Rect(string name, Transform parent = null)
        {
            var rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rect.SetParent(parent);
            return rect;
        }

        /// <summary>The hub scene's navigation: its screens and the transition animator, as the scene holds them.</summary>
        NavigationManager Navigation(out Dictionary<string, GameObject> screens)
        {
            // This container binds only DebugLogAnalytics as IAnalytics, for the Inject call made
            // on the navigation manager at the end.
            var container = new DiContainer();
            container.Bind<IAnalytics>().To<DebugLogAnalytics>().AsSingle();
            var canvas = Rect("Canvas");
            // The animator gets the canvas that every screen hangs under, a circle object with an
            // Image, and a Fader. Every transition the tests wait for runs through it.
            var animator = new GameObject("Animator").AddComponent<NavigationAnimationManager>();
            Serialized(animator, "canvasRectTransform", canvas);
            Serialized(animator, "circleFallOffPrefab", new GameObject("Circle", typeof(RectTransform), typeof(Image)));
            Serialized(animator, "faderPostEffect", new GameObject("Fader").AddComponent<Fader>());
            var navigation = new GameObject("Navigation").AddComponent<NavigationManager>();
            Serialized(navigation, "m_animator", animator);
            screens = new Dictionary<string, GameObject>();
            // Each screen field gets its own child rect of the canvas, also stored under the
            // field's name. This lets tests check activeSelf by the names the manager's fields
            // carry. The assignment inside the call stores and passes the same object.
            foreach (var field in new[] { "m_mainScreen", "m_sessionListScreen", "m_themeListScreen", "m_sandboxListScreen", "m_sandboxProfListScreen",
                         "m_quizListScreen", "m_sessionScreen", "m_bookListScreen", "m_reportScreen" })
                Serialized(navigation, field, screens[field] = Rect(field, canvas).gameObject);
            Serialized(navigation, "m_toSessionList", Rect("ToSessionList", canvas));
            Serialized(navigation, "m_toSandboxList", Rect("ToSandboxList", canvas));
            // Injection comes only after every field is set. One frame is then played, so the
            // objects have run before the caller navigates.
            container.Inject(navigation);
            Player.Frame();
            return navigation;
        }

        [Fact]
        public void NavigationZoomsFromTheMainScreenToTheSessionListAndBack()
        {
            var navigation = Navigation(out var screens);
            // The jump to Main makes no transition, and the ScreenChanged handler is attached only
            // afterwards. So changes records just the moves that ChangeScreen makes.
            navigation.GoToScreenWithoutTransition(ScreenType.Main);
            var changes = new List<ScreenType>();
            navigation.ScreenChanged += changes.Add;
            var loaded = 0;

            // The move is animated: Animating is true right after the call and false five frames
            // later. By then ScreenChanged has fired once, the callback passed third has run
            // exactly once, and only the session list screen of the pair is active.
            navigation.ChangeScreen(ScreenType.StartedSessions, -1, () => loaded++);
            Assert.True(navigation.Animating);
            Player.RunFrames(5);
            Assert.False(navigation.Animating);
            Assert.Equal(new[] { ScreenType.StartedSessions }, changes);
            Assert.Equal(1, loaded);
            Assert.False(screens["m_mainScreen"].activeSelf);
            Assert.True(screens["m_sessionListScreen"].activeSelf);

            // Only the last recorded change is checked on the way back, together with the two
            // screens' active flags being swapped back.
            navigation.ChangeScreen_Main();
            Player.RunFrames(5);
            Assert.Equal(ScreenType.Main, changes.Last());
            Assert.True(screens["m_mainScreen"].activeSelf && !screens["m_sessionListScreen"].activeSelf);
        }

        [Fact]
        public void NavigationReturnsFromTheStartedSandboxListToTheMainScreen()
        {
            var navigation = Navigation(out var screens);
            // Starting on StartedSandboxes, ChangeScreen_Main must find a route to Main. After
            // five frames CurrentScreen is Main and the sandbox list screen is the one hidden.
            navigation.GoToScreenWithoutTransition(ScreenType.StartedSandboxes);
            navigation.ChangeScreen_Main();
            Player.RunFrames(5);
            Assert.Equal(ScreenType.Main, navigation.CurrentScreen);
            Assert.True(screens["m_mainScreen"].activeSelf && !screens["m_sandboxListScreen"].activeSelf);
        }

        [Fact]
        public void NavigationRefusesAMoveWithNoRouteAndStaysOnItsScreen()
        {
            var navigation = Navigation(out _);
            navigation.GoToScreenWithoutTransition(ScreenType.AllUsedQuizzesInLD);
            // There is no route from AllUsedQuizzesInLD to StartedSessions, so ChangeScreen
            // throws. The manager keeps its screen and has not started animating, so a refused
            // move leaves no half-begun transition.
            Assert.Throws<NavigationException>(() => navigation.ChangeScreen(ScreenType.StartedSessions));
            Assert.Equal(ScreenType.AllUsedQuizzesInLD, navigation.CurrentScreen);
            Assert.False(navigation.Animating);
        }

        /// <summary>A full-size activity card: a clickable configurator with a star slot and three stars.</summary>
        static GameObject CardPrefab()
        {
            // The EventTrigger is there because the session-screen test presses a card through it.
            // The children's names (description, Icon, Slot, Star0 to Star2) are what that test
            // finds with Transform.Find.
            var card = new GameObject("QuizCard", typeof(RectTransform), typeof(EventTrigger));
            var configurator = card.AddComponent<CardConfigurator>();
            foreach (var field in new[] { "description", "name", "overlay" })
                Serialized(configurator, field, Rect(field, card.transform).gameObject.AddComponent<Text>());
            Serialized(configurator, "icon", Rect("Icon", card.transform).gameObject.AddComponent<Image>());
            // One slot and three stars give room for the two stars the test later reads back
            // through Stars.
            Serialized(configurator, "starSlots", new List<GameObject> { Rect("Slot", card.transform).gameObject });
            Serialized(configurator, "stars", Enumerable.Range(0, 3).Select(i => Rect("Star" + i, card.transform).gameObject).ToList());
            return card;
        }

        [Fact]
        public void TheSessionScreenShowsTheCurriculumsActivitiesWithTheirStarsAndACardLaunchesItsActivity()
        {
            var glocalization = (ScriptableObjectInstaller)Resources.Load("Glocalization/GlocalizationScriptableInstaller");
            // The scene context is given the glocalization installer loaded from resources. The
            // legacy localization manager is then installed into its container and resolved once,
            // before the product and status bindings are added.
            var container = SceneContext.Create(SceneManager.GetActiveScene(), c => c.ScriptableObjectInstallers = new[] { glocalization }).Container;
            LegacyLocalizationManagerInstaller.Install(container);
            container.Resolve<LegacyLocalizationManager>();
            container.BindInstance(Resources.Load<Product>("School/Product"));
            ProductInstaller.Install(container);
            // Profile storage is a MemoryDataStorage bound with the id Profile, so the stars and
            // session state set here exist only for this test.
            container.Bind<IFullDataStorage>().WithId("Profile").FromInstance(new MemoryDataStorage());
            container.BindInterfacesAndSelfTo<StatusManager>().AsSingle();
            container.Bind<IAnalytics>().To<DebugLogAnalytics>().AsSingle();
            container.Bind<ISceneContextLoader>().To<SceneContextLoader>().AsSingle();
            var status = container.Resolve<StatusManager>();
            // Nothing else in this container calls Initialize, so the status manager is
            // initialized here.
            status.Initialize();

            var presets = ScriptableObject.CreateInstance<HubPresset>();
            // One prefab serves quizzes, sandboxes and games. Every card therefore has the same
            // children, and any difference in star slots comes from how each activity is handled.
            presets.quizCardPrefab = presets.sandboxCardPrefab = presets.gameCardPrefab = CardPrefab();
            var hub = new GameObject("Hub");
            // The hub is kept inactive so the HubManager added to it does not wake before the
            // installer is injected.
            hub.SetActive(false);
            var activities = new GameObject("Activities").AddComponent<ActivityViewManager>();
            // The alias text names ScCustomerQuiz, the scene the active-scene assertion expects
            // after a card press.
            Serialized(activities, "sceneAlias", new TextAsset("ScCustomerQuiz:Customer_Quiz"));
            var installer = new GameObject("HubInstaller").AddComponent<HubProgressionInstaller>();
            Serialized(installer, "hubManager", hub.AddComponent<HubManager>());
            Serialized(installer, "hubPreset", presets);
            Serialized(installer, "activityViewManager", activities);
            // The installer is injected before InstallBindings so its bindings go into this
            // container. The ActivityViewManager is injected only after that, and the builder
            // below resolves it from the same container.
            container.Inject(installer);
            installer.InstallBindings();
            container.Inject(activities);
            Player.Frame();

            var session = container.Resolve<ICurriculum>().Chapters[0].Themes[0].Sessions[0];
            var quiz = session.Activities[0];
            // Two stars are stored under the first activity's fully qualified name before the
            // cards exist, so Create has to read them from status.
            status.SetActivityStars(quiz.FullyQualifiedName(), 2);
            status.Status.OpenSession(session, StatusInfo.FromPath.Main);
            IViewInstantiator view = new SimpleViewInstantiator();
            var list = Rect("Basic");
            // The builder's cards go under the Basic rect, inside a ScrollRect. Create makes one
            // card per activity, in the activities' order.
            view.Init(container, list, new GameObject("Scroll").AddComponent<ScrollRect>());
            var builder = new SessionScreenBuilder(container.Resolve<ActivityViewManager>(), view, container.Resolve<HubPresset>(), StatusInfo.FromPath.Main);
            builder.Create(session.Activities);

            // Stars (and their slots) show on trackable quizzes and sandboxes, never on games.
            Assert.Equal(session.Activities.Select(a => a.ToString()), list.Cast<Transform>().Select(card => card.name));
            // The slot flags true, true, false fix three activities in this session, and only the
            // third shows no slot.
            Assert.Equal(new[] { true, true, false }, list.Cast<Transform>().Select(card => card.Find("Slot").gameObject.activeSelf));
            Assert.Equal("Gym.Activity.Customer_Quiz.1", list.GetChild(0).Find("description").GetComponent<Text>().text);
            // The first card reads back the two stars stored above. The second reads 0, since the
            // fresh in-memory profile holds nothing for it.
            Assert.Equal(2, list.GetChild(0).GetComponent<CardConfigurator>().Stars);
            Assert.Equal(0, list.GetChild(1).GetComponent<CardConfigurator>().Stars);

            // Registering the scene name with an empty setup lets the launch load it. It is
            // unregistered at the end so other tests do not see it.
            SceneContext.RegisterScene("ScCustomerQuiz", _ => { });
            // A press is a pointer-down then a pointer-up on the card's EventTrigger. Right after
            // it, status already reports the activity as running and as the current one, with
            // launchedOneQuiz set.
            var press = list.GetChild(0).GetComponent<EventTrigger>();
            press.OnPointerDown(new PointerEventData(null));
            press.OnPointerUp(new PointerEventData(null));
            Assert.True(status.Status.InActivity);
            Assert.Equal(quiz, status.Status.CurrentActivity);
            Assert.True(status.Status.launchedOneQuiz);
            // The scene switch itself takes frames; ten are played before the active scene is
            // checked.
            Player.RunFrames(10);
            Assert.Equal("ScCustomerQuiz", SceneManager.GetActiveScene().name);
            SceneContext.UnregisterScene("ScCustomerQuiz");
        }
    }
}
