using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Activities.AlgoDance_Sandbox;
using TalreLin.School.Activities.AlgoDraw_Sandbox;
using TalreLin.School.Activities.AlphaNumber2_Quiz;
using TalreLin.School.Activities.AlphaNumbersBlitz_Quiz;
using TalreLin.School.Activities.BigMoney_Sandbox;
using TalreLin.School.Activities.BigNoomsBlitz_Quiz;
using TalreLin.School.Activities.CardBlitz_Quiz;
using TalreLin.School.Activities.CountFingers_Quiz;
using TalreLin.School.Activities.CountingShape2_Quiz;
using TalreLin.School.Activities.CountingJump_MiniGame.Entities;
using TalreLin.School.Activities.CountingJump_MiniGame.Installer;
using TalreLin.School.Activities.CountingJump_MiniGame.Systems;
using TalreLin.School.Activities.CountingShape_Quiz;
using TalreLin.School.Activities.Customer_Quiz;
using TalreLin.School.Activities.Customer_Quiz.Settings;
using TalreLin.School.Activities.DiceBlitz2_Quiz;
using TalreLin.School.Activities.DiceBlitz_Quiz;
using TalreLin.School.Activities.DoubleBoxBlitz2_Quiz;
using TalreLin.School.Activities.DoubleBoxBlitz_Quiz;
using TalreLin.School.Activities.EquationBond_Quiz;
using TalreLin.School.Activities.Equation_Quiz;
using TalreLin.School.Activities.FingerBlitz_Quiz;
using TalreLin.School.Activities.FracionShapeCompare_Quiz;
using TalreLin.School.Activities.FractionShapeEquivalence_Quiz;
using TalreLin.School.Activities.FractionShapeGhost_Quiz;
using TalreLin.School.Activities.FractionShape_Sandbox;
using TalreLin.School.Activities.GeometryBoard_Sandbox;
using TalreLin.School.Activities.GeometryBoard_Sandbox.Achievement;
using TalreLin.School.Activities.GeometryTransformation_Sandbox;
using TalreLin.School.Activities.GroupingMachine_Quiz;
using TalreLin.School.Activities.GroupingMachine_Sandbox;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Models;
using TalreLin.School.Activities.LongAddition_Sandbox.Scripts;
using TalreLin.School.Activities.MatchMaking_Quiz.Scripts;
using TalreLin.School.Activities.Mega_Sandbox;
using TalreLin.School.Activities.Mission_Quiz;
using TalreLin.School.Activities.MoneyBlitz_Quiz;
using TalreLin.School.Activities.MultBox_Quiz;
using TalreLin.School.Activities.MultBox_Sandbox;
using TalreLin.School.Activities.MultGrid_Sandbox.Script;
using UnityEngine;
using UnityEngine.SceneManagement;
using VALROVIA.GeometryBoard;
using Xunit;
using Zenject;

namespace School.Tests
{
    /// <summary>015 Activities A to M: configs and rules not covered by ActivitiesA/B, that run without their scenes.</summary>
    public class ActivitiesAMTests : EngineTest
    {
        /// <summary>Parses one config row the way ActivityController.ConfigFromString does.</summary>
        static C Row<C>(string csv) where C : IConfig, new() => AppUtils.CSVToConfig<C>(AppUtils.CleanCSVFile(csv)).Single();

