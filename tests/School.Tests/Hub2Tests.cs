// Tests of 015's hub digipad: codes typed on the skin's keys, checked by the DigicodeManager as the hub scene holds it.
using System.Collections.Generic;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization;
using TalreLin.Zenject.SceneContextHierarchy;
using TalreLin.AccountServices.Localization;
using TalreLin.AccountServices.TeacherAccess;
using TalreLin.Analytics;
using TalreLin.School.App.Installers;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;
using TalreLin.School.Hub;
using TalreLin.School.Hub.Digipad;
using TalreLin.School.Hub.Navigation;
using TalreLin.School.Hub.StateMachineBehaviour;
using TalreLin.School.Products;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VALROVIA.Glocalization;
using Xunit;
using Zenject;

namespace School.Tests
{
    /// <summary>
    /// Builds the hub's digipad from bare objects and a hand-assembled container, then types codes
    /// through its keys' EventTriggers.
    /// </summary>
    public class Hub2Tests : EngineTest
    {
        /// <summary>
        /// Loads only the school and glocalization resources: the Product, the glocalization
        /// installer and the art bundle are read from them below.
        /// </summary>
        public Hub2Tests() : base(RepoPath("015_TalreLinSchool/Resources"), RepoPath("024_VALROVIAGlocalization/Resources")) { }

        /// <summary>
        /// Makes a UI object with a RectTransform and returns its T, reusing the existing component
        /// when T is RectTransform and adding one otherwise. A null parent leaves the object at the
        /// scene root.
        /// </summary>
        static T Child<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        [Fact]
        public void Digipad_TurnsTeacherModeOnOnlyForTheAskedCodeAndRefusesAnUnknownSessionCode()
        {
            // The container is built in dependency order: the product and its installer, session
            // codes, a TeacherMode whose only code is 4711, memory storage, status, analytics and
            // localization. InitializableManager then runs the IInitializable bindings by hand,
            // since no context does it here.
            var hub = new DiContainer();
            hub.BindInstance(Resources.Load<Product>("School/Product"));
            ProductInstaller.Install(hub);
            hub.BindInterfacesAndSelfTo<SessionCodeManager>().AsSingle();
            var teacher = new TeacherMode(null, new TeacherMode.Settings { codes = new[] { 4711 } });
            hub.BindInstance(teacher);
            MemoryDataStorageInstaller.Install(hub);
            hub.BindInterfacesAndSelfTo<StatusManager>().AsSingle();
            hub.Bind<IAnalytics>().To<DebugLogAnalytics>().AsSingle();
            // The installer is an asset that the container does not create, so it is injected
            // before it installs its bindings into the hub container.
            var glocalization = (GlocalizationScriptableInstaller)Resources.Load("Glocalization/GlocalizationScriptableInstaller");
            hub.Inject(glocalization);
            glocalization.InstallBindings();
            LegacyLocalizationManagerInstaller.Install(hub);
            hub.Resolve<LegacyLocalizationManager>();
            hub.Instantiate<InitializableManager>().Initialize();
            // The hub scene's HubConfigAssetBundleMonoInstaller loads the product's art bundle.
            HubConfigAssetBundleInstaller.Install(hub, hub.Resolve<HubConfig>(), hub.Resolve<IProductResourceLoader>());

            // The digipad's animator (shown by the navigator), its state behaviour, and the scene's fields.
            var animator = Child<Animator>("Animator");
            // The animator's behaviour list gets one StateMachineEventTrigger with an empty
            // StateEnter event, set through the serialized field as a scene would set it.
            var enter = ScriptableObject.CreateInstance<StateMachineEventTrigger>();
            enter.StateEnter = new UnityEvent();
            Serialized(animator, "m_Behaviours", new List<UnityEngine.StateMachineBehaviour> { enter });
            var navigator = Child<NavigationManager>("Navigation");
            // Kept inactive so its Awake and Start do not run. After injection it serves only as
            // the digicode's navigator and digipad shower.
            navigator.gameObject.SetActive(false);
            Serialized(navigator, "m_digipadShower", animator);
            hub.Inject(navigator);
            var digicode = Child<DigicodeManager>("Digicode");
            var container = Child<RectTransform>("Container");
            var code = Child<RectTransform>("Code");
            var magnifier = Child<EventTrigger>("Magnifier");
            // Teacher codes have four digits and session codes three, with auto-verify on for
            // both, so a code is checked as soon as its last digit is typed.
            var fields = new Dictionary<string, object> { ["navigator"] = navigator, ["digipadAnimator"] = animator, ["digipadAnim"] = animator,
                ["nbDigitSession"] = 3u, ["nbDigitProf"] = 4u, ["autoVerifySession"] = true, ["autoVerifyProf"] = true, ["codeDisplayer"] = code,
                ["digipadContainer"] = container, ["magnifierMainScreenTrigger"] = magnifier, ["explanation"] = Child<Text>("Explanation"),
                ["validateContour"] = Child<Image>("Contour"), ["validate"] = Child<Image>("Validate") };
            foreach (var field in fields)
                Serialized(digicode, field.Key, field.Value);
            hub.Inject(digicode);
            Player.Frame();
            // Init runs after a frame has passed. Afterwards the keys stand under
            // Container/DigiPad, and child i is the key for digit i.
            digicode.Init(null);
            var errors = 0;
            digicode.CallbackOnError += () => errors++;
            var keys = container.Find("DigiPad");
            void Type(params int[] digits)
            {
                foreach (var digit in digits)
                    keys.GetChild(digit).GetComponent<EventTrigger>().OnPointerClick(new PointerEventData(null));
            }

            // Clicking the magnifier opens the digipad.
            magnifier.OnPointerClick(new PointerEventData(null));
            Assert.True(digicode.DigipadVisible);
            // Switches the pad to four-digit teacher codes.
            digicode.SetProfCode(true);
            // Trace: 4, 7, 1 and 2 complete a code, and 4712 is refused with the first error. The
            // digits stay shown and the fifth digit is not taken, so four remain.
            Type(4, 7, 1, 2, 5);
            Assert.Equal(1, errors);
            Assert.False(teacher.Active);
            Assert.Equal(4, code.childCount);
            // Deleting the 2 and typing 1 gives 4711, which turns teacher mode on.
            digicode.DeleteLastAdded();
            Type(1);
            Assert.True(teacher.Active);
            // An accepted teacher code closes the pad, and by the next frame the shown digits are
            // cleared.
            Assert.False(digicode.DigipadVisible);
            Player.Frame();
            Assert.Equal(0, code.childCount);

            // Back on session codes: no session has chapter 9.
            Type(9, 1, 1);
            // Three digits complete a session code, and its refusal raises the second error.
            Assert.Equal(2, errors);
        }
    }

