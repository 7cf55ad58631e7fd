/*
 * Tests activity rules by building their GameObjects and components in code, setting private
 * serialized fields through the chained Serialized helper and advancing frames by hand.
 * ActivitiesAMTests checks single activities with no scene loaded. HubActivityTest starts a play
 * session for a new profile, registers the profile and hub scenes, and offers Child, Fill, Make
 * and Until to build scene objects and wait on them. Its two subclasses register a build callback
 * for an activity's scene, start the hub and launch a card, then drive the activity through the
 * same touch and key calls a child's input would make. Scenes added through RegisterScene are
 * unregistered on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Activities.AlgoDance_Sandbox;
using TalreLin.School.Activities.CountingJump_MiniGame.Entities;
using TalreLin.School.Activities.CountingJump_MiniGame.Installer;
using TalreLin.School.Activities.CountingJump_MiniGame.Systems;
using TalreLin.School.Activities.Customer_Quiz;
using TalreLin.School.Activities.Customer_Quiz.Settings;
using TalreLin.School.Activities.DiceBlitz_Quiz;
using TalreLin.School.Activities.FingerBlitz_Quiz;
using TalreLin.School.Activities.GeometryBoard_Sandbox;
using TalreLin.School.Activities.GeometryBoard_Sandbox.Achievement;
using TalreLin.School.Core.Achievements.Adapter;
using VALROVIA.Achievements;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Models;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Utils;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View;
using TalreLin.School.Core.Tools.Poubelle;
using TalreLin.School.Activities.MatchMaking_Quiz.Scripts;
using TalreLin.School.Core.Tools.Levier;
using TalreLin.School.Core.Tools.MoneyMachine;
using TalreLin.School.Core.Tools.Pipes;
using TalreLin.School.Core.Menus.ControlPanel;
using TalreLin.School.Activities.BigMoney_Sandbox;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using UnityEngine.SceneManagement;
using VALROVIA.GeometryBoard;
using System.Reflection;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization;
using TalreLin.School.Activities.Customer_Quiz.CashRegister;
using TalreLin.School.Activities.Customer_Quiz.Currency;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz.Views;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Layouts;
using TalreLin.School.Hub;
using TalreLin.School.Activities._Quarantine.Template;
using TalreLin.School.Hub.ScreenCreation;
using TalreLin.School.Profiles;
using TalreLin.School.Reports;
using TalreLin.School.Stickers;
using TalreLin.School.Stickers.Packs;
using TalreLin.Zenject.SceneContextHierarchy;
using TalreLin.School.Core.Progression;
using Xunit;
using Zenject;

namespace School.Tests
{
    /// <summary>015 Activities A to M: rules not covered by ActivitiesA/B, that run without their scenes.</summary>
    public class ActivitiesAMTests : EngineTest
    {
        [Fact]
        public void GroupingMachineLayoutMatchesItsTargetOrTheCommutativeOne()
        {
            // Local factory: the platform layout as a string, plus the count of items left free
            // (outside any platform).
            GroupingMachineSandboxStatus Machine(string platforms, int free = 0) => new GroupingMachineSandboxStatus(platforms, free);
            // The target: three groups of four, which makes twelve items.
            var product = new GroupingMachineSandboxStatus("3*4");
            // Four platforms of three match the target's own layout.
            Assert.True(Machine("3+3+3+3").Equals(product));
            // Three platforms of four match the commutative layout of 3*4.
            Assert.True(Machine("4+4+4").Equals(product));
            // Six plus six also totals twelve but matches neither layout, so the total alone does
            // not count for a product.
            Assert.False(Machine("6+6").Equals(product));
            // 7:2 is two platforms of 3 with 1 left over, or three of 2 with the same remainder.
            var quotient = new GroupingMachineSandboxStatus("7:2");
            // The ToString format lists the layout in brackets, then the leftover count after a
            // bar, then the commutative layout.
            Assert.Equal("[3+3]|1  commutative:2+2+2", quotient.ToString());
            // Three platforms of two with one free item is the commutative form of 7:2.
            Assert.True(Machine("2+2+2", 1).Equals(quotient));
            // The right platforms without the leftover item do not match.
            Assert.False(Machine("3+3").Equals(quotient));
            // A quantity question counts only the total.
            Assert.True(new GroupingMachineSandboxStatus(12).Equals(Machine("5", 7)));
            // A layout that is not numeric is rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => Machine("three"));
        }

        [Fact]
        public void GroupingMachinePlatformDraggedOverTheBinIsTrashedOnlyWhenReleased()
        {
            // The manager finds its handlers (the trash controller) on its own object.
            var machine = new GameObject("machine");
            machine.SetActive(false);
            var manager = machine.AddComponent<GroupingPlatformManager>();
            var trashObject = new GameObject("trash");
            trashObject.SetActive(false);
            // The trash component gets both of its events below before the controller that
            // references it wakes.
            var trash = trashObject.AddComponent<Trash>();
            (trash.m_EvtDestroyGo, trash.m_EvtDestroyAll) = (new EventGO(), new UnityEngine.Events.UnityEvent());
            // Wires the trash controller to the trash, a bin collider at the origin, the platform
            // manager and an entity manager. Each Serialized call returns its target, so the calls
            // nest.
            Serialized(Serialized(Serialized(Serialized(machine.AddComponent<TrashController>(), "trash", trash), "trashCollider", new GameObject("bin").AddComponent<BoxCollider>()),
                "groupingPlatformManager", manager), "groupableEntityManager", new GameObject("entities").AddComponent<GroupableEntityManager>());
            // Activating wakes the manager and the trash controller, which now find each other on
            // the same object.
            machine.SetActive(true);
            // Builds an inactive platform at x with its model, two buttons and one collider that
            // serves as both base and drop area. It gets one Dragable, is activated once wired,
            // and is registered with the manager.
            GroupingPlatform Platform(float x)
            {
                var go = new GameObject("platform");
                go.SetActive(false);
                go.transform.position = new Vector3(x, 0, 0);
                var platform = go.AddComponent<GroupingPlatform>();
                var area = go.AddComponent<BoxCollider>();
                Serialized(Serialized(Serialized(platform, "model", go.AddComponent<GroupingPlatformModel>()), "addPlatformButton", go.AddComponent<DragableEventButton>()), "duplicatePlatformButton", go.AddComponent<DragableEventButton>());
                Serialized(Serialized(Serialized(platform, "baseArea", area), "dropArea", area), "dragables", new List<Dragable> { go.AddComponent<Dragable>() });
                go.SetActive(true);
                manager.PlatformAdded(platform);
                return platform;
            }
            // One platform stays at -5 so the manager still holds one after the other is trashed.
            Platform(-5f);
            // This platform sits at the origin, where the bin collider was placed.
            var dragged = Platform(0f);

            // Dragging alone must not remove the platform: the count stays at two.
            dragged.Dragables[0].OnDrag();
            Assert.Equal(2, manager.Platforms.Count);
            // Releasing the drag is what trashes the platform, which leaves one.
            dragged.Dragables[0].OnTouchUp();
            Assert.Single(manager.Platforms);
        }

        [Fact]
        public void GroupingMachineAutoModeIconShowsTheEnabledColourWhileOn()
        {
            var button = new GameObject("auto mode");
            button.SetActive(false);
            // The toggler is added while its object is inactive, so its fields are set before it
            // wakes.
            var toggler = button.AddComponent<GroupingPlatformAutoModeToggler>();
            var icon = new GameObject("icon").AddComponent<UnityEngine.UI.Image>();
            // Green marks the enabled state and grey the disabled one.
            Serialized(Serialized(Serialized(toggler, "icon", icon), "colorEnabled", Color.green), "colorDisabled", Color.grey);
            // The state view controller drives the toggler it is given. Init pushes the on or off
            // state into the icon colour.
            var state = Serialized(new GameObject("state").AddComponent<GroupingPlatformAutoModeStateViewController>(), "toggle", toggler);
            state.Init(true);
            Assert.Equal(Color.green, icon.color);
            state.Init(false);
            Assert.Equal(Color.grey, icon.color);
        }

        [Fact]
        public void FingerBlitzShowsAValueAsChildrenOfTenFingersAtMost()
        {
            // The child prefab, inactive as a prefab asset is: ten fingers and five faces.
            var prefab = new GameObject("child");
            prefab.SetActive(false);
            var child = prefab.AddComponent<Child>();
            Serialized(child, "m_SpRd", prefab.AddComponent<SpriteRenderer>());
            Serialized(child, "m_LFaces", new List<Sprite>(new Sprite[5]));
            // Ten finger objects parented under the prefab, so each clone carries its own ten.
            Serialized(child, "m_LFingers", Enumerable.Range(0, 10).Select(_ => new GameObject("finger")).Select(f => { f.transform.SetParent(prefab.transform); return f; }).ToList());

            // Created through a DiContainer so that the component receives its injections.
            var fingers = new DiContainer().InstantiateComponent<ChildFingers>(new GameObject("fingers"));
            // The root under which the Child clones are placed.
            var root = new GameObject("root").AddComponent<RendererAnchor>();
            root.transform.SetParent(fingers.transform);
            Serialized(Serialized(fingers, "m_ChildPrefab", child), "m_Root", root);

            // 37 is split into clones of at most ten fingers: 10, 10, 10 and 7.
            fingers.SetValue(37);
            Assert.Equal(new[] { 10, 10, 10, 7 }, root.GetComponentsInChildren<Child>(true).Select(c => c.IntValue));
            // The active fingers across all clones add up to the value: 10+10+10+7 = 37.
            Assert.Equal(37, fingers.GetSubChilds().Count(f => f.activeSelf));
            // A new value replaces the children (destroyed at the end of the frame).
            fingers.SetValue(20);
            // Runs one frame so the destroyed clones from 37 are removed. What remains are the two
            // clones of 20 (10 and 10).
            UnityEngine.StandIn.Player.Frame();
            Assert.Equal(2, root.transform.childCount);
        }

        [Fact]
        public void CountingJumpScoreKeepsTheBestNumberAPlayerLandedOn()
        {
            // The installer binds the entity systems into the scene context created below.
            var installer = new GameObject("entities").AddComponent<EntitySystemInstaller>();
            var container = SceneContext.Create(SceneManager.GetActiveScene(), c => c.Installers = new MonoInstaller[] { installer }).Container;
            // The score system is created from the scene container so it is injected. Start and
            // Update are called by hand.
            var scores = container.InstantiateComponent<ScoreSystem>(new GameObject("scores"));
            scores.Start();
            var go = new GameObject("player");
            var (player, score) = (go.AddComponent<Player>(), go.AddComponent<Score>());
            // Injects the player's components from the same container, so the score system can see
            // them.
            container.InjectGameObject(go);

            // Mid-jump (numberOver behind number) nothing is scored; a lower landing keeps the best.
            foreach (var (number, over) in new[] { (5, 5), (3, 3), (8, 6) })
            {
                (player.number, player.numberOver) = (number, over);
                // Trace: (5,5) lands on 5 and scores it. (3,3) is a lower landing, so 5 is kept.
                // (8,6) is mid-jump, so nothing is scored.
                scores.Update();
            }
            Assert.Equal((5, 0), (score.Value, score.ValuePrevious));
            // numberOver catching up with number completes the landing on 8.
            player.numberOver = 8;
            scores.Update();
            // The best moves from 5 to 8, and the former best becomes the previous value.
            Assert.Equal((8, 5), (score.Value, score.ValuePrevious));
        }

        [Fact]
        public void CustomerItemsTakeTheRoundsPricesAndTheItemOfTheirPriceRange()
        {
            // Item prefab factory. Its instantiated copies carry the "(Clone)" suffix checked
            // below.
            Item Prefab(string name) => new GameObject(name).AddComponent<Item>();
            // Two price ranges: apple for 1 to 5 and book for 6 to 20. An item is chosen by the
            // range its price falls in.
            var items = Serialized(ScriptableObject.CreateInstance<ItemSettings>(), "itemSettings", new List<ItemSetting>
                { new() { itemPrefab = Prefab("apple"), minPrice = 1, maxPrice = 5 }, new() { itemPrefab = Prefab("book"), minPrice = 6, maxPrice = 20 } });
            var euro = ScriptableObject.CreateInstance<TalreLin.School.Activities.Customer_Quiz.Currency.Currency>();
            euro.unit = "EUR";
            var container = new DiContainer();

            // Two fixed prices: 12 falls in the book range and 3 in the apple range. Each item
            // gets its price and the currency unit.
            var bought = items.GetItems(new CustomerQuizConfig { ItemCount = 2, Price1 = 12, Price2 = 3 }, euro, container);
            Assert.Equal(new[] { (12f, "book(Clone)", "EUR"), (3f, "apple(Clone)", "EUR") }, bought.Select(i => (i.price, i.name, i.unit)));
            // Fixed prices stop at the first zero, whatever the item count.
            Assert.Equal(new[] { 4f }, items.GetItems(new CustomerQuizConfig { ItemCount = 3, Price1 = 4 }, euro, container).Select(i => i.price));
            // Drawn prices: "Only5" makes every item after the first cost five.
            var round = new CustomerQuizConfig { ItemCount = 3, MinPrice = 2, MaxPrice = 2, ModeAdd = "Only5" };
            // MinPrice equals MaxPrice, so the drawn first price is always 2. "Only5" then sets
            // the second and third items to 5.
            Assert.Equal(new[] { 2f, 5f, 5f }, items.GetItems(round, euro, container).Select(i => i.price));
        }

        [Fact]
        public void MatchMakingTagsAreOneTagPerValueAndBundlesAreFoundByName()
        {
            // The logical combination needs two distinct tags: a tag is its value, whatever its translation.
            var tags = new[] { new MatchMakingCard.Tag { tagValue = "red", tagTranslationKey = "a" }, new MatchMakingCard.Tag { tagValue = "red", tagTranslationKey = "b" }, new MatchMakingCard.Tag { tagValue = "blue" } };
            // Three tags, but two share the value "red" with different translation keys, so
            // Distinct keeps two.
            Assert.Equal(2, tags.Distinct().Count());
            // Card equality compares the value only and ignores the translation key.
            Assert.True(new MatchMakingCard { value = "3" }.Equals(new MatchMakingCard { value = "3", translationKey = "three" }));

            var bundle = ScriptableObject.CreateInstance<MatchMakingBundle>();
            bundle.name = "fruits";
            // The localizer holds its bundles in a serialized list and looks a bundle up by its
            // asset name.
            var localizer = Serialized(ScriptableObject.CreateInstance<MatchMakingBundleLocalizer>(), "bundles", new List<MatchMakingBundle> { bundle });
            Assert.Same(bundle, localizer.GetBundle("fruits"));
            // An unknown bundle name throws instead of returning null.
            Assert.Throws<ArgumentException>(() => localizer.GetBundle("cars"));
        }

        [Fact]
        public void GeometryBoardInstallerGivesTheBoardItsPrefabsAndItsStateToTheAchievements()
        {
            var board = new GameObject("board").AddComponent<GeometryBoardMain>();
            var settings = new GeometryBoardMain.Settings();
            // The installer is given the board and a settings object, which it binds into the
            // scene container.
            var installer = Serialized(Serialized(new GameObject("installer").AddComponent<GeometryBoardGameInstaller>(), "geometryBoardMain", board), "geometryBoardSettings", settings);
            var container = SceneContext.Create(SceneManager.GetActiveScene(), c => c.Installers = new MonoInstaller[] { installer }).Container;
            // The installer binds this exact settings instance.
            Assert.Same(settings, container.Resolve<GeometryBoardMain.Settings>());

            // An empty board has no shape; an expected state with the coordinate-only flag ignores the board size.
            var shapes = container.InstantiateComponent<GeometryBoardShapeStateManager>(new GameObject("shapes")).GetState();
            // An empty board's shape state equals a default shape state with no shapes.
            Assert.True(shapes.Equals(new GeometryBoardShapeState()));
            // A state that expects a square differs from the empty board's state.
            Assert.False(shapes.Equals(new GeometryBoardShapeState { shapeTypeList = { GeometryTypes.Square } }));
            // The layout state of the same board, compared below in coordinate-only mode.
            var state = container.InstantiateComponent<GeometryBoardStateManager>(new GameObject("state")).GetState();
            // With checkCoordinateOnly the expected board size of 9 does not matter.
            Assert.True(state.Equals(new GeometryBoardState { data = new GeometryBoardData { boardSize0 = 9 }, checkCoordinateOnly = true }));
            // In coordinate-only mode the board type still counts, so a circle board does not
            // match.
            Assert.False(state.Equals(new GeometryBoardState { data = new GeometryBoardData { boardType = BoardyTypes.Circle }, checkCoordinateOnly = true }));
        }
    }

    /// <summary>015 activities played as the hub launches them, in the profile context under the project context as the host installs it.</summary>
    /// <summary>Activities launched from a hub card: a play session started (profile and hub contexts), each activity's scene
    /// built as it holds its objects.</summary>
    public abstract class HubActivityTest : HostTest
    {
        /// <summary>
        /// Names registered through RegisterScene, which Dispose unregisters.
        /// </summary>
        readonly List<string> scenes = new();

        /// <summary>
        /// Passes the resources folder under the repository root to the host base.
        /// </summary>
        protected HubActivityTest() : base(RepoPath("016_valrovia/Resources")) { }

        public override void Dispose()
        {
            // Unregisters each activity scene before the base tears the host down.
            scenes.ForEach(SceneContext.UnregisterScene);
            base.Dispose();
        }

        /// <summary>
        /// Registers a scene build callback that runs when the scene is created, and records its
        /// name for Dispose.
        /// </summary>
        protected void RegisterScene(string name, Action<SceneContext> build)
        {
            scenes.Add(name);
            SceneContext.RegisterScene(name, build);
        }

        /// <summary>
        /// Resolves T from the container of the "ProfileContext" scene, found through the app's
        /// SceneContextRegistry. The session must already be started.
        /// </summary>
        protected T Profile<T>() => app.Resolve<SceneContextRegistry>().GetSceneContextForScene("ProfileContext").Container.Resolve<T>();

        /// <summary>Starts a play session for a new profile and returns the hub's card launcher, that knows the activity scenes
        /// by the aliases given ("ScScene:Activity" lines).</summary>
        protected ActivityViewManager StartHub(string sceneAliases)
        {
            // A new profile is added and selected before the session starts, because the session
            // runs for the selected profile.
            app.Resolve<ISyncProfileManager>().AddAndSelect(new Profile("1", "Ann"));
            // The profile scene's installer of the quiz views, that each activity scene resolves with its own star bar.
            RegisterProfileScene(diskStorage: false, scene => scene.Installers = scene.Installers.Append(Child(scene.transform, "Views", typeof(ActivityQuizViewInstaller)).GetComponent<ActivityQuizViewInstaller>()).ToArray());
            // Assigned by the hub scene's build callback while the session starts. It stays null
            // if that scene is never built.
            ActivityViewManager hub = null;
            // The hub's manager stands outside the scene's objects: only the card's launch is played here.
            var manager = new GameObject("Hub");
            manager.SetActive(false);
            // Kept across scene loads, so the HubManager bound from it is not destroyed when the
            // activity scene loads.
            UnityEngine.Object.DontDestroyOnLoad(manager);
            SceneContext.RegisterScene("ScHubProgression", context =>
            {
                // The card launcher reads the "scene:activity" aliases from a text asset placed in
                // its serialized field.
                hub = Serialized(Child(context.transform, "Activities", typeof(ActivityViewManager)).GetComponent<ActivityViewManager>(), "sceneAlias", new TextAsset(sceneAliases));
                // Extra bindings for the hub scene's container: a blank hub preset and the
                // HubManager added on the object kept outside the scene.
                SceneContext.ExtraBindingsInstallMethod = c => { c.BindInstance(ScriptableObject.CreateInstance<HubPresset>()); c.BindInstance(manager.AddComponent<HubManager>()); };
            });
            var start = ScriptableObject.CreateInstance<ProfileSessionStartCommand>();
            // The command is injected from the app container before it runs.
            app.Inject(start);
            // The session start is run to completion synchronously, and then one more frame lets
            // the new scenes wake.
            SyncFrames.Run(start.Execute());
            UnityEngine.StandIn.Player.Frame();
            return hub;
        }

        protected static Transform Child(Transform parent, string name, params Type[] components)
        {
            // Parented first, so that an object of a scene not yet installed wakes after its injection.
            var go = new GameObject(name);
            // Parenting with worldPositionStays false keeps the local transform at its defaults
            // under the parent.
            go.transform.SetParent(parent, false);
            foreach (var component in components) go.AddComponent(component);
            return go.transform;
        }

        /// <summary>What the scene or prefab holds for a behaviour: each serialized reference it leaves empty gets a blank
        /// child (the art), a blank clip, or its serializable class (Unity never leaves those null).</summary>
        protected static T Fill<T>(T target, Transform owner, int depth = 2)
        {
            // Walks from the runtime type up its base types, stopping at MonoBehaviour or object.
            // With DeclaredOnly, each field is visited once at the class that declares it.
            for (var type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // t is the declared field type and current is its present value.
                    var (t, current) = (field.FieldType, field.GetValue(target));
                    // Skips fields Unity does not serialize (neither public nor marked
                    // SerializeField). It also skips fields already set, unless they hold a
                    // destroyed UnityEngine.Object, which converts to false.
                    if (!(field.IsPublic || field.IsDefined(typeof(SerializeField))) || (current != null && !(current is UnityEngine.Object o && !o))) continue;
                    object value = null;
                    // AudioClip has no public constructor, so it is created through its non-public
                    // one.
                    if (t == typeof(AudioClip)) value = Activator.CreateInstance(t, true);
                    else if (t == typeof(GameObject)) value = Child(owner, field.Name).gameObject;
                    else if (t == typeof(Transform)) value = Child(owner, field.Name);
                    else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && depth > 0) value = Fill(Child(owner, field.Name, t).GetComponent(t), owner, depth - 1);
                    else if (t.IsClass && t.IsSerializable && !t.IsGenericType && t.GetConstructor(Type.EmptyTypes) != null) value = Fill(Activator.CreateInstance(t), owner, depth - 1);
                    // Fields of any other type stay as they were.
                    if (value != null) field.SetValue(target, value);
                }
            return target;
        }

        /// <summary>
        /// Creates a child holding T and lets set fill chosen fields first. Fill then leaves those
        /// fields alone, because it only fills empty references.
        /// </summary>
        protected static T Make<T>(Transform parent, string name, Action<T> set = null) where T : Component
        {
            var component = Child(parent, name, typeof(T)).GetComponent<T>();
            set?.Invoke(component);
            return Fill(component, component.transform);
        }

        protected static void Until(Func<bool> done)
        {
            // Advances up to 3000 frames and stops as soon as done holds. The final assert fails
            // the test if the condition never came true.
            for (var frame = 0; frame < 3000 && !done(); frame++) UnityEngine.StandIn.Player.Frame();
            Assert.True(done());
        }
    }

    public class ActivitiesFromHubTests : HubActivityTest
    {
        [Fact]
        public void CustomerQuizCountsAWrongTotalAndAWrongChangeThenPassesItsStep()
        {
            // Set by the scene build callback once the launched activity's scene is created.
            CustomerQuiz quiz = null;
            var keys = new Dictionary<KeyCode, Touchable>();
            // The build callback also fills keys with the Touchable of each keypad digit and of
            // Return.
            RegisterScene("ScCustomerQuiz", context => quiz = CustomerScene(context, keys));
            var hub = StartHub("ScCustomerQuiz:Customer_Quiz");

            // The first session of the first theme of the first chapter of the profile's
            // curriculum, whose first activity is launched.
            var session = Profile<ICurriculum>().Chapters[0].Themes[0].Sessions[0];
            hub.LaunchActivity(session.Activities[0], StatusInfo.FromPath.StartedSessionList);
            // Waits for the scene to be built and for a customer carrying its items to appear.
            Until(() => quiz && quiz.GetComponentInChildren<Customer>());
            var register = UnityEngine.Object.FindObjectOfType<CashRegister>();
            // The expected total is the sum of the item prices, cast to int for typing on the
            // keypad.
            var total = (int)quiz.GetComponentInChildren<Customer>().ItemContainer.GetComponentsInChildren<Item>().Sum(item => item.price);
            // Types an amount digit by digit and then presses Return. For 13: '1' - '0' = 1 maps
            // to Keypad1, then Keypad3, then Return.
            void Type(int amount)
            {
                foreach (var digit in amount.ToString()) keys[KeyCode.Keypad0 + (digit - '0')].m_TouchUp();
                keys[KeyCode.Return].m_TouchUp();
            }

            // A wrong total is an error of the step; the right one has the customer pay 20.
            Type(total + 1);
            // The wrong total is recorded as one error on the current step.
            Assert.Equal(new[] { 1 }, quiz.GetState().errors);
            Type(total);
            // The drop zone where the customer's payment is collected, shown once the right total
            // has been entered.
            var money = quiz.transform.Find("moneyDropClickZone").GetComponent<Touchable>();
            Until(() => money.gameObject.activeSelf);
            // Clicking the shown money drop zone takes the payment and opens the drawer.
            money.m_ClickedUp();
            Until(() => register.drawerState == CashRegisterDrawerState.Open);
            // No change given is a second error; the change taken from the drawer passes the step.
            keys[KeyCode.Return].m_TouchUp();
            // Pressing Return with no change given raises the step's error count to two.
            Assert.Equal(new[] { 2 }, quiz.GetState().errors);
            // Greedy change from the drawer, largest coin first. With a total of 13 the change is
            // 7, taken as 5 and then 2, since 10 is larger than 7.
            var change = 20f - total;
            foreach (var coin in register.Items.OrderByDescending(c => c.Value).ToList())
                if (coin.Value <= change)
                {
                    change -= coin.Value;
                    coin.Touchable.m_ClickedUpTch(coin.Touchable);
                }
            keys[KeyCode.Return].m_TouchUp();
            var status = Profile<StatusManager>();
            // Stars are stored per activity under "Customer_Quiz_1". Even with two errors, passing
            // the step gives one star.
            Until(() => status.GetActivityStars("Customer_Quiz_1") > 0);
            Assert.Equal(1, status.GetActivityStars("Customer_Quiz_1"));
        }

        /// <summary>The customer quiz's scene: the shop (cash register, drawer, drop zones), its currency, items and customers.</summary>
        static CustomerQuiz CustomerScene(SceneContext context, Dictionary<KeyCode, Touchable> keys)
        {
            var scene = context.transform;
            // Tagged so the activity's main camera lookup finds it.
            Child(scene, "Main Camera", typeof(Camera)).tag = "MainCamera";
            // Prefabs sit under an inactive root object, so they never wake; only their clones do.
            var prefabs = Child(null, "Prefabs");
            prefabs.gameObject.SetActive(false);
            var euro = ScriptableObject.CreateInstance<TalreLin.School.Activities.Customer_Quiz.Currency.Currency>();
            euro.unit = "EUR";
            // One coin prefab per face value 1, 2, 5 and 10, each with a collider and a Touchable
            // wired into its CurrencyItem.
            euro.elements = new[] { 1f, 2f, 5f, 10f }.Select(value =>
            {
                var coin = Child(prefabs, "Coin" + value, typeof(BoxCollider), typeof(Touchable), typeof(CurrencyItem)).GetComponent<CurrencyItem>();
                Serialized(Serialized(coin, "boxCollider", coin.GetComponent<BoxCollider>()), "touchable", coin.GetComponent<Touchable>());
                return new CurrencyElement { value = value, prefab = coin };
            }).ToList();
            // An item prefab filled by Make, with a "Label" child.
            Item Goods(string name)
            {
                var item = Make<Item>(prefabs, name);
                Child(item.transform, "Label");
                return item;
            }
            // The same two price ranges as the items test: apple for 1 to 5 and book for 6 to 20.
            var items = Serialized(ScriptableObject.CreateInstance<ItemSettings>(), "itemSettings", new List<ItemSetting>
                { new() { itemPrefab = Goods("apple"), minPrice = 1, maxPrice = 5 }, new() { itemPrefab = Goods("book"), minPrice = 6, maxPrice = 20 } });

            var register = Make<CashRegister>(scene, "CashRegister");
            // Keypad0 to Keypad9 plus Return. keyCode is set before Fill, and the button's
            // Touchable is taken from its children, including inactive ones.
            foreach (var key in Enumerable.Range(0, 10).Select(d => KeyCode.Keypad0 + d).Append(KeyCode.Return))
                keys[key] = Make<KeyboardButton>(register.NumericPad.transform, key.ToString(), b => Serialized(b, "keyCode", key)).GetComponentInChildren<Touchable>(true);
            // One drawer box per currency element, so every coin value has a place in the drawer.
            foreach (var element in euro.elements) Child(register.Drawer.transform, "Box" + element.value, typeof(LinearDistributor), typeof(CashRegisterDrawerBox));

            // The quiz's fields are set inside Make's callback, so Fill afterwards completes only
            // the ones left empty.
            var quiz = Make<CustomerQuiz>(scene, "CustomerQuiz", q =>
            {
                Serialized(Serialized(q, "activityName", "Customer_Quiz"), "activityType", ActivityType.Quiz);
                Serialized(Serialized(Serialized(q, "currency", euro), "euroCurrency", euro), "cashRegister", register);
                Serialized(Serialized(q, "itemSettings", items), "soundSettings", Fill(ScriptableObject.CreateInstance<MoneyGameSoundSettings>(), null));
                Serialized(q, "customerPrefabs", new[] { "Ann", "Bob" }.Select(name => Make<Customer>(prefabs, name)).ToList());
                Serialized(q, "customerMoneyDropZone", Child(scene, "MoneyZone", typeof(LinearDistributor)));
                Serialized(q, "customerChangeDropZone", Child(scene, "ChangeZone", typeof(BoxCollider), typeof(LinearDistributor)));
                // The end animation is turned off; the inactivity threshold is set to 10.
                Serialized(Serialized(q, "cashRegisterInactivityDurationThreshold", 10f), "quizEndAnimationEnabled", false);
                Serialized(q, "m_AppGB", Make<AppGameBase>(q.transform, "Game", g => Serialized(g, "m_Fond", Child(g.transform, "Back", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>())));
            });
            // The star bar made by Fill inside the quiz and a "Home" loader are bound into the
            // scene container.
            var (starBar, home) = (quiz.GetComponentInChildren<ActivityQuizStarBarView>(true), Make<SceneContextMonoLoader>(scene, "Home"));
            // The scene's extra bindings carry the star bar and the home loader into the activity
            // scene's container.
            SceneContext.ExtraBindingsInstallMethod = c => { c.BindInstance(starBar); c.BindInstance(home); };
            return quiz;
        }
    }

    /// <summary>Sandboxes launched from a hub card, each with the config row its scene holds as default (the shipped curriculum has none for them).</summary>
    public class SandboxesFromHubTests : HubActivityTest
    {
        /// <summary>Launches the sandbox from its card once the hub is up.</summary>
        void Launch(string scene, string activity)
        {
            // The alias line maps the activity name to its scene for the card launcher.
            var hub = StartHub(scene + ":" + activity);
            // The card names the "Default" config with tracking disabled, from the main path.
            hub.LaunchActivity(new ActivityInfo(activity, "Default", ActivityAdvancementType.Basic, ActivityToolType.Sandbox, ActivityTrackingMode.Disabled), StatusInfo.FromPath.Main);
        }

        /// <summary>The scene's sandbox controller with its default config row, and the scene's achievement installers.</summary>
        static T Sandbox<T>(Transform scene, string activity, string config, Action<T> set = null, Action<DiContainer> bindings = null) where T : ActivityController
        {
            // Each scene using a sandbox installs the achievement manager, a single
            // AchievementSaver and any bindings the test adds.
            SceneContext.ExtraBindingsInstallMethod = c =>
            {
                AchievementManagerInstaller.Install(c);
                c.Bind<AchievementSaver>().AsSingle();
                bindings?.Invoke(c);
            };
            // The default config is a text asset with a header row and one data row, separated by
            // ';'. It is set before Fill, like activityName.
            return Make<T>(scene, activity, s => { Serialized(Serialized(s, "activityName", activity), "m_DefaultConfig", new TextAsset(config)); set?.Invoke(s); });
        }

        [Fact]
        public void BigMoneysMachineTakesCoinsFromItsPipesAndPaysTheirTotalOutAsTheCoinsSplitIt()
        {
            (MultiPipeBase pipes, BigMachine machine, Levier lever) = (null, null, null);
            RegisterScene("ScBigMoney", context =>
            {
                var scene = context.transform;
                Child(scene, "Main Camera", typeof(Camera)).tag = "MainCamera";
                var controls = Child(scene, "Controls", typeof(ControlPanelInputPipeController)).GetComponent<ControlPanelInputPipeController>();
                // The coin the scene names (the shipped valuable); a pipe's prefab and the pipes of each face value it is rebuilt from.
                var coins = Resources.Load<ValuableCoins>("coinsdragable");
                var prefabs = Child(null, "Prefabs");
                prefabs.gameObject.SetActive(false);
                // The prefab of a single pipe, kept under the inactive prefab root.
                var pipe = Make<PipeVlb>(prefabs, "Pipe");
                // Builds a multi-pipe under the scene with one inactive PipeVlb per face value
                // under its "Pipes" root. Each pipe gives a coin of forced value v and uses no
                // container.
                MultiPipeBase Pipes(string name, params int[] values)
                {
                    var multi = Child(scene, name, typeof(MultiPipeBase)).GetComponent<MultiPipeBase>();
                    var root = Child(multi.transform, "Pipes");
                    Serialized(Serialized(multi, "m_RootPipe", root.gameObject), "m_PipePrefab", pipe);
                    Serialized(multi, "pipeList", values.Select(v => Make<PipeVlb>(root, "Coins_" + v, p =>
                    {
                        Serialized(Serialized(p, "m_ForceValue", (float)v), "useContainer", false);
                        // Both the pipe's shown coin and the coin it ejects come from the loaded
                        // coin.
                        p.m_RepPrefab = p.m_OutPutPrefab = coins.gameObject;
                        p.gameObject.SetActive(false);
                    })).ToList());
                    return Fill(multi, multi.transform);
                }
                // Pipes of 1, 2 and 5. The config row "2/5" keeps the pipes of 2 and 5, so
                // PipeList index 0 is 2 and index 1 is 5.
                pipes = Pipes("PipePieceEU", 1, 2, 5);
                // The machine: its coin slot, counter, eyes, lever (wired to pay out), output and spawn spots.
                machine = Child(scene, "BigMachine", typeof(BoxCollider), typeof(BigMachine)).GetComponent<BigMachine>();
                lever = Child(machine.transform, "Levier", typeof(Touchable), typeof(MeshRenderer), typeof(Levier)).GetComponent<Levier>();
                Serialized(Serialized(Serialized(lever, "m_RootLevier", Child(lever.transform, "Stick").gameObject), "m_Levier", lever.GetComponent<Renderer>()), "m_Tch", lever.GetComponent<Touchable>());
                // The lever's trigger event is wired to Compute, so pressing the lever runs the
                // machine's payout.
                lever.m_EvtTriggerOn = new UnityEngine.Events.UnityEvent();
                lever.m_EvtTriggerOn.AddListener(machine.Compute);
                // Serialized fields of the machine: coin slot, lever, screen collider, counter
                // text, eyes renderer, output spot and spawn spot.
                foreach (var (field, value) in new (string, object)[] { ("m_CoinsSpot", Child(machine.transform, "Slot", typeof(BoxCollider), typeof(CoinsSpot)).GetComponent<CoinsSpot>()),
                    ("m_Levier", lever), ("m_ScreenCol", machine.GetComponent<BoxCollider>()), ("m_Compteur", Child(machine.transform, "Counter", typeof(TextMesh)).GetComponent<TextMesh>()),
                    ("m_RndYeux", Child(machine.transform, "Eyes", typeof(MeshRenderer)).GetComponent<Renderer>()), ("m_OutputSpot", Child(machine.transform, "Output").gameObject),
                    ("m_SpwanPos", Child(machine.transform, "Spawn").gameObject) })
                    Serialized(machine, field, value);
                // The value limit of 100 from the config row is far above the 9 inserted here.
                Sandbox<ScBigMoney>(scene, "BigMoney_Sandbox", "LCoins;ValueMax\n2/5;100", s =>
                {
                    // The pipe sets other than PipePieceEU are built empty.
                    foreach (var (field, value) in new[] { ("m_PipePiece", Pipes("PipePiece")), ("m_PipeBillet", Pipes("PipeBillet")), ("m_PipePieceEU", pipes), ("m_PipeBilletEU", Pipes("PipeBilletEU")) })
                        Serialized(s, field, value);
                    (s.m_BM, s.m_EUR, s.m_NOK) = (machine, coins, coins);
                }, c => c.BindInstance(controls));
            });
            Launch("ScBigMoney", "BigMoney_Sandbox");
            // The config keeps the pipes of 2 and 5.
            Until(() => pipes && pipes.PipeList.Count == 2 && pipes.PipeList[0].gameObject.activeInHierarchy);
            var given = new List<GameObject>();
            // Each coin the pipes eject is collected so that it can be dragged.
            pipes.m_EvtEjectGo.AddListener(given.Add);

            // The child taps the pipe of 2 twice, turns to the pipe of 5 and taps it, and drags each coin into the machine's slot.
            foreach (var (tap, turn) in new[] { (0, false), (0, false), (1, true) })
            {
                // Touching the multi-pipe's m_Tch child switches the shown pipe. The wait below
                // checks that the wanted pipe is shown and the other is hidden.
                if (turn) pipes.transform.Find("m_Tch").GetComponent<Touchable>().OnTouchDown();
                Until(() => pipes.PipeList[tap].gameObject.activeInHierarchy && !pipes.PipeList[1 - tap].gameObject.activeSelf);
                // A pipe just shown starts on the next frame, before the child can tap it.
                UnityEngine.StandIn.Player.Frame();
                pipes.PipeList[tap].GetTouchable().OnTouchDown();
                Until(() => given.Count > 0);
                // Only the first ejected coin is used; the list is cleared for the next tap.
                var touch = given[0].GetComponent<Touchable>();
                given.Clear();
                // The drag is played as touch down, drag, and touch up after the coin enters the
                // slot.
                touch.OnTouchDown();
                touch.OnDrag();
                // The physics engine (not in the stand-in) reports the coin's collider entering the slot's trigger.
                machine.GetComponentInChildren<CoinsSpot>().SendMessage("OnTriggerEnter", touch.GetComponent<Collider>());
                touch.OnTouchUp();
                // One frame lets the machine take the dropped coin into its value.
                UnityEngine.StandIn.Player.Frame();
            }
            // 2 + 2 + 5 = 9 has been inserted.
            Assert.Equal(9f, machine.Value);

            var paid = new List<float>();
            // Records the value of each coin the machine ejects, in order.
            machine.m_OnEject += coin => paid.Add(coin.GetComponent<ValuableCoins>().Value);
            lever.GetComponent<Touchable>().OnTouchDown();
            // Sixty frames give the payout time to eject all its coins.
            UnityEngine.StandIn.Player.RunFrames(60);
            // The 9 is paid out largest coin first as 5, 2 and 2, and the machine's value drops
            // back to 0.
            Assert.Equal(new[] { 5f, 2f, 2f }, paid);
            Assert.Equal(0f, machine.Value);
        }

        [Fact]
        public void GeometryBoardReadsARightTriangleAndARectangleFromTheBandsOnItsPegs()
        {
            GeometryBoardMain board = null;
            GeometryBoardMain.Settings bands = null;
            (GeometryBoardStateManager layout, GeometryBoardShapeStateManager shapes) = (null, null);
            RegisterScene("ScGeometryBoard", context =>
            {
                var scene = context.transform;
                Child(scene, "Main Camera", typeof(Camera)).tag = "MainCamera";
                // The board scene and band settings come from the shared builders of
                // Valrovia016Tests.
                board = Valrovia016Tests.GeoboardScene(scene);
                var installer = Child(scene, "Installer", typeof(GeometryBoardGameInstaller)).GetComponent<GeometryBoardGameInstaller>();
                Serialized(Serialized(installer, "geometryBoardMain", board), "geometryBoardSettings", bands = Valrovia016Tests.BandSettings());
                // The installer is the scene context's only installer, so the board and settings
                // are bound before the managers are injected.
                context.Installers = new MonoInstaller[] { installer };
                (layout, shapes) = (Make<GeometryBoardStateManager>(scene, "Layout"), Make<GeometryBoardShapeStateManager>(scene, "Shapes"));
                Sandbox<GeometryBoard_Sandbox>(scene, "GeometryBoard_Sandbox", "Name;Eraser\nDefault;False");
            });
            Launch("ScGeometryBoard", "GeometryBoard_Sandbox");
            // Waits until the board has a current board and its clear coroutine has finished, so
            // setting the state is not undone by a clear.
            Until(() => board && board.currentBoard && board.clearBoardCoroutine == null);
            // The band prefabs are activated so their instances come out active.
            bands.elasticPrefab.gameObject.SetActive(true);
            bands.elasticPoint.gameObject.SetActive(true);

            // A red band stretched over the given pegs, in order.
            GeometryBoardData.ElasticData Band(params (int x, int y)[] pegs) =>
                new GeometryBoardData.ElasticData { color = Color.red, CoordList = pegs.Select(p => new GeoCoordinate(p.x, p.y)).ToList() };
            // A 6x6 square board whose coordinates start at (0,0).
            var data = new GeometryBoardData { boardType = BoardyTypes.Square, boardSize0 = 6, boardSize1 = 6, startCoordinate = new GeoCoordinate(0, 0) };
            // Legs of 3 along both axes meet at (0,0), which makes a right angle.
            data.elasticDatas.Add(Band((0, 0), (3, 0), (0, 3)));
            // Corners (1,1), (4,1), (4,2) and (1,2) make a 3 by 1 rectangle, so it reads as a
            // rectangle rather than a square.
            data.elasticDatas.Add(Band((1, 1), (4, 1), (4, 2), (1, 2)));
            layout.SetState(new GeometryBoardState { data = data });
            // Thirty frames let the bands be placed and the shapes be read.
            UnityEngine.StandIn.Player.RunFrames(30);

            var read = shapes.GetState().shapeTypeList;
            Assert.Equal(2, read.Count);
            // HasFlag is used because the triangle may carry other type flags beside the right
            // angle. The rectangle must be exactly Rectangle.
            Assert.True(read[0].HasFlag(GeometryTypes.TriangleRightAngle));
            Assert.Equal(GeometryTypes.Rectangle, read[1]);
        }

        [Fact]
        public void ASandboxPlayedOnItsSceneConfigResumesTheProgressSavedForThatConfig()
        {
            // Assigned when the scene is built, so the wait below first fails until the launch
            // creates it.
            TalreLin.School.Activities.MultGrid_Sandbox.Script.ScMultSandbox sandbox = null;
            RegisterScene("ScMultGrid", context =>
            {
                Child(context.transform, "Main Camera", typeof(Camera)).tag = "MainCamera";
                sandbox = Sandbox<TalreLin.School.Activities.MultGrid_Sandbox.Script.ScMultSandbox>(context.transform, "MultGrid_Sandbox", "Name;Eraser\nDefault;False");
            });
            var hub = StartHub("ScMultGrid:MultGrid_Sandbox");
            // Ten minutes played in an earlier launch that fell back to the scene's config, saved under its _Default name.
            Profile<ProgressionStatusManager>().SetProgression(new TalreLin.School.Core.Activities.Sandbox.ActivitySandboxProgression { name = "MultGrid_Sandbox_Default", time = 600 });

            // The card names a config the app does not ship, so the scene's config is played again.
            hub.LaunchActivity(new ActivityInfo("MultGrid_Sandbox", "9", ActivityAdvancementType.Basic, ActivityToolType.Sandbox, ActivityTrackingMode.Disabled), StatusInfo.FromPath.Main);
            // Passes once the sandbox's state has taken the 600 seconds saved for its config.
            Until(() => sandbox && sandbox.GetState().time >= 600);
        }
    }
}
