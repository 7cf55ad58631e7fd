/*
 * Tests number line strategy, model intro and equation code from the activities, without their
 * scenes. Strategies are compared as comma-joined point values built by Path. They come from quiz
 * config tables, achievement resource names, or expression strings parsed by ParseStrategyData.
 * The tests cover defaults that skip unreadable locked points, the strategies listed for products,
 * quotients and differences, reordering the start point, and the written equation of a strategy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TalreLin.School.Activities.NoomModelIntro2_Quiz;
using TalreLin.School.Activities.NumberlineStrategy_Quiz;
using TalreLin.School.Activities.NumberlineStrategy_Sandbox;
using TalreLin.School.Activities.NumberlineStrategy_Sandbox.Achievements;
using TalreLin.School.Core.Tools.Model;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using VALROVIA.Achievements;
using VALROVIA.NumberLine;
using VALROVIA.NumberLine.Strategy;
using Xunit;
using Zenject;

namespace School.Tests
{
    /// <summary>015 Activities NoomCarpet to Osmose: the parts of the activities that run without their scenes.</summary>
    public class ActivitiesCTests : EngineTest
    {
        /// <summary>Parses a config table the way ActivityController.ConfigFromString does.</summary>
        static List<C> Configs<C>(string csv) where C : IConfig, new() => AppUtils.CSVToConfig<C>(AppUtils.CleanCSVFile(csv));

        /// <summary>
        /// Joins each point's FullValue with commas, so the points 12 and 7 give "12,7".
        /// </summary>
        static string Path(StrategyData strategy) => string.Join(",", strategy.Points.Select(p => p.FullValue));

        [Fact]
        public void QuizDefaultStrategySkipsLockedPointsThatAreNotNumbers()
        {
            // Columns are separated by ';' and locked points by '|'. The "x" between 2 and 5 is
            // not a number and is expected to be skipped.
            var strategy = Configs<NumberlineStrategyQuizConfig>("QuizSolveType;LockedPoints\nsolve;2|x|5")[0];
            Assert.Equal(new[] { 2.0, 5.0 }, NumberLineStrategyQuizUtils.GenerateDefaultStrategy(strategy).Select(p => p.FullValue));
        }

        [Fact]
        public void NumberLineStrategyAchievementsAreLoadedByTheInstalledLoaders()
        {
            // As 015 AppInstaller installs the achievement loaders.
            var container = new DiContainer();
            Installer<IEnumerable<Type>, AchievementLoaderInstaller>.Install(container,
                new List<Type> { typeof(AchievementNumberLineStrategySolveLoader), typeof(AchievementNumberLineStrategyReproduceLoader) });
            var loaders = container.ResolveAll<IAchievementLoader>();
            Achievement Load(string resource) => (Achievement)loaders.Single(l => l.Supports(resource)).Load(resource);

            // Reproducing 12-5 is a single jump from 12 down to 7.
            Assert.Equal("12,7", Path(Load("NumberLineStrategy_reproduce_12-5").GetComponent<AchievementNumberLineStrategyReproduce>().Target.strategy));
            var solve = Load("NumberLineStrategy_solve_12-5").GetComponent<AchievementNumberLineStrategySolve>().Target;
            Assert.Equal(7.0, solve.correctAnswerPoint.FullValue);
            // A difference is also solved by its complement, without subtracting, and from 0.
            Assert.Equal(new[] { "12,7", "12,5", "7,12", "5,12", "0,12,7" }, solve.strategies.Select(Path));

            // A product is rejected in a reproduce name, and a sum of three terms in a solve name,
            // both with ArgumentException.
            Assert.Throws<ArgumentException>(() => Load("NumberLineStrategy_reproduce_5*2"));
            Assert.Throws<ArgumentException>(() => Load("NumberLineStrategy_solve_1+2+3"));
        }

        [Fact]
        public void ModelIntroAdditionRowMustHoldBothDrawnValues()
        {
            ValuableBase Block(int value)
            {
                var block = new GameObject("block").AddComponent<ValuableBase>();
                // Each block carries its own value, so the row 0 below holds a 5 and a 3.
                block.SetValue(value);
                return block;
            }
            var model = new GameObject("model").AddComponent<ModelBase>();
            // The model's private column dictionary and key list are filled directly, with one row
            // under key 0.
            Serialized(model, "m_DCol", new Dictionary<int, List<ValuableBase>> { [0] = new List<ValuableBase> { Block(5), Block(3) } });
            Serialized(model, "m_LKeys", new List<int> { 0 });
            var game = new GameObject("game").AddComponent<ModelIntroGame2>();
            bool Addition(int value1, int value2) => (bool)typeof(ModelIntroGame2).GetMethod("CheckResult", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(game, new object[] { model, value1, value2, true });

            // 3 and 5 match the row of 5 and 3 even though the order differs.
            Assert.True(Addition(3, 5));
            // A row of 5 and 3 is no model of 5 + 5.
            Assert.False(Addition(5, 5));
        }

        [Fact]
        public void ProductsAndQuotientsBecomeRepeatedJumps()
        {
            // 3*2 gives three jumps of 2 and two jumps of 3, each forward from 0 and backward from
            // 6.
            Assert.Equal(new[] { "0,2,4,6", "6,4,2,0", "0,3,6", "6,3,0" }, "3*2".ParseStrategyData().Select(Path));
            // 6:2 lists the jumps of 3 first, then the jumps of 2, then the single point 3.
            Assert.Equal(new[] { "0,3,6", "6,3,0", "0,2,4,6", "6,4,2,0", "3" }, "6:2".ParseStrategyData().Select(Path));
            Assert.Equal(6.0, "3*2".GetCurrentNumberLinePoint().FullValue);
            // An expression that mixes * and + is rejected.
            Assert.Throws<ArgumentException>(() => "2*3+1".ParseStrategyData());
        }

        [Fact]
        public void AQuotientThatIsNotWholeEndsItsJumpsOnTheDividend()
        {
            // 7:2 is also 3.5 jumps of 2, the last one half a jump.
            Assert.Equal("0,2,4,6,7", Path("7:2".ParseStrategyData()[2]));
        }

        [Fact]
        public void AStartPointAlreadyInTheStrategyMovesToTheFrontAndClearingDropsTheTargets()
        {
            var points = new[] { 3.0, 5.0, 8.0 }.Select(NumberLineUtils.CreateNumberLinePointFromValue).ToList();
            var strategy = new StrategyData(points);
            strategy.SetStartPoint(points[2]);
            // Setting 8 as the start moves it to the front, and the rest keep their order: 3,5,8
            // becomes 8,3,5.
            Assert.Equal("8,3,5", Path(strategy));
            strategy.SetTargetPoints(points[2], points[1]);
            strategy.ClearPoints();
            // ClearPoints also resets the target end point set just before it.
            Assert.Null(strategy.TargetEndPoint);
        }

        [Fact]
        public void QuizEquationWritesEachJumpAndCanHideTheResult()
        {
            var generator = new GameObject("equation").AddComponent<StrategyEquationQuizGenerator>();
            var strategy = new StrategyData(new[] { 3.0, 8.0, 6.0 }.Select(NumberLineUtils.CreateNumberLinePointFromValue).ToList());
            // Each jump is written as the signed difference between consecutive points: 3 to 8 is
            // + 5, and 8 to 6 is - 2.
            Assert.Equal("3 + 5 - 2 = 6", generator.GenerateEquation(strategy));
            generator.hideLastPointValue = true;
            // hideLastPointValue replaces only the final value with a question mark.
            Assert.Equal("3 + 5 - 2 = ?", generator.GenerateEquation(strategy));
        }
    }
}
