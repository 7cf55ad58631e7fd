// 015 Core jobs and rules that Core015Tests, Tools015Tests and App015Tests leave: sandbox goals through the loaders that
// AppInstaller lists, the test progression generator, session codes without themes, pedagogy caps from the product's
// table, the activity config override, the lab screen's sandbox list, and what Core's installers bind (control panel,
// quiz view and place value settings).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Humanizer;
using TalreLin.School.Activities.NumberlineStrategy_Sandbox.Achievements;
using TalreLin.School.Activities.SushiArray_Sandbox.Achievements;
using TalreLin.School.Core;
using TalreLin.School.Core.Achievements.Adapter;
using TalreLin.School.Core.Achievements.Components;
using TalreLin.School.Core.Achievements.Loaders;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Activities.Quiz.Views;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Configs;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Menus.ControlPanel;
using TalreLin.School.Core.Progression;
using TalreLin.School.Core.Progression.Generator;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using TalreLin.School.Core.Tools.PlaceValueCube.Installers;
using TalreLin.School.Hub;
using TalreLin.School.Products;
using TalreLin.AccountServices.Storage;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization;
using TalreLin.Zenject.SceneContextHierarchy;
using UnityEngine;
using VALROVIA.Achievements;
using VALROVIA.GeometryBoard;
using VALROVIA.Persistence;
using Xunit;
using Zenject;

namespace School.Tests
{
    /// <summary>
    /// Runs on the 015 part's shipped Resources plus a folder of its own, where each test writes
    /// the product or common files it needs before loading them. Write places such files, Loader
    /// makes a product's resource loader, and Goals builds an achievement manager through its
    /// installers.
    /// </summary>
    public class Core015bTests : EngineTest
    {
        /// <summary>A Resources folder of this test's own: the "Lab" product's data and common files.</summary>
        static readonly string Data = Path.Combine(Path.GetTempPath(), "school-tests", "core015b-" + Guid.NewGuid().ToString("N"));

        public Core015bTests() : base(RepoPath("015_TalreLinSchool/Resources"), Data) { }