        [Fact]
        public void EveryOtherActivityConfigIsReadFromItsCsvRow()
        {
            Assert.Equal(4, Row<AlgoDanceSandboxConfig>("Level\n4").Level);
            Assert.False(Row<AlgoDrawSandboxConfig>("TargetDrawBoardAssetPath\nBoards/A").ControlTool);
            Assert.Equal(("Digits", 1), Row<AlphaNumber2QuizConfig>("DisplayType\nDigits").Let(c => (c.DisplayType, c.Back)));
            Assert.Equal(("3|7", 1.5f, false), Row<AlphaNumbersBlitzQuizConfig>("LForceValue;TimeDisplay;OpenModel\n3|7;\"1,5\";false").Let(c => (c.LForceValue, c.TimeDisplay, c.OpenModel)));
            Assert.Equal(("1|2", true), Row<BigMoneySandboxConfig>("LCoins\n1|2").Let(c => (c.LCoins, c.Eraser)));
            Assert.Equal(("-", "Nums"), Row<BigNoomsBlitzQuizConfig>("Sign\n-").Let(c => (c.Sign, c.Rep)));
            Assert.Equal((3, -1), Row<CardBlitzQuizConfig>("NbrV\n3").Let(c => (c.NbrV, c.DeckMin)));
            Assert.Equal(10, Row<HandGameQuizConfig>("ValueMin;ValueMax\n1;10").ValueMax);
            Assert.Equal("2|3", Row<CountingShape2QuizConfig>("Parts\n2|3").Parts);
            Assert.Equal(4, Row<CountingShapeQuizConfig>("FindMin;FindMax\n1;4").FindMax);
            Assert.Equal((true, true), Row<DiceBlitz2QuizConfig>("DspDice1\ntrue").Let(c => (c.DspDice1, c.DspEqt)));
            Assert.Equal(3, Row<DiceBlitzQuizConfig>("Value1\n3").Value1);
            Assert.Equal("-", Row<DoubleBoxBlitz2QuizConfig>("Sign\n-").Sign);
            Assert.Equal(2f, Row<DoubleBoxBlitzQuizConfig>("TimeDisplay\n2").TimeDisplay);
            Assert.Equal(("5-2=?", true), Row<EquationBondQuizConfig>("Eqt\n5-2=?").Let(c => (c.Eqt, c.Vertical)));
            // The input kind is read without regard to case.
            Assert.Equal((EquationQuizConfig.InputType.Pipe, -1), Row<EquationQuizConfig>("Input\npipe").Let(c => (c.CurrentInputType, c.DRangeMin)));
            Assert.Equal((20, "ChildFinger"), Row<FingerBlitzQuizConfig>("DeckLimit\n20").Let(c => (c.DeckLimit, c.Rep)));
            Assert.Equal((-1, "COMPARE"), Row<FracionShapeCompareQuizConfig>("CompareSign\n-1").Let(c => (c.CompareSign, c.QuizType)));
            Assert.Equal((6, 1), Row<FractionShapeEquivalenceQuizConfig>("DenominatorRight\n6").Let(c => (c.DenominatorRight, c.Back)));
            Assert.Equal((2, "Circle1"), Row<FractionShapeGhostQuizConfig>("NumeratorQuiz\n2").Let(c => (c.NumeratorQuiz, c.CircleConfig)));
            Assert.Equal(("Circle1|Circle2", false), Row<FractionShapeSandboxConfig>("CircleConfigs\nCircle1|Circle2").Let(c => (c.CircleConfigs, c.ControlHelp)));
            Assert.False(Row<GeometryBoardSandboxConfig>("Eraser\ntrue").ControlInputMode);
            Assert.True(Row<GeometryTransformationSandboxConfig>("Eraser\ntrue").ControlHelp);
            var grouping = Row<GroupingMachineQuizConfig>("Representation;QuestionType;QuizValue\napples;howmuchquantity;3*4");
            Assert.Equal((Representation.Apples, QuizQuestionType.HowMuchQuantity, -1), (grouping.Representation, grouping.QuestionType, grouping.ArenaContent));
            Assert.Equal((100, true), Row<GroupingMachineSandboxConfig>("MaxPlaceCube\n100").Let(c => (c.MaxPlaceCube, c.PipeApples)));
            Assert.False(Row<LongAdditionSandboxConfig>("Eraser\ntrue").ControlTool);
            Assert.Equal((true, -1), Row<MegaSandboxConfig>("Nums5\ntrue").Let(c => (c.Nums5, c.MaxValue)));
            Assert.Equal("m1", Row<MissionQuizConfig>("MissionID\nm1").MissionID);
            Assert.Equal((false, 59), Row<MoneyBlitzQuizConfig>("UseOnlyOneAndTen\nfalse").Let(c => (c.UseOnlyOneAndTen, c.ValueMax)));
            Assert.Equal(2, Row<MultBoxQuizConfig>("Step\n2").Step);
            Assert.Equal((5, "RealCoins"), Row<MultboxSandboxConfig>("StartMultiplier\n5").Let(c => (c.StartMultiplier, c.LRep)));
            Assert.False(Row<MultGridNumberSandboxConfig>("Eraser\ntrue").ControlTool);
            Assert.Throws<FormatException>(() => Row<MultboxSandboxConfig>("StartMultiplier\nthree"));
        }

