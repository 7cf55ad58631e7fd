/*
 * Drives many parts of the program through Xunit facts: equations, expression trees and their
 * views, number-line values and zoom, shape detection, achievements, the profiler, resource
 * caches, pointer routing, the geoboard, the basket tray, circle fractions and word-problem tiles.
 * Scene objects are usually built inactive, their private serialized fields are filled through
 * Serialized, and only then are they activated, so the components' wake-up code sees the finished
 * wiring. Frame-driven work such as coroutines, web requests and touch input is advanced
 * explicitly with Player.Frame or RunFrames before anything is asserted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TALRETRA.Math.Equation;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using valrovia.Expressions;
using valrovia.ExpressionViewer;
using VALROVIA.Achievements;
using VALROVIA.Core;
using VALROVIA.Diagnostics;
using VALROVIA.GeometryBoard;
using VALROVIA.InputEventSystem;
using VALROVIA.NumberLine;
using VALROVIA.WebCache;
using Xunit;
using Zenject;

namespace School.Tests
{
    /// <summary>
    /// Serialized is used here without qualification, from static helpers too, and is often chained
    /// on its own result; it comes from the EngineTest base.
    /// </summary>
    public class Valrovia016Tests : EngineTest
    {
        /// <summary>
        /// Parses both sides of 2x+3 = 7 and solves for x, which gives 2. SimplifyEquation's return
        /// value is not kept, so the solver is handed the same eqt object afterwards.
        /// </summary>
        [Fact]
        public void ParsesSimplifiesAndSolvesAnEquation()
        {
            var parser = new MthTermeParser();
            var eqt = new MthEquation(parser.Execute("2*x+3"), parser.Execute("7"));
            MthEquationSimplifier.SimplifyEquation(eqt);
            Assert.Equal("2", new MthEquationSolver(eqt, "x").Solve().Print(-1));
        }

        /// <summary>
        /// With every parameter evaluating to 10, x+2+3*(4-1) is 10+2+9 = 21. The casts show the
        /// tree's shape: the root's right child is 3*(4-1), and that node's right child is 4-1.
        /// </summary>
        [Fact]
        public void BuildsEvaluatesMergesAndUndoesAnExpression()
        {
            var expression = new Expression("x+2+3*(4-1)");
            var context = new EvaluationContext { EvaluateParameter = (name, c) => 10 };
            Assert.Equal(21, expression.Evaluate(context));

            var history = new ExpressionHistory(10);
            // The history is pushed before any merge, and Pop must give back the unmerged text, so
            // what was pushed must not change while the live expression is merged.
            history.Push(expression);
            // 4-1 becomes 3, then 3*3 becomes 9, then x+2+9 regroups as x+11.
            var sub = ((ExpressionBinaryOperator)((ExpressionBinaryOperator)expression.Root).Right).Right;
            expression.Merge(sub);
            expression.Merge(((ExpressionBinaryOperator)expression.Root).Right);
            expression.Merge(expression.Root);
            Assert.Equal("x+11", expression.Print());
            // Merging keeps the value: x+11 with x = 10 is still 21.
            Assert.Equal(21, expression.Evaluate(context));
            Assert.Equal("x+2+3*(4-1)", history.Pop().Print());
        }

        /// <summary>
        /// x-2-3 is a subtraction whose left side is another subtraction, and CanMerge is expected
        /// to refuse it at the root. An unclosed bracket must throw FormatException when the
        /// expression is built.
        /// </summary>
        [Fact]
        public void ASubtractionIsNotRegroupedAcrossAnotherSubtraction()
        {
            var expression = new Expression("x-2-3");
            Assert.False(expression.CanMerge(expression.Root));
            Assert.Throws<FormatException>(() => new Expression("2*(3+"));
        }

        /// <summary>
        /// The right operand of the addition is a negation, and the root is expected not to be
        /// mergeable.
        /// </summary>
        [Fact]
        public void AnOperatorBeforeANegatedOperandIsNotMerged()
        {
            var expression = new Expression("5+-x");
            Assert.False(expression.CanMerge(expression.Root));
        }

        /// <summary>
        /// Builds only the wiring ExpressionViewBuilder reads: a bundle naming a text-token prefab
        /// and a binary-operator prefab, the latter holding its operation and bracket tokens in
        /// serialized fields. In 10-(4-1) the inner subtraction must show brackets: without them it
        /// would read 10-4-1, which is 5 and not 7.
        /// </summary>
        [Fact]
        public void AGroupedRightSubtractionIsShownInBrackets()
        {
            var prefabs = new GameObject("prefabs");
            // A token is a child object carrying ExpressionTokenView, with a Text on a further
            // child made by Part.
            ExpressionTokenView Token(GameObject owner) { var token = Part<ExpressionTokenView>(owner); Part<Text>(token.gameObject); return token; }
            var binary = new GameObject("binary", typeof(RectTransform)).AddComponent<ExpressionBinaryOperatorView>();
            foreach (var field in new[] { "operation", "parenthesisLeft", "parenthesisRight" }) Serialized(binary, field, Token(binary.gameObject));
            var bundle = ScriptableObject.CreateInstance<ExpressionViewBundle>();
            Serialized(Serialized(bundle, "expressionTextViewPrefab", Token(prefabs)), "expressionBinaryOperatorPrefab", binary);
            var view = new GameObject("view", typeof(RectTransform)).AddComponent<ExpressionView>();

            new ExpressionViewBuilder(new DiContainer(), new Expression("10-(4-1)"), view, bundle).Build();
            // GetComponentInChildren returns the first binary view in hierarchy order, the root
            // operator; its Right is the view of 4-1.
            var root = view.GetComponentInChildren<ExpressionBinaryOperatorView>();
            Assert.True(((ExpressionBinaryOperatorView)root.Right).Parenthesis);
            Assert.False(root.Parenthesis);
        }

        /// <summary>
        /// A NumberLinePoint holds a whole number and a power of ten: (31, -1) is 31 × 10^-1 = 3.1.
        /// </summary>
        [Fact]
        public void NumberLinePointsKeepExactValues()
        {
            var point = new NumberLinePoint(31, -1);
            Assert.Equal(3.1m, point.DecimalValue);
            // Adding 0.25 needs a finer power: 3.1 + 0.25 = 3.35, held as 335 × 10^-2.
            point.AddNumber(0.25);
            Assert.Equal(-2, point.TenPower);
            Assert.Equal(335, point.Value);
            // Equality compares values and not how they are held: 30 × 10^-1 and 3 × 10^0 are both
            // 3.
            Assert.Equal(new NumberLinePoint(30, -1), new NumberLinePoint(3, 0));
            // In double, 0.1 + 0.2 is 0.30000000000000004; the factory is expected to give a point
            // that prints as 0.3.
            Assert.Equal("0.3", NumberLineUtils.CreateNumberLinePointFromValue(0.1 + 0.2).ToString());
        }

        /// <summary>
        /// A zoom of 6 gives the target scale GraduationStep × (1 + 0.91 × 6) = GraduationStep ×
        /// 6.46. After the switch to power -1, the zoomed step times 10 must still equal that scale
        /// to six decimals, so the shown spacing does not jump at the switch.
        /// </summary>
        [Fact]
        public void BornParametersPassZoomToTheNextTenPowerAtTheSameScale()
        {
            INumberLineParameters parameters = new NumberlineParameters();
            var born = new NumberLineBornParameters { MinimumTenPower = -1, MaximumTenPower = 1 };
            double scale = parameters.GraduationStep * (1 + 0.91 * 6);
            born.CalculateTenPowerTransitionFromZoom(6, ref parameters);
            Assert.Equal(-1, parameters.GradutationTenPower);
            Assert.Equal(scale, parameters.GraduationStepZoomed * 10, 6);
            // -1 is the lowest born power: no further zoom in.
            born.CalculateTenPowerTransitionFromZoom(6, ref parameters);
            Assert.Equal(-1, parameters.GradutationTenPower);
            Assert.Equal(0, parameters.LineZoom);
            // Asked for power 4, above MaximumTenPower 1, the born parameters are expected to
            // return 1.
            Assert.Equal(1, born.BornTenPower(4));
        }

        /// <summary>
        /// The first outline has five points, (0,1) lying midway along the side from (0,0) to
        /// (0,2), and it is still expected to be a square of side 2. The triangle with legs of 2 on
        /// both axes gets two flags at once, joined with |. Three points all on y = 0 enclose no
        /// area and give None.
        /// </summary>
        [Fact]
        public void GeometryShapeDetectorClassifiesShapes()
        {
            var square = new List<Vector2> { new Vector2(0, 0), new Vector2(0, 1), new Vector2(0, 2), new Vector2(2, 2), new Vector2(2, 0) };
            Assert.Equal(GeometryTypes.Square, GeometryShapeDetector.GetGeometryType(square));
            var triangle = new List<Vector2> { new Vector2(0, 0), new Vector2(2, 0), new Vector2(0, 2) };
            Assert.Equal(GeometryTypes.TriangleRightAngle | GeometryTypes.TriangleIsosceles, GeometryShapeDetector.GetGeometryType(triangle));
            var folded = new List<Vector2> { new Vector2(0, 0), new Vector2(2, 0), new Vector2(1, 0) };
            Assert.Equal(GeometryTypes.None, GeometryShapeDetector.GetGeometryType(folded));
        }

        /// <summary>
        /// Exposes a plain int as the state; bound as IStateable&lt;int&gt;, its Value going from 3
        /// to 10 is what turns the evaluation below from false to true.
        /// </summary>
        class Score : IStateable<int>
        {
            public int Value;
            public int GetState() => Value;
            public void SetState(int state) => Value = state;
        }

        /// <summary>
        /// An int achievement component with nothing added; the loader sets its Target.
        /// </summary>
        class ScoreGoal : AchievementComponent<int> { }

        /// <summary>
        /// Claims only resources starting with "mem:", so "disk:ten" below finds no loader.
        /// </summary>
        class MemoryLoader : IAchievementLoader
        {
            public bool Supports(string achievementResource) => achievementResource.StartsWith("mem:");

            /// <summary>
            /// Builds the achievement in memory, named after the resource, with one ScoreGoal whose
            /// target is 10.
            /// </summary>
            public IAchievement Load(string achievementResource)
            {
                var achievement = ScriptableObject.CreateInstance<Achievement>();
                achievement.name = achievementResource;
                achievement.AddComponent<ScoreGoal>().Target = 10;
                return achievement;
            }
        }

        /// <summary>
        /// Installs the achievement manager, the MemoryLoader type and the resource "mem:ten" into
        /// a bare container, then expects exactly one achievement, whose Guid is the resource
        /// string.
        /// </summary>
        [Fact]
        public void AchievementManagerLoadsEvaluatesAndAwards()
        {
            var score = new Score { Value = 3 };
            var container = new DiContainer();
            // The DisposableManager that a Zenject context binds (this plain container has none).
            container.BindInstance(new DisposableManager(null, null, container));
            container.Bind<IStateable<int>>().FromInstance(score);
            AchievementManagerInstaller.Install(container);
            Installer<IEnumerable<Type>, AchievementLoaderInstaller>.Install(container, new[] { typeof(MemoryLoader) });
            Installer<IEnumerable<string>, AchievementResourceInstaller>.Install(container, new[] { "mem:ten" });
            // Creates an InitializableManager against this container; its Initialize runs the
            // bound IInitializable objects, and only after that is the achievement expected in the
            // manager.
            container.Instantiate<InitializableManager>().Initialize();

            var manager = container.Resolve<IAchievementManager>();
            var achievement = manager.Achievements.Single();
            Assert.Equal("mem:ten", achievement.Guid);
            // The handler is subscribed only after both evaluations, so the assertions below show
            // what Achieve itself does: it raises onAchievementAccomplished with the same instance
            // and marks the state accomplished.
            Assert.False(manager.Evaluate(achievement));
            score.Value = 10;
            Assert.True(manager.Evaluate(achievement));
            IAchievement awarded = null;
            manager.onAchievementAccomplished += a => awarded = a;
            manager.Achieve(achievement);
            Assert.Same(achievement, awarded);
            Assert.True(achievement.GetState().accomplished);
            // No registered loader supports the "disk:" prefix, so Load throws
            // AchievementLoaderException.
            Assert.Throws<AchievementLoaderException>(() => manager.Load("disk:ten"));
        }

        /// <summary>
        /// Collects every Unity log message sent during one session that holds a single reported
        /// sample. The handler is removed before asserting, so later logs do not reach the list.
        /// </summary>
        [Fact]
        public void ProfilerReportsASessionOnTheConsole()
        {
            var logs = new List<string>();
            Application.LogCallback collect = (message, stack, type) => logs.Add(message);
            Application.logMessageReceived += collect;
            Profiler.BeginSession();
            // SetReport is called on the object BeginSample returns, marking that sample for the
            // session's report.
            Profiler.BeginSample("load").SetReport();
            Profiler.EndSample();
            Profiler.EndSession();
            Application.logMessageReceived -= collect;
            // The session root reports itself with its one child, "load", at 1 call.
            Assert.Contains(logs, l => l.Contains("load") && l.Contains("(00001x)"));
        }

        /// <summary>
        /// A local HTTP server keeps each PUT body sent to /profiles. The handler runs off the test
        /// thread, so the list is locked both when adding and when reading.
        /// </summary>
        [Fact]
        public void ProfilerPutsReportedSamplesOnTheServer()
        {
            using var server = LocalServer.Server.Start();
            var bodies = new List<string>();
            server.Map("PUT", "/profiles", request => { lock (bodies) bodies.Add(request.Text); return LocalServer.Response.Text("\"ok\""); });
            Profiler.BeginSession(new ProfilingOnlineReporter(server.BaseUri + "profiles"));
            Profiler.BeginSample("load").SetReport();
            Profiler.EndSample();
            // Ending the session cancels the requests still pending: they are given time first.
            for (var i = 0; i < 400 && bodies.Count == 0; i++) { UnityEngine.StandIn.Player.Frame(); System.Threading.Thread.Sleep(5); }
            Profiler.EndSession();

            // The first body is parsed as JSON; its name field must be the sample's name.
            lock (bodies) Assert.Equal("load", (string)Newtonsoft.Json.Linq.JObject.Parse(bodies[0])["name"]);
        }

        /// <summary>
        /// The temporary directory holds book.txt containing "page", and Player.Boot gets that
        /// directory for both of its arguments. A new cache returns null for the file until
        /// Register names it; then its status is Cached and its bytes decode as UTF-8 to "page".
        /// </summary>
        [Fact]
        public void LocalResourcesCacheReturnsOnlyRegisteredFiles()
        {
            var dir = System.IO.Directory.CreateTempSubdirectory().FullName;
            System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "book.txt"), "page");
            UnityEngine.StandIn.Player.Boot(dir, dir);
            var cache = new LocalResourcesCache();
            Assert.Null(cache.GetResource("book.txt"));
            cache.Register(new List<string> { "book.txt" });
            Assert.Equal(ResourceStatus.Cached, cache.GetResourceStatus("book.txt"));
            Assert.Equal("page", System.Text.Encoding.UTF8.GetString(cache.GetResource("book.txt").Bytes));
        }

        /// <summary>
        /// Records each call as text: Select adds "select True" or "select False", and each pointer
        /// method adds its event type and first argument, then forwards to onEvent. SelectObjects
        /// returns the root object's name, which is the "shape" seen in the expected calls.
        /// </summary>
        class Picker : IInputEventController
        {
            public readonly List<string> Calls = new List<string>();
            public event Action<IInputEventController, PointerEventData, object[]> onBeginDrag, onDrag, onEndDrag, onPointerDown, onPointerUp, onClicked;
            public event Action<IInputEventController, PointerEventData, object[], InputEventType> onEvent;
            public object[] SelectObjects(GameObject root) => new object[] { root.name };
            public void Select(bool value) => Calls.Add("select " + value);
            void Raise(InputEventType type, object[] args) { Calls.Add(type + " " + args[0]); onEvent?.Invoke(this, null, args, type); }
            public void BeginDrag(PointerEventData data, params object[] args) => Raise(InputEventType.BEGIN_DRAG, args);
            public void Drag(PointerEventData data, params object[] args) => Raise(InputEventType.DRAG, args);
            public void EndDrag(PointerEventData data, params object[] args) => Raise(InputEventType.END_DRAG, args);
            public void PointerDown(PointerEventData data, params object[] args) => Raise(InputEventType.POINTER_DOWN, args);
            public void PointerUp(PointerEventData data, params object[] args) => Raise(InputEventType.POINTER_UP, args);
            public void Clicked(PointerEventData data, params object[] args) => Raise(InputEventType.CLICKED, args);
        }

        /// <summary>
        /// Records only the event types it receives; registering and unregistering do nothing.
        /// </summary>
        class Listener : IInputEventSystemListener
        {
            public readonly List<InputEventType> Received = new List<InputEventType>();
            public void Register(IInputEventSystem manager) { }
            public void Unregister(IInputEventSystem manager) { }
            public void ReceiveEvent(IInputEventController handler, PointerEventData data, object[] args, InputEventType type) => Received.Add(type);
        }

        /// <summary>
        /// The expected lists give the order: selecting the picker logs "select True", a press and
        /// a drag reach both picker and listener, unselecting logs "select False", and the press
        /// after that reaches neither.
        /// </summary>
        [Fact]
        public void PointerEventsGoToTheSelectedControllersAndTheListeners()
        {
            var installer = new GameObject("installer").AddComponent<InputEventSystemInstaller>();
            var container = new DiContainer();
            // The installer is injected first so it has the container before InstallBindings runs.
            container.Inject(installer);
            installer.InstallBindings();
            var system = container.Resolve<IInputEventSystem>();
            var trigger = new GameObject("shape").AddComponent<InputEventTriggerHandlerMono>();
            // The trigger's root is its own object, named shape.
            Serialized(trigger, "root", trigger.gameObject);
            trigger.Register(system);
            var picker = new Picker();
            var listener = new Listener();
            system.AddInputEventListener(listener);
            system.SelectInputHandler(picker);

            var data = new PointerEventData(null);
            trigger.OnPointerDown(data);
            trigger.OnBeginDrag(data);
            // A press that became a drag is no click.
            trigger.OnPointerClick(data);
            system.UnselectInputHandler(picker);
            trigger.OnPointerDown(data);

            Assert.Equal(new[] { "select True", "POINTER_DOWN shape", "BEGIN_DRAG shape", "select False" }, picker.Calls);
            Assert.Equal(new[] { InputEventType.POINTER_DOWN, InputEventType.BEGIN_DRAG }, listener.Received);
        }

        /// <summary>A scene object built inactive, its serialized fields set, then woken.</summary>
        static T Woken<T>(string name, Transform parent, params (string field, object value)[] fields) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            // Inactive before AddComponent, so the component's Awake and OnEnable wait until its
            // fields are set.
            go.SetActive(false);
            go.transform.SetParent(parent, false);
            var component = go.AddComponent<T>();
            foreach (var (field, value) in fields) Serialized(component, field, value);
            // If the parent chain is inactive, the object stays asleep here and wakes with it;
            // Geoboard relies on this to hold back the whole scene until injection is done.
            go.SetActive(true);
            return component;
        }

        /// <summary>
        /// Adds T on a new child of owner, named after the type, with a RectTransform placed in
        /// local coordinates.
        /// </summary>
        static T Part<T>(GameObject owner) where T : Component
        {
            var go = new GameObject(typeof(T).Name, typeof(RectTransform));
            go.transform.SetParent(owner.transform, false);
            return go.AddComponent<T>();
        }

        /// <summary>The geoboard as the sandbox's scene holds it: a square board of pegs, its UI and effect, on a canvas, under the scene's root.</summary>
        internal static GeometryBoardMain GeoboardScene(Transform scene)
        {
            var canvas = new GameObject("canvas").transform;
            canvas.SetParent(scene, false);
            // Peg and cell prefabs each get an Image for imgPoint; the peg also gets an Animator.
            var peg = Woken<GeometryBoardPoint>("peg", canvas, ("imgPoint", new GameObject("dot").AddComponent<Image>()));
            peg.gameObject.AddComponent<Animator>();
            var cell = Woken<GeometryBoardCenterPoint>("cell", canvas, ("imgPoint", new GameObject("dot").AddComponent<Image>()));
            // The board refers to the peg and cell prefabs and to separate objects for the pegs'
            // parent and the grid.
            var board = Woken<GeometryBoardSquare>("board", canvas, ("pointPrefab", peg), ("centerPointPrefab", cell),
                ("pointParent", new GameObject("pegs", typeof(RectTransform)).transform), ("grid", new GameObject("grid")));
            var mainGo = new GameObject("main");
            mainGo.transform.SetParent(scene, false);
            // The UI's delete and fill buttons and grid toggle are children of the main object.
            Woken<GeometryBoardUI>("ui", mainGo.transform, ("btnDelete", Part<Button>(mainGo)), ("btnFill", Part<Button>(mainGo)),
                ("toggleShowGrid", Part<Toggle>(mainGo)));
            mainGo.AddComponent<GeometryBoardEffect>();
            var main = mainGo.AddComponent<GeometryBoardMain>();
            // myBoards has a single square board, which the restore test reads back as
            // currentBoard.
            Serialized(main, "myBoards", new GeometryBoardBase[] { board });
            Serialized(main, "geoPointDefaultParent", canvas);
            return main;
        }

        /// <summary>The geoboard woken with the settings given, its first clear ended.</summary>
        static GeometryBoardMain Geoboard(GeometryBoardMain.Settings settings)
        {
            var scene = new GameObject("scene");
            // The scene root is inactive so everything GeoboardScene builds under it stays asleep.
            scene.SetActive(false);
            var main = GeoboardScene(scene.transform);
            var container = new DiContainer();
            container.BindInstance(settings);
            // Settings are bound and injected before activation, so main has them when its wake-up
            // code runs.
            container.Inject(main);
            scene.SetActive(true);
            UnityEngine.StandIn.Player.RunFrames(2);
            // The first clear, of an empty board, has ended: the board takes input.
            Assert.Null(main.clearBoardCoroutine);
            return main;
        }

        /// <summary>The band and band-point prefabs of the sandbox's settings: a line, its colliders, fill and reminder; a coloured point
        /// (inactive: they wake on a built board, as in the scene).</summary>
        internal static GeometryBoardMain.Settings BandSettings()
        {
            // The band prefab: Animator and AudioSource on the root; line renderer, collider
            // parent, mesh fill with its renderer, flake particles and reminder image as children.
            var band = new GameObject("elastic", typeof(RectTransform), typeof(Animator), typeof(AudioSource));
            band.SetActive(false);
            var fill = Part<MeshFilter>(band);
            fill.gameObject.AddComponent<MeshRenderer>();
            var elastic = band.AddComponent<GeometryBoardElastic>();
            foreach (var (field, value) in new (string, object)[] { ("myLineRendrer", Part<VALROVIA.GeometryBoard.Extentions.UILineRenderer>(band)), ("colParent", Part<RectTransform>(band)),
                ("myGeoMesh", fill), ("fxGeoMeshFlake", Part<ParticleSystem>(band)), ("remindPoint", Part<Image>(band).gameObject) })
                Serialized(elastic, field, value);
            // The band-point prefab: image, collider, animator and audio on the root, with angle
            // and coordinate texts and explosion particles as children.
            var point = new GameObject("point", typeof(RectTransform), typeof(Image), typeof(BoxCollider2D), typeof(Animator), typeof(AudioSource));
            point.SetActive(false);
            var elasticPoint = point.AddComponent<ElasticPoint>();
            foreach (var (field, value) in new (string, object)[] { ("textAngle", Part<Text>(point)), ("textCoordinate", Part<Text>(point)), ("fxExplose", Part<ParticleSystem>(point)) })
                Serialized(elasticPoint, field, value);
            return new GeometryBoardMain.Settings { elasticPrefab = elastic, elasticPoint = elasticPoint };
        }

        [Fact]
        public void GeometryBoardRestoresASavedLayout()
        {
            var settings = new GeometryBoardMain.Settings();
            var main = Geoboard(settings);
            var board = (GeometryBoardSquare)main.currentBoard;

            // The sticker prefab is built inactive while its image, border, coordinate text and
            // particles are set.
            var sticker = new GameObject("sticker", typeof(RectTransform), typeof(BoxCollider2D), typeof(AudioSource));
            sticker.SetActive(false);
            var stickerPoint = sticker.AddComponent<StickerPoint>();
            Serialized(stickerPoint, "sticker", Part<Image>(sticker));
            Serialized(stickerPoint, "selectedBorder", Part<CanvasGroup>(sticker));
            Serialized(stickerPoint, "textCoordinate", Part<Text>(sticker));
            Serialized(stickerPoint, "fxExplose", Part<ParticleSystem>(sticker));
            // The sticker prefab wakes on a built board, as in the scene.
            sticker.SetActive(true);
            settings.stickerPoint = stickerPoint;

            // A 5 by 5 square board starting at (-1, -1), holding one sticker at (1, 2).
            var data = new GeometryBoardData { boardType = BoardyTypes.Square, boardSize0 = 5, boardSize1 = 5, startCoordinate = new GeoCoordinate(-1, -1) };
            data.stickerDatas.Add(new StickerData { coordinate = new GeoCoordinate(1, 2) });
            main.SetGeoBoardData(data);
            // Thirty frames let the restore, run over frames, complete before checking.
            UnityEngine.StandIn.Player.RunFrames(30);

            // The board shows coordinates -1..3, and the sticker sits on the peg (1, 2).
            Assert.True(main.CheckDataEqual(data));
            // The last shown coordinate is startCoordX + coordRange - 1 = -1 + 5 - 1 = 3.
            Assert.Equal((-1, 3), (board.startCoordX, board.startCoordX + board.coordRange - 1));
            // A one-point layout at (0, 0), turned into board data, is expected not to match the
            // restored coordinates.
            Assert.False(main.CheckDataCoordEqual(new List<List<GeoCoordinate>> { new List<GeoCoordinate> { new GeoCoordinate(0, 0) } }.GetBoardDataFromCoordinates()));
        }

        /// <summary>
        /// Makes bare GoldItem objects and keeps the requested position in m_Pos, which the test
        /// reads back; column and model type are not used.
        /// </summary>
        class DiceModel : VALROVIA.Basket.BkModelBase
        {
            public override VALROVIA.Basket.BkItemBase CreateItem(GameObject _Parent, Vector3 Pos, int _Column, VALROVIA.Basket.BkItemBase.ModelType _ModelType)
            {
                var item = new GameObject("item").AddComponent<VALROVIA.Basket.GoldItem>();
                item.m_GO = item.gameObject;
                item.m_Pos = Pos;
                return item;
            }
        }

        [Fact]
        public void NegativeItemsPutInOrderShareOneDiceSpacing()
        {
            var basket = new GameObject("basket");
            basket.SetActive(false);
            // BkBasket2.Inst is set by hand, on an inactive object, and given DiceModel, so the
            // tray's items are made by that model.
            VALROVIA.Basket.BkBasket2.Inst = basket.AddComponent<VALROVIA.Basket.BkBasket2>();
            VALROVIA.Basket.BkBasket2.Inst.m_CurrentModel = new DiceModel();
            var tray = new VALROVIA.Basket.BkTray(Vector3.zero, Vector3.zero, 0, 0);
            // An inner area of 4 by 2 about the origin: the dice spacing is 1, and 1.5 for negative items.
            Serialized(Serialized(tray, "m_PosIntMin", new Vector3(-2, -1, 0)), "m_PosIntMax", new Vector3(2, 1, 0));
            // -4 with true asks for four negative items; each is expected at 1.5 from the origin
            // in x, to three decimals.
            tray.CreateItem(-4, true);
            Assert.All(Enumerable.Range(0, 4), i => Assert.Equal(1.5f, Mathf.Abs(tray.m_TrayItemMgr.GetItem(i).m_Pos.x), 3));
        }

        [Fact]
        public void ACirclePresetWithMultipleWholesKeepsAFractionAboveOne()
        {
            // The circle and its filler, part and line prefabs are wired while the object is
            // inactive.
            var go = new GameObject("circle");
            go.SetActive(false);
            var circle = go.AddComponent<VALROVIA.FractionTool.Circle.CircleFractionable>();
            var filler = Part<VALROVIA.FractionTool.Circle.CircleLinePartFiller>(go);
            var part = Part<VALROVIA.FractionTool.Circle.CirclePart>(go);
            Serialized(part, "spriteRenderer", part.gameObject.AddComponent<SpriteRenderer>());
            Serialized(Serialized(Serialized(filler, "fractionable", circle), "circlePartPrefab", part), "rootCirclePart", filler.gameObject);
            var line = Part<VALROVIA.FractionTool.Circle.CircleLine>(go);
            Serialized(line, "sprite", line.gameObject.AddComponent<SpriteRenderer>());
            foreach (var (field, value) in new (string, object)[] { ("circleLinePartFiller", filler), ("front", go.AddComponent<SpriteRenderer>()),
                ("linePrefab", line), ("circleLines", new List<VALROVIA.FractionTool.Circle.CircleLine>()), ("rootCircle", go), ("rootLines", go) })
                Serialized(circle, field, value);
            var preset = ScriptableObject.CreateInstance<VALROVIA.FractionTool.Circle.CircleFractionConfig>();
            // A 5/4 preset with multiple wholes enabled.
            Serialized(Serialized(Serialized(preset, "enableMultiplewhole", true), "numerator", 5), "denominator", 4);

            // Configure is expected to keep numerator 5 even though it is above denominator 4.
            preset.Configure(circle);
            Assert.Equal(5, circle.Numerator);
        }

        /// <summary>
        /// Registration finishes at once, with Progression equal to the number of names registered:
        /// 2 here.
        /// </summary>
        [Fact]
        public void RegisteringStreamingAssetsPagesIsDoneAtOnce()
        {
            var operation = new LocalStreamingAssetsCache().Register(new List<string> { "page_1.png", "page_2.png" });
            Assert.True(operation.IsDone);
            Assert.Equal(2, operation.Progression);
        }

        /// <summary>
        /// The same for local resources: done at once, Progression 1 for one name.
        /// </summary>
        [Fact]
        public void RegisteringLocalResourcesIsDoneAtOnce()
        {
            var operation = new LocalResourcesCache().Register(new List<string> { "book.txt" });
            Assert.True(operation.IsDone);
            Assert.Equal(1, operation.Progression);
        }

        /// <summary>
        /// A view that ignores graduations and reports its centre at the origin.
        /// </summary>
        class CentredLineView : INumberLineView
        {
            public Action<INumberLineView> OnViewRefreshed { get; set; }
            public void InitializeView(INumberLineParametersGetters _numberLine) { }
            public void RefreshView(List<NumberLinePoint> _graduations, double _valueMin, double _valueMax) { }
            public Vector3 GetCenterPosition() => Vector3.zero;
        }

        [Fact]
        public void SpreadingTwoFingersTakesTheNumberLineToTheNextTenPower()
        {
            // Tagged MainCamera so Camera.main can find it.
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            var container = new DiContainer();
            container.Bind<INumberLine>().FromInstance(new GameObject("line").AddComponent<NumberLineBehaviour>());
            var line = container.InstantiateComponent<NumberLineController>(new GameObject("controller"));
            container.Bind<INumberLineController>().FromInstance(line);
            container.Bind<INumberLineView>().FromInstance(new CentredLineView());
            container.Bind<IPinchController>().FromInstance(new GameObject("pinch").AddComponent<TouchPinchController>());
            var tracker = container.InstantiateComponent<NumberLineInputsTracker>(new GameObject("tracker"));
            container.Bind<INumberLineInputsTracker>().FromInstance(tracker);
            container.Bind<ICancelableManager>().FromInstance(new GameObject("cancel").AddComponent<CancelableManager>());
            var zoom = new GameObject("zoom", typeof(Image));
            // The zoom object stays inactive while pinch is enabled and its mouse-scroll, origin,
            // drag-point and point-view parts are added.
            zoom.SetActive(false);
            var controller = zoom.AddComponent<NumberLineZoomController>();
            Serialized(controller, "pinchEnabled", true);
            foreach (var (field, part) in new[] { ("mouseScroll", typeof(MouseScrollController)), ("originController", typeof(NumberLineInputOriginController)),
                ("dragPoint", typeof(VALROVIA.NumberLine.Strategy.StrategyDragPoint)), ("currentPointView", typeof(VALROVIA.NumberLine.Strategy.StrategyCreatorCurrentPointView)) })
                Serialized(controller, field, zoom.AddComponent(part));
            // Injection runs over the whole object before activation wakes its components.
            container.InjectGameObject(zoom);
            zoom.SetActive(true);

            // Two fingers spread from 200 to 400 pixels apart, then lift.
            foreach (var half in new[] { 100f, 200f })
            {
                // The two fingers sit at 500 ∓ half on y = 300: x 400 and 600, then 300 and 700,
                // so their distance doubles from 200 to 400.
                Input.touches = new[] { -half, half }.Select((x, i) => TouchCreator.CreateTouch(i, 1, new Vector2(500 + x, 300), Vector2.zero, 0f, TouchPhase.Moved)).ToArray();
                UnityEngine.StandIn.Player.Frame();
            }
            Input.touches = new Touch[0];
            // After the fingers lift, sixty frames let the zoom settle.
            UnityEngine.StandIn.Player.RunFrames(60);
            // The spread is expected to end one power lower, at -1, with LineZoom back to 0.
            Assert.Equal((-1, 0d), (line.GradutationTenPower, line.LineZoom));
        }

        [Fact]
        public void ABracketDroppedBesideAGroupedTileWhereTheOtherLineSticksOutUnder25IsRefused()
        {
            // The scene's prefabs (asleep under an inactive holder): a tile and a bracket, 100 by 100, and a group.
            var prefabs = new GameObject("prefabs");
            prefabs.SetActive(false);
            // Each tile prefab gets a collider, an Animator, two resize points, name and value
            // texts, and the named images.
            T Tile<T>(params string[] images) where T : VALROVIA.WordProblem.ValueTileBase
            {
                var tile = Part<T>(prefabs);
                tile.gameObject.AddComponent<BoxCollider2D>();
                tile.gameObject.AddComponent<Animator>();
                foreach (var field in new[] { "resizePointL", "resizePointR" }) Serialized(tile, field, Part<VALROVIA.WordProblem.TileResizePoint>(tile.gameObject));
                foreach (var field in new[] { "textName", "textValue" }) Serialized(tile, field, Part<VALROVIA.WordProblem.ShakeText>(tile.gameObject));
                foreach (var field in images) Serialized(tile, field, Part<Image>(tile.gameObject));
                return tile;
            }
            var tilePrefab = Tile<VALROVIA.WordProblem.ValueTile>("background", "borderImg");
            Serialized(tilePrefab, "textFraction", Part<VALROVIA.WordProblem.ShakeText>(tilePrefab.gameObject));
            var bracketPrefab = Tile<VALROVIA.WordProblem.ValueBracket>("background", "bracketsCenter");
            // The bracket also gets two bracket images.
            Serialized(bracketPrefab, "bracketsImages", new[] { Part<Image>(bracketPrefab.gameObject), Part<Image>(bracketPrefab.gameObject) });
            var groupPrefab = Part<VALROVIA.WordProblem.ValueTileGroup>(prefabs);
            // The group prefab gets a drag button with an Image and an error sign.
            Part<VALROVIA.WordProblem.TileGroupDragBtn>(groupPrefab.gameObject).gameObject.AddComponent<Image>();
            Serialized(groupPrefab, "errorSign", Part<VALROVIA.WordProblem.ErrorSign>(groupPrefab.gameObject));

            // The word problem with its one link ghost, green for a link and red for a refused one.
            var scene = new GameObject("word problem", typeof(AudioSource), typeof(VALROVIA.WordProblem.SoundMain));
            scene.SetActive(false);
            var ghost = Part<VALROVIA.WordProblem.LinkTileGhost>(scene);
            ghost.gameObject.AddComponent<Image>();
            // The ghost shows green for an accepted link and red for a refused one.
            Serialized(Serialized(Serialized(ghost, "colorDefault", Color.green), "colorDisable", Color.red), "errorSign", Part<Image>(scene));
            var main = scene.AddComponent<VALROVIA.WordProblem.WorldProblemMain>();
            foreach (var (field, value) in new (string, object)[] { ("linkTileGhosts", new[] { ghost }), ("tileParent", scene.transform), ("tileGroupParent", scene.transform) })
                Serialized(main, field, value);
            var container = new DiContainer();
            container.BindInstance(new VALROVIA.WordProblem.WorldProblemMain.Settings { tilePrefab = tilePrefab, bracketPrefab = bracketPrefab, tileGroupPrefab = groupPrefab });
            container.Inject(main);
            scene.SetActive(true);
            // One frame lets main's start-up run before tiles are spawned.
            UnityEngine.StandIn.Player.Frame();
            void Drag(VALROVIA.WordProblem.ValueTileBase tile, float x, float y)
            {
                tile.StartMove(tile.transform.position);
                // The first move only starts the drag.
                tile.Move(new Vector2(x, y));
                tile.Move(new Vector2(x, y));
                tile.EndMove();
            }

            var top = main.SpawnTile();
            // Top is anchored at x 50 and bottom is widened to 110.
            top.SetAnchorPos(new Vector2(50, 0));
            var bottom = main.SpawnTile();
            bottom.SetSize(new Vector2(110, 100));
            // Dropped under the top tile, left edges lined up: a group of two lines, the lower one 10 longer on the right.
            Drag(bottom, 55, -100);
            var bracket = main.SpawnBracket();
            // The bracket is dropped at (150, 0), on the top tile's row to its right.
            Drag(bracket, 150, 0);

            // The refused link leaves the ghost red and the bracket in no group.
            Assert.Equal(Color.red, ghost.GetComponent<Image>().color);
            Assert.Null(bracket.CurrentGroup);
        }
    }
}