    /// <summary>The hub scene started under the profile context as the program makes them, with the shipped art bundle.</summary>
    public class HubStartTests : HostTest
    {
        /// <summary>
        /// The hub scene's objects, as the scene would hold them: each unset object field of a behaviour gets a blank object
        /// of its type made under it, the hub's own behaviours one per type.
        /// </summary>
        static void Blank(MonoBehaviour behaviour, Dictionary<System.Type, Component> hub)
        {
            // Walks from the behaviour's own type down to MonoBehaviour, reading only the fields
            // each type declares itself, so no field is visited twice.
            for (var type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    var kind = field.FieldType;
                    // Skips fields that are private without SerializeField, fields already holding
                    // a live object, and fields whose type is neither GameObject nor a concrete
                    // Component subclass, because AddComponent needs a concrete type.
                    if ((!field.IsPublic && !System.Attribute.IsDefined(field, typeof(SerializeField))) || field.GetValue(behaviour) as Object
                        || (kind != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(kind) || kind.IsAbstract || kind == typeof(Component))))
                        continue;
                    var go = new GameObject(field.Name, typeof(RectTransform));
                    go.transform.SetParent(behaviour.transform, false);
                    // A GameObject field gets the new object itself.
                    if (kind == typeof(GameObject)) { field.SetValue(behaviour, go); continue; }
                    // Components from the program's own namespace are shared: the first one made
                    // for a type is reused for every later field of that type, across all
                    // behaviours passed with the same dictionary. Components of other types are
                    // made fresh for each field.
                    var own = kind.Namespace?.StartsWith("TalreLin") == true;
                    if (!own || !hub.TryGetValue(kind, out var component))
                    {
                        // The new object may already carry the type, as with a RectTransform
                        // field, in which case that component is used; otherwise it is added.
                        component = go.GetComponent(kind) ?? go.AddComponent(kind);
                        // Recorded before recursing, so a nested field of the same type finds this
                        // component instead of building another. This keeps a self-referencing
                        // type from recursing forever.
                        if (own) hub[kind] = component;
                        // Nested behaviours have their own fields filled in the same way.
                        if (component is MonoBehaviour inner) Blank(inner, hub);
                    }
                    field.SetValue(behaviour, component);
                }
        }