        [Fact]
        public void GroupingMachineLayoutMatchesItsTargetOrTheCommutativeOne()
        {
            GroupingMachineSandboxStatus Machine(string platforms, int free = 0) => new GroupingMachineSandboxStatus(platforms, free);
            var product = new GroupingMachineSandboxStatus("3*4");
            Assert.True(Machine("3+3+3+3").Equals(product));
            Assert.True(Machine("4+4+4").Equals(product));
            Assert.False(Machine("6+6").Equals(product));
            // 7:2 is two platforms of 3 with 1 left over, or three of 2 with the same remainder.
            var quotient = new GroupingMachineSandboxStatus("7:2");
            Assert.Equal("[3+3]|1  commutative:2+2+2", quotient.ToString());
            Assert.True(Machine("2+2+2", 1).Equals(quotient));
            Assert.False(Machine("3+3").Equals(quotient));
            // A quantity question counts only the total.
            Assert.True(new GroupingMachineSandboxStatus(12).Equals(Machine("5", 7)));
            Assert.Throws<ArgumentException>(() => Machine("three"));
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
            Serialized(child, "m_LFingers", Enumerable.Range(0, 10).Select(_ => new GameObject("finger")).Select(f => { f.transform.SetParent(prefab.transform); return f; }).ToList());

            var fingers = new DiContainer().InstantiateComponent<ChildFingers>(new GameObject("fingers"));
            var root = new GameObject("root").AddComponent<RendererAnchor>();
            root.transform.SetParent(fingers.transform);
            Serialized(Serialized(fingers, "m_ChildPrefab", child), "m_Root", root);

            fingers.SetValue(37);
            Assert.Equal(new[] { 10, 10, 10, 7 }, root.GetComponentsInChildren<Child>(true).Select(c => c.IntValue));
            Assert.Equal(37, fingers.GetSubChilds().Count(f => f.activeSelf));
            // A new value replaces the children (destroyed at the end of the frame).
            fingers.SetValue(20);
            UnityEngine.StandIn.Player.Frame();
            Assert.Equal(2, root.transform.childCount);
        }

        [Fact]
        public void CountingJumpScoreKeepsTheBestNumberAPlayerLandedOn()
        {
            var installer = new GameObject("entities").AddComponent<EntitySystemInstaller>();
            var container = SceneContext.Create(SceneManager.GetActiveScene(), c => c.Installers = new MonoInstaller[] { installer }).Container;
            var scores = container.InstantiateComponent<ScoreSystem>(new GameObject("scores"));
            scores.Start();
            var go = new GameObject("player");
            var (player, score) = (go.AddComponent<Player>(), go.AddComponent<Score>());
            container.InjectGameObject(go);

            // Mid-jump (numberOver behind number) nothing is scored; a lower landing keeps the best.
            foreach (var (number, over) in new[] { (5, 5), (3, 3), (8, 6) })
            {
                (player.number, player.numberOver) = (number, over);
                scores.Update();
            }
            Assert.Equal((5, 0), (score.Value, score.ValuePrevious));
            player.numberOver = 8;
            scores.Update();
            Assert.Equal((8, 5), (score.Value, score.ValuePrevious));
        }