        /// <summary>
        /// The path is relative to the Resources root and missing folders are made first; in these
        /// tests, paths under "Lab/" hold the Lab product's copies and the others common files.
        /// </summary>
        static void Write(string path, string text)
        {
            var file = Path.Combine(Data, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
        }

        /// <summary>
        /// A resource loader for the named product; the one name serves as both string arguments of
        /// ProductInfo.
        /// </summary>
        static IProductResourceLoader Loader(string product) => new ProductResourceLoader(new ProductInfo(product, product, 2024));

        /// <summary>The achievement manager with the loaders that 015 AppInstaller lists, in its order.</summary>
        static IAchievementManager Goals()
        {
            var container = new DiContainer();
            container.BindInstance(new DisposableManager(null, null, container));
            AchievementManagerInstaller.Install(container);
            // Fourteen loader types are installed, in the given order, ending with
            // AchievementResourceLoader; the sandbox loaders come from the NumberlineStrategy and
            // SushiArray activity namespaces.
            Installer<IEnumerable<Type>, AchievementLoaderInstaller>.Install(container, new List<Type>
            {
                typeof(AchievementSushiArrayLoader), typeof(AchievementNumberLineStrategySolveLoader), typeof(AchievementNumberLineStrategyReproduceLoader),
                typeof(AchievementTextBasedLoader), typeof(AchievementMultBoxLoader), typeof(AchievementPlaceValueLoader), typeof(AchievementSushiLoader),
                typeof(AchievementLongAdditionLoader), typeof(AchievementNoomFenceLoader), typeof(AchievementGroupingMachineLoader),
                typeof(AchievementGeometryBoardLoader), typeof(AchievementGeometryBoardShapeLoader), typeof(AchievementGeometryBoardMoveDataLoader),
                typeof(AchievementResourceLoader),
            });
            // An empty list of resource names is installed, so the goals in these tests come only
            // from the code-parsing loaders.
            Installer<IEnumerable<string>, AchievementResourceInstaller>.Install(container, new string[0]);
            // Zenject runs IInitializable objects through InitializableManager; with no context
            // here, the test makes one and calls Initialize itself, and only then resolves the
            // manager.
            container.Instantiate<InitializableManager>().Initialize();
            return container.Resolve<IAchievementManager>();
        }

        [Fact]
        public void SandboxGoalsAreLoadedFromTheirCodesByTheInstalledLoaders()
        {
            var goals = Goals();
            // Loads a code, casts the result to Achievement and returns its component of type T; a
            // code no loader takes throws AchievementLoaderException from Load, before the cast.
            T Goal<T>(string code) where T : class => (T)((Achievement)goals.Load(code)).GetComponent(typeof(T));

            // The catch-all resource loader comes last: multbox codes reach their own loader; "x" leaves a slot open.
            var box = Goal<AchievementMultBox>("multbox_2_x_3");
            // The open slot reads back as -1, so "2", "x", "3" traces to (2, -1, 3) for left
            // value, number of boxes and right value.
            Assert.Equal((2, -1, 3), (box.LeftValue, box.NumberOfBoxes, box.RightValue));
            // A multbox code with all three numbers filled in, 12, 4 and 2, is expected to fail to
            // load, as is a resource-style code with no resource behind it.
            Assert.Throws<AchievementLoaderException>(() => goals.Load("multbox_12_4_2"));
            Assert.Throws<AchievementLoaderException>(() => goals.Load("Ach_Missing"));

            // The expression after "WHATIS_" becomes the description, and a code whose prefix is
            // "square100audio" gets an audio thumbnail.
            Assert.Equal("3+4", ((Achievement)goals.Load("bond_WHATIS_3+4")).Description);
            Assert.Equal(AchievementThumbnailType.Audio, ((Achievement)goals.Load("square100audio_WHATIS_3+4")).ThumbnailType);

            var fence = Goal<AchievementNoomFence>("NoomFence_text_x+2=5_Words");
            // Solving x+2=5 gives the fence's result 3 and the trailing "Words" sets its display
            // type; "3*4" gives 12, while an unknown display name such as "Roman" fails the load.
            Assert.Equal((3, DisplayTypeEnum.Words), (fence.Result, fence.DisplayType));
            Assert.Equal(12, Goal<AchievementNoomFence>("NoomFence_audio_3*4").Result);
            Assert.Throws<AchievementLoaderException>(() => goals.Load("NoomFence_text_3*4_Roman"));

            // The sushi type follows the expression's shape: a product plus a number, three
            // factors, or a lone number; the upper-case second code shows prefix and mode are
            // matched in any case.
            Assert.Equal(SushiExpressionType.SimpleMultiplicationAddition, Goal<AchievementSushi>("sushi_text_3*4+2").SushiExpressionType);
            Assert.Equal(SushiExpressionType.ThreeFactorMultiplication, Goal<AchievementSushi>("SUSHI_AUDIO_2*3*4").SushiExpressionType);
            Assert.Equal(SushiExpressionType.SingleNumber, Goal<AchievementSushi>("sushi_text_7").SushiExpressionType);

            // A minus sign makes the long addition a subtraction, with the operands kept in their
            // order and the description spaced as "51 - 9".
            var sum = Goal<AchievementLongAddition>("LongAddition_text_51-9").Target;
            Assert.Equal((false, 51, 9), (sum.isAddition, sum.value1, sum.value2));
            Assert.Equal("51 - 9", ((Achievement)goals.Load("LongAddition_text_51-9")).Description);

            // The colon stands for division, so the stored expression reads "12/3", with the word
            // display taken from the last part.
            var machine = Goal<AchievementGroupingMachine>("groupingmachine_text_12:3_words");
            Assert.Equal(("12/3", DisplayTypeEnum.Words), (machine.Expression, machine.DisplayType));

            // The move code names a sticker place and steps: the test expects centre map mode, a
            // start at (1, 2) for "b,3", and the steps left, top, top in that order.
            var move = Goal<AchievementGeometryBoardMoveData>("geometryboard_move_b,3_left_top_top").Target;
            Assert.Equal(MapMode.Center, move.mapMode);
            Assert.Equal((1, 2), (move.stickerDatas[0].moveData.startCoordinate.x, move.stickerDatas[0].moveData.startCoordinate.y));
            Assert.Equal(new[] { MoveData.MoveAction.Left, MoveData.MoveAction.Top, MoveData.MoveAction.Top }, move.stickerDatas[0].moveData.moveActions);
        }

        /// <summary>
        /// Each row gives the hub's two display flags, the code the session shows and the number a
        /// pupil types; with chapter-and-session display the code is "1.03", typed 103, and
        /// counting from the start it is "2.1", typed 21.
        /// </summary>
        [Theory]
        [InlineData(true, false, "1.03", 103)]
        [InlineData(false, true, "2.1", 21)]
        public void SessionCodesWithoutThemesCountSessionsAcrossTheChapterOrThemesFromTheStart(bool chapterAndSession, bool fromBeginning, string code, int typed)
        {
            // HubConfig is a ScriptableObject, so it is made with CreateInstance and its two
            // display flags are set directly.
            var hub = ScriptableObject.CreateInstance<HubConfig>();
            (hub.displayChapterAndSessionOnly, hub.displayLevelNamesFromBeginning) = (chapterAndSession, fromBeginning);
            var container = new DiContainer();
            // The curriculum is the asset Resources loads at "School/Curriculum";
            // SessionCodeManager is resolved with it and the hub config.
            container.Bind<ICurriculum>().FromInstance(UnityEngine.Resources.Load<ScriptableCurriculum>("School/Curriculum"));
            container.BindInstance(hub);
            container.Bind<SessionCodeManager>().AsSingle();
            var codes = container.Resolve<SessionCodeManager>();

            // The round trip goes from typed number to session and from session back to code, so
            // both directions must agree under each flag setting.
            var adding = codes.GetSessionFromCode(typed);
            Assert.Equal("Adding", adding.Name);
            Assert.Equal(code, codes.GetCodeFromSessionInfo(adding));
        }

        [Fact]
        public void PlaceValueGoalsAreWholeOrInThousandths()
        {
            // The loader is made directly, outside any container, and each goal is read through
            // its AchievementPlaceValue component.
            var loader = new AchievementPlaceValueLoader();
            AchievementPlaceValue Goal(string code) => (AchievementPlaceValue)((Achievement)loader.Load(code)).GetComponent(typeof(AchievementPlaceValue));

            var whole = Goal("placevalue_audio_30+4");
            // A whole sum such as 30+4 stays whole: its target is 34 and IsDecimal is false.
            Assert.Equal((34.0, false), (whole.Target.GetValue(), whole.IsDecimal));
            var tenths = Goal("placevalue_text_2.5");
            // Decimals are stored in thousandths: 2.5 becomes 2500 with IsDecimal set; the
            // fraction 6/4 is decimal too, and "12.5" is expected to throw FormatException.
            Assert.Equal((2500.0, true), (tenths.Target.GetValue(), tenths.IsDecimal));
            Assert.True(Goal("placevalue_text_6/4").IsDecimal);
            Assert.Throws<FormatException>(() => loader.Load("placevalue_text_12.5"));
        }

        [Fact]
        public void ProgressionGeneratorWritesThreeStarsAtTheEndOfTheChosenQuizzesAndSandboxes()
        {
            // A two-row Lab config for Customer_Quiz_2, with steps 4 and 6, and a common one-row
            // config for Dice_Sandbox_1.
            Write("Lab/GamesConfigs/Customer_Quiz_2.csv", "Step;MaxPrice\n4;9\n6;9\n");
            Write("GamesConfigs/Dice_Sandbox_1.csv", "Dice6Count\n2\n");
            var container = new DiContainer();
            container.Bind<ICurriculum>().FromInstance(UnityEngine.Resources.Load<ScriptableCurriculum>("School/Curriculum"));
            // The generator's dependencies are bound from hand-made instances: a data storage
            // manager with default settings, a session for profile Ann, a sync profile manager,
            // the Lab config manager and in-memory profile storage.
            container.BindInstance(new DataStorageManager(new DataStorageManager.Settings(), null));
            container.Bind<IProfileSession>().FromInstance(new ProfileSessionManagerStub.Session(new Profile("1", "Ann")));
            container.Bind<ISyncProfileManager>().FromInstance(new SyncProfileManager(new ProfileManager(), null, null));
            container.BindInstance(new ConfigManager(Loader("Lab")));
            container.Bind<IFullDataStorage>().WithId("Profile").FromInstance(new MemoryDataStorage());
            // Both managers are singletons bound to their interfaces as well, so the ResolveAll
            // below reaches whichever of them is an IInitializable and initializes it before the
            // generator exists.
            container.BindInterfacesAndSelfTo<StatusManager>().AsSingle();
            container.BindInterfacesAndSelfTo<ProgressionStatusManager>().AsSingle();
            foreach (var initializable in container.ResolveAll<IInitializable>())
                initializable.Initialize();
            // The generator is a component on a new GameObject; one frame passes before it is
            // asked to generate.
            var generator = container.InstantiateComponentOnNewGameObject<ProgressionGenerator>();
            UnityEngine.StandIn.Player.RunFrames(1);

            List<ActivityProgression> written = null;
            // The end callback's middle argument is the list of written progressions; it is kept
            // for the asserts, which run only after three more frames, since the list is set while
            // frames run.
            generator.onGenerationEnd += (_, progressions, _) => written = progressions;
            generator.GenerateAdditiveProgression(new List<IActivityInfo>
            {
                new ActivityInfo("Customer_Quiz", "2", ActivityAdvancementType.Basic, ActivityToolType.Quiz, ActivityTrackingMode.Enabled),
                new ActivityInfo("Dice_Sandbox", "1", ActivityAdvancementType.Basic, ActivityToolType.Sandbox, ActivityTrackingMode.Enabled),
            });
            UnityEngine.StandIn.Player.RunFrames(3);

            // Progressions come back in the order the activities were given: the quiz first, with
            // three stars at index 1, the last of its config's two rows, then the sandbox.
            var quiz = Assert.IsType<ActivityQuizProgression>(written[0]);
            Assert.Equal((3, 1, 5), (quiz.stars, quiz.index, quiz.step));
            Assert.IsType<ActivitySandboxProgression>(written[1]);
            var status = container.Resolve<StatusManager>();
            // Both activities get three stars in StatusManager under their full names, the
            // launched session becomes "Counting", and the sandbox gains a stored progression.
            Assert.Equal((3, 3), (status.GetActivityStars("Customer_Quiz_2"), status.GetActivityStars("Dice_Sandbox_1")));
            Assert.Equal("Counting", status.Status.LaunchedSession.Name);
            Assert.True(container.Resolve<ProgressionStatusManager>().HasProgression("Dice_Sandbox_1"));
        }

        [Fact]
        public void PedagogyCapsComeFromTheProductsChapterTableAndCarryForward()
        {
            // The table has a comment line, rows for chapters 0 and 5 given as chapter, min and
            // max split by bars, and a malformed line that the load is expected to get past.
            Write("Lab/LD/LDChapterPedagogy.txt", "# chapter | min | max\n0 | 0 | 10\n5 | -20 | 1000\nbad line\n");
            var pedagogy = new PedagogyManager();
            // A product with no table fails to load and leaves chapter 3 at the defaults, 0 to
            // 100.
            Assert.False(pedagogy.TryLoadPedagogies(new ProductInfo("Other", "Other", 2024)));
            Assert.Equal((0, 100), (pedagogy.GetPedagogyForChapter(3).min, pedagogy.GetPedagogyForChapter(3).max));
            Assert.True(pedagogy.TryLoadPedagogies(new ProductInfo("Lab", "Lab", 2024)));
            // After the Lab load, a chapter without its own row takes the last earlier one:
            // chapter 3 gets chapter 0's 0 to 10, chapter 7 gets chapter 5's -20, and the year's
            // max is 1000, the max in the table.
            Assert.Equal((0, 10), (pedagogy.GetPedagogyForChapter(3).min, pedagogy.GetPedagogyForChapter(3).max));
            Assert.Equal(-20, pedagogy.GetPedagogyForChapter(7).min);
            Assert.Equal(1000, pedagogy.GetMaxNumberForAllYear());
        }

        [Fact]
        public void ConfigOverrideTakesTheProductsCopyFirstAndLastsOneLoad()
        {
            // Only the Lab product has a copy of this config, under its product folder.
            Write("Lab/GamesConfigs/CountingJump_MiniGame_1.csv", "Step\n3\n");
            var container = new DiContainer();
            container.BindInstance(Loader("Lab"));
            container.Bind<ConfigBypasser>().AsSingle();
            var bypasser = container.Resolve<ConfigBypasser>();

            // The override is set with a product-less path, yet the Lab copy is read: its one row,
            // cleaned and parsed into the CountingJump_MiniGame config type, gives Step 3.
            bypasser.SetConfigFile("GamesConfigs/CountingJump_MiniGame_1");
            var config = (ActivityQuizConfig)TalreLin.School.Core.Activities.ActivityUtility.CSVToConfig(TalreLin.School.Core.Activities.ActivityUtility.GetConfigType("CountingJump_MiniGame"), AppUtils.CleanCSVFile(bypasser.GetConfigTxt())).Single();
            Assert.Equal(3, config.Step);
            // After ResetConfig no override file is held, so the next use needs SetConfigFile
            // again.
            bypasser.ResetConfig();
            Assert.False(bypasser.HasAConfigFile());
            // With no Lab copy of this config, the common file at the same relative path is found,
            // and its text comes back unchanged.
            Write("GamesConfigs/Counting_Quiz_9.csv", "Step\n2\n");
            bypasser.SetConfigFile("GamesConfigs/Counting_Quiz_9");
            Assert.Equal("Step\n2\n", bypasser.GetConfigTxt());
        }

        [Fact]
        public void LabScreenListsTheProductsSandboxConfigsAndNothingWithoutItsList()
        {
            // The common list names two sandboxes; the Lab list has a comment line and a blank
            // one, Counting_Sandbox with configs 1 and 2 split by a space and a tab, and
            // NoomCarpet_Sandbox with no configs.
            Write("sandboxes.txt", "Counting_Sandbox\nNoomCarpet_Sandbox\n");
            Write("Lab/LD/LDSandboxesShownInListLabScreen.txt", "# name configs\nCounting_Sandbox 1\t2\n \nNoomCarpet_Sandbox\n");

            var shown = SandboxUtility.GetLabScreenSandboxActivityInfos(Loader("Lab")).ToList();
            // Only sandboxes with config numbers appear, one entry per number, each with tracking
            // disabled and the sandbox tool type; a product without the Lab list gets an empty
            // result.
            Assert.Equal(new[] { "Counting_Sandbox_1", "Counting_Sandbox_2" }, shown.Select(a => a.FullyQualifiedName()));
            Assert.All(shown, a => Assert.True(a.TrackingDisabled && a.ToolType == ActivityToolType.Sandbox));
            Assert.Empty(SandboxUtility.GetLabScreenSandboxActivityInfos(Loader("Other")));
        }

        [Fact]
        public void EveryQuizSubContainerGetsItsOwnViewControllerWithTheInstallersSettings()
        {
            // Made on inactive GameObjects, the components do not wake while the test sets their
            // fields and binds them.
            GameObject Inactive(string name) { var go = new GameObject(name); go.SetActive(false); return go; }
            // The installer's serialized settings field is set by reflection, as the scene would
            // set it.
            var installer = Serialized(Inactive("QuizView").AddComponent<ActivityQuizViewInstaller>(), "settings", new ActivityQuizViewController.Settings());
            var container = new DiContainer();
            container.BindInstance(Inactive("StarBar").AddComponent<ActivityQuizStarBarView>());
            container.BindInstance(Inactive("Home").AddComponent<SceneContextMonoLoader>());
            // Injection comes before InstallBindings, the order a context uses, with the star bar
            // view and scene loader bound above available to the installer.
            container.Inject(installer);
            installer.InstallBindings();

            // Two sub-containers each resolve a different view controller, so each sub-container
            // gets its own instance rather than one shared across the container.
            var view = container.CreateSubContainer().Resolve<ActivityQuizViewController>();
            Assert.NotSame(view, container.CreateSubContainer().Resolve<ActivityQuizViewController>());
        }

        [Fact]
        public void PlaceValueToolsTakeTheNegativeSettingsForADecimalSandboxAndThePositiveOnesOutsideActivities()
        {
            // The same JSON backs both assets, so the resolved mode, not the content, shows which
            // asset the installer picked.
            const string settings = "{ \"$type\": \"TalreLin.School.Core.Tools.PlaceValueCube.Installers.PlaceValueSettings\", \"spawnSettings\": { \"max\": 1000 }, \"poolSettings\": { \"pools\": [ { \"place\": 2 } ] }, \"cubeSettings\": { \"settings\": [] } }";
            Write("PV/Positive.asset.json", settings);
            Write("PV/Negative.asset.json", settings);
            // The Lab config list names PlaceValueBuilder_Sandbox_3, and that config turns
            // DecimalMode on.
            Write("Lab/GamesConfigs/_ConfigList.txt", "PlaceValueBuilder_Sandbox_3\n");
            Write("Lab/GamesConfigs/PlaceValueBuilder_Sandbox_3.csv", "DecimalMode\ntrue\n");
            // Builds a container as the scene would: profile storage, initialized status and
            // config managers, the Lab loader, sandbox 3 forced open when asked, then the
            // installer with both settings assets, injected before it binds.
            DiContainer Scene(bool inActivity)
            {
                var container = new DiContainer();
                container.Bind<IFullDataStorage>().WithId("Profile").FromInstance(new MemoryDataStorage());
                container.BindInterfacesAndSelfTo<StatusManager>().AsSingle();
                container.BindInterfacesAndSelfTo<ConfigManager>().AsSingle();
                container.BindInstance(Loader("Lab"));
                container.Resolve<StatusManager>().Initialize();
                container.Resolve<ConfigManager>().Initialize();
                if (inActivity)
                    container.Resolve<StatusManager>().Status.OpenForceActivity(new ActivityInfo("PlaceValueBuilder_Sandbox", "3", ActivityAdvancementType.Basic, ActivityToolType.Sandbox, ActivityTrackingMode.Disabled));
                var installer = new GameObject("installer").AddComponent<PlaceValueSettingsInstaller>();
                Serialized(installer, "positiveSettings", UnityEngine.Resources.Load<PlaceValueSettings>("PV/Positive"));
                Serialized(installer, "negativeSettings", UnityEngine.Resources.Load<PlaceValueSettings>("PV/Negative"));
                container.Inject(installer);
                installer.InstallBindings();
                return container;
            }

            var decimals = Scene(true);
            // Inside the decimal sandbox the mode is Negative and the pool settings give place 2 a
            // size of 10; outside any activity the mode is Positive.
            Assert.Equal(PlaceValueMode.Negative, decimals.Resolve<PlaceValueMode>());
            Assert.Equal(10, decimals.Resolve<PlaceValueEntityPoolManager.Settings>().GetPoolSetting(2).poolSize);
            Assert.Equal(PlaceValueMode.Positive, Scene(false).Resolve<PlaceValueMode>());
        }

        [Fact]
        public void ControlPanelSettingsFallBackFromTheConfigToTheActivityName()
        {
            // Only an asset named after the activity exists under the Lab's control panel
            // settings; there is none for its config 1.
            Write("Lab/ControlPanelSettings/Customer_Quiz.asset.json", "{ \"$type\": \"TalreLin.School.Core.Menus.ControlPanel.ControlPanelSettings\" }");
            var container = new DiContainer();
            container.Bind<IFullDataStorage>().WithId("Profile").FromInstance(new MemoryDataStorage());
            container.BindInterfacesAndSelfTo<StatusManager>().AsSingle();
            container.BindInstance(Loader("Lab"));
            container.Resolve<StatusManager>().Initialize();
            // With Customer_Quiz config 1 open and no asset for that config, the installer is
            // expected to fall back to the asset named after the activity.
            container.Resolve<StatusManager>().Status.OpenForceActivity(new ActivityInfo("Customer_Quiz", "1", ActivityAdvancementType.Basic, ActivityToolType.Quiz, ActivityTrackingMode.Disabled));

            var installer = new GameObject("installer").AddComponent<ControlPanelSettingsInstaller>();
            container.Inject(installer);
            installer.InstallBindings();
            // Assert.Same shows the bound settings are the very asset that Resources returns, not
            // a copy.
            Assert.Same(UnityEngine.Resources.Load<ControlPanelSettings>("Lab/ControlPanelSettings/Customer_Quiz"), container.Resolve<ControlPanelSettings>());
        }

        [Fact]
        public void AToolShownOnTheToolbarHidesTheOtherShownTool()
        {
            // A toolbar with two child GameObjects, each given a View; one frame passes before any
            // view is changed.
            var bar = new GameObject("toolbar").AddComponent<TalreLin.School.Core.Menus.ControlPanel.View.ToolbarView>();
            var tools = new[] { "a", "b" }.Select(name => new GameObject(name)).ToArray();
            foreach (var tool in tools) tool.transform.SetParent(bar.transform);
            var views = tools.Select(tool => tool.AddComponent<valrovia.ViewSystem.View>()).ToArray();
            UnityEngine.StandIn.Player.Frame();

            // Hiding b and showing it again is the step that counts: a, which was shown, ends
            // hidden.
            views[1].Visible = false;
            views[1].Visible = true;
            Assert.False(views[0].Visible);
        }
    }
}