        [Fact]
        public void TheHubStartsFromTheShippedArtBundle()
        {
            // A selected profile must exist before the profile scene loads.
            app.Resolve<ISyncProfileManager>().AddAndSelect(new Profile("1", "Ann"));
            RegisterProfileScene(diskStorage: false);
            var profile = SyncFrames.Run(app.Resolve<SceneContextLoader>().LoadSceneAsync("ProfileContext",
                UnityEngine.SceneManagement.LoadSceneMode.Single, LoadSceneRelationship.None)).Context.Container;
            // The hub scene's container is a child of the profile container, so it also resolves
            // the profile and app bindings.
            var scene = profile.CreateSubContainer();
            // The hub scene's HubConfigAssetBundleMonoInstaller and StickerPackAnimationManagerInstaller.
            HubConfigAssetBundleInstaller.Install(scene, scene.Resolve<HubConfig>(), scene.Resolve<IProductResourceLoader>());
            var root = new GameObject("Hub", typeof(RectTransform));
            // Inactive while its objects are built and injected. Activating it at the end runs
            // Awake and Start with every field already set.
            root.SetActive(false);
            var hubObjects = new Dictionary<System.Type, Component>();
            var manager = root.AddComponent<HubManager>();
            // The same dictionary is passed for the manager, the glimpse and the installer, so
            // they share one component for each program type.
            Blank(manager, hubObjects);
            var glimpse = new GameObject("Glimpse", typeof(RectTransform)).AddComponent<TalreLin.School.Stickers.Views.StickerPack.StickerPackAnimationManager>();
            glimpse.transform.SetParent(root.transform, false);
            Blank(glimpse, hubObjects);
            scene.BindInstance(glimpse);
            var installer = root.AddComponent<HubProgressionInstaller>();
            Serialized(installer, "hubManager", manager);
            Serialized(installer, "hubPreset", ScriptableObject.CreateInstance<TalreLin.School.Hub.ScreenCreation.HubPresset>());
            Blank(installer, hubObjects);
            // The installer gets its dependencies first and then adds the hub's bindings to the
            // scene container.
            scene.Inject(installer);
            installer.InstallBindings();
            // What else the scene holds: the digipad animator's state behaviour and the activity scenes' aliases.
            var enter = ScriptableObject.CreateInstance<StateMachineEventTrigger>();
            enter.StateEnter = new UnityEvent();
            // Reads back the animator that Blank made for the shared DigicodeManager, through its
            // private field, so the state behaviour can be attached to it.
            var digipad = typeof(DigicodeManager).GetField("digipadAnim", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            Serialized(digipad.GetValue(hubObjects[typeof(DigicodeManager)]), "m_Behaviours", new List<UnityEngine.StateMachineBehaviour> { enter });
            Serialized(hubObjects[typeof(ActivityViewManager)], "sceneAlias", new TextAsset("ScCustomerQuiz:Customer_Quiz"));
            using var server = LocalServer.Server.Start();
            // The book info root is a static field, so it is set before the scene starts. The
            // mapped path is built from the app's major version, and the response lists a single
            // book.
            TalreLin.School.Books.BookInfoFetcher.root = server.BaseUri.ToString();
            server.Map("GET", $"/{TalreLin.Analytics.AppInfoUtility.GetVersionMajor()}/School/Gym/BookInfoBundle.json", _ => LocalServer.Response.Text(
                "{\"books\":[{\"bookName\":\"Story1\",\"pageFormat\":\"Story1_{0}\",\"pathFormat\":\"story/{0}.jpg\",\"firstPageIndex\":3,\"lastPageIndex\":4}]}"));
            var exceptions = new List<string>();
            // Only exceptions are collected, each with its stack, so a failure shows where it was
            // thrown.
            Application.LogCallback log = (message, stack, type) => { if (type == LogType.Exception) exceptions.Add(message + "\n" + stack); };
            Application.logMessageReceived += log;
            // The whole hierarchy is injected while still inactive, before any behaviour runs.
            scene.InjectGameObject(root);
            root.SetActive(true);
            Player.RunFrames(5);
            Application.logMessageReceived -= log;
            Assert.Empty(exceptions);

            // The shipped progression line, title bar and digipad skin stand in the hub.
            Assert.NotNull(root.GetComponentInChildren<TalreLin.School.Hub.Customizable.StaticBackGroundLinker>());
            Assert.NotNull(root.GetComponentInChildren<TalreLin.School.Hub.ScreenCreation.IconOnlyTitleBar>());
            // The shipped skin must carry ten DigicodeKey objects.
            Assert.Equal(10, root.GetComponentInChildren<DigipadSkinner>().GetComponentsInChildren<DigicodeKey>().Length);
        }
    }
}