        [Fact]
        public void CustomerItemsTakeTheRoundsPricesAndTheItemOfTheirPriceRange()
        {
            Item Prefab(string name) => new GameObject(name).AddComponent<Item>();
            var items = Serialized(ScriptableObject.CreateInstance<ItemSettings>(), "itemSettings", new List<ItemSetting>
                { new() { itemPrefab = Prefab("apple"), minPrice = 1, maxPrice = 5 }, new() { itemPrefab = Prefab("book"), minPrice = 6, maxPrice = 20 } });
            var euro = ScriptableObject.CreateInstance<TalreLin.School.Activities.Customer_Quiz.Currency.Currency>();
            euro.unit = "EUR";
            var container = new DiContainer();

            var bought = items.GetItems(new CustomerQuizConfig { ItemCount = 2, Price1 = 12, Price2 = 3 }, euro, container);
            Assert.Equal(new[] { (12f, "book(Clone)", "EUR"), (3f, "apple(Clone)", "EUR") }, bought.Select(i => (i.price, i.name, i.unit)));
            // Drawn prices: "Only5" makes every item after the first cost five.
            var round = new CustomerQuizConfig { ItemCount = 3, MinPrice = 2, MaxPrice = 2, ModeAdd = "Only5" };
            Assert.Equal(new[] { 2f, 5f, 5f }, items.GetItems(round, euro, container).Select(i => i.price));
        }

        [Fact]
        public void MatchMakingTagsAreOneTagPerValueAndBundlesAreFoundByName()
        {
            // The logical combination needs two distinct tags: a tag is its value, whatever its translation.
            var tags = new[] { new MatchMakingCard.Tag { tagValue = "red", tagTranslationKey = "a" }, new MatchMakingCard.Tag { tagValue = "red", tagTranslationKey = "b" }, new MatchMakingCard.Tag { tagValue = "blue" } };
            Assert.Equal(2, tags.Distinct().Count());
            Assert.True(new MatchMakingCard { value = "3" }.Equals(new MatchMakingCard { value = "3", translationKey = "three" }));

            var bundle = ScriptableObject.CreateInstance<MatchMakingBundle>();
            bundle.name = "fruits";
            var localizer = Serialized(ScriptableObject.CreateInstance<MatchMakingBundleLocalizer>(), "bundles", new List<MatchMakingBundle> { bundle });
            Assert.Same(bundle, localizer.GetBundle("fruits"));
            Assert.Throws<ArgumentException>(() => localizer.GetBundle("cars"));
        }

        [Fact]
        public void GeometryBoardInstallerGivesTheBoardItsPrefabsAndItsStateToTheAchievements()
        {
            var board = new GameObject("board").AddComponent<GeometryBoardMain>();
            var settings = new GeometryBoardMain.Settings();
            var installer = Serialized(Serialized(new GameObject("installer").AddComponent<GeometryBoardGameInstaller>(), "geometryBoardMain", board), "geometryBoardSettings", settings);
            var container = SceneContext.Create(SceneManager.GetActiveScene(), c => c.Installers = new MonoInstaller[] { installer }).Container;
            Assert.Same(settings, container.Resolve<GeometryBoardMain.Settings>());

            // An empty board has no shape; an expected state with the coordinate-only flag ignores the board size.
            var shapes = container.InstantiateComponent<GeometryBoardShapeStateManager>(new GameObject("shapes")).GetState();
            Assert.True(shapes.Equals(new GeometryBoardShapeState()));
            Assert.False(shapes.Equals(new GeometryBoardShapeState { shapeTypeList = { GeometryTypes.Square } }));
            var state = container.InstantiateComponent<GeometryBoardStateManager>(new GameObject("state")).GetState();
            Assert.True(state.Equals(new GeometryBoardState { data = new GeometryBoardData { boardSize0 = 9 }, checkCoordinateOnly = true }));
            Assert.False(state.Equals(new GeometryBoardState { data = new GeometryBoardData { boardType = BoardyTypes.Circle }, checkCoordinateOnly = true }));
        }
    }

    static class ActivitiesAMExtensions
    {
        /// <summary>Reads several values of one config in one expression.</summary>
        public static R Let<T, R>(this T value, Func<T, R> read) => read(value);
    }
}
