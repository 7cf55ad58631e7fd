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
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Models;
using TalreLin.School.Activities.MatchMaking_Quiz.Scripts;
using UnityEngine;
using UnityEngine.SceneManagement;
using VALROVIA.GeometryBoard;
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
}
