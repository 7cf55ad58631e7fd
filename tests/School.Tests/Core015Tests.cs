/*
 * Core school pieces are tested here: activity progress saved through a file-backed profile
 * storage and read back into a fresh container, place-value numbers, sandbox star scoring, parsing
 * of quiz equation strings, the quiz progression controller's steps and its error count per
 * question, and clock times said in words for several cultures. Each test builds its objects
 * directly. The profile tests bind both progress managers in a Zenject container and start them by
 * hand.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TalreLin.School.Core;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Progression;
using TalreLin.School.Core.Tools.NumberSound;
using TalreLin.School.Core.Tools.PlaceValueCube.Model;
using VALROVIA.Persistence;
using Xunit;
using Zenject;

namespace School.Tests
{
    public class Core015Tests : EngineTest
    {
        /// <summary>The profile context as 015 ProfileContextInstaller binds the progress keepers.</summary>
        static DiContainer ProfileContext(IFullDataStorage storage)
        {
            var container = new DiContainer();
            container.Bind<IFullDataStorage>().WithId("Profile").FromInstance(storage);
            container.BindInterfacesAndSelfTo<ProgressionStatusManager>().AsSingle();
            container.BindInterfacesAndSelfTo<StatusManager>().AsSingle();
            // No Zenject context runs here, so every IInitializable is resolved and initialized by
            // hand after all bindings are in place.
            foreach (var initializable in container.ResolveAll<IInitializable>())
                initializable.Initialize();
            return container;
        }

        FileBaseDataStorage ProfileStorage(bool load)
        {
            // The writing pass starts without Load. The reading pass loads the same profile.json
            // under DataPath first.
            var storage = new FileBaseDataStorage(new ObjectFileStorer(new JsonSerializor(), Path.Combine(DataPath, "profile.json")));
            if (load) storage.Load();
            return storage;
        }

        [Fact]
        public void ProgressIsKeptInTheProfileStorageAndReadBack()
        {
            var storage = ProfileStorage(false);
            var context = ProfileContext(storage);
            var progressions = context.Resolve<ProgressionStatusManager>();
            progressions.SetProgression(new ActivityProgression { name = "Sushi_Quiz", stars = 2, time = 95.5f });
            progressions.Save();
            context.Resolve<StatusManager>().SetActivityStars("1.1.Sushi_Quiz", 3);
            storage.Save();

            // A fresh container over a newly loaded storage means every value read below comes
            // from the file.
            var loaded = ProfileContext(ProfileStorage(true));
            Assert.Equal(new ActivityProgression { name = "Sushi_Quiz", stars = 2, time = 95.5f }, loaded.Resolve<ProgressionStatusManager>().GetProgression("Sushi_Quiz"));
            Assert.Equal(3, loaded.Resolve<StatusManager>().GetActivityStars("1.1.Sushi_Quiz"));
            // An activity that was never set reports no progression.
            Assert.False(loaded.Resolve<ProgressionStatusManager>().HasProgression("Nums_Sandbox"));
        }

        [Fact]
        public void PlaceValueNumberHoldsOneDigitPerPlaceWithoutCarrying()
        {
            // 32.5 is split into one digit per place, 3, 2 and 5, and the total comes back to
            // 32.5.
            var number = new PlaceValueNumber(32.5f);
            Assert.Equal("3|2|5", number.ToString());
            Assert.Equal(32.5, number.GetValue(), 6);

            // Twelve units stay twelve units: same total as one ten and two units, other digits.
            var units = new PlaceValueNumber();
            units.SetValue(0, 12);
            var tens = new PlaceValueNumber(12);
            // CompareTo compares totals, so 12 units equals one ten and two units. Equals compares
            // digits, so the two are not equal.
            Assert.Equal(0, units.CompareTo(tens));
            Assert.False(units.Equals(tens));
            // Taking 13 from 12 units would leave fewer than zero, so it throws, and the place
            // keeps 12.
            Assert.Throws<ArgumentException>(() => units.AddValue(0, -13));
            Assert.Equal(12, units.GetValue(0));
        }

        [Fact]
        public void SandboxStarsComeFromTheShareOfGoalsMet()
        {
            // The share of goals met sets the stars. 4 of 4 is 1.0 and gives 3 stars. 3 of 4 is
            // 0.75 and gives 2 stars. 1 of 4 gives 1 star.
            Assert.Equal(3, SandboxUtility.GetStarsFromAchievements(4, 4, false, 0.75f, 1f));
            Assert.Equal(2, SandboxUtility.GetStarsFromAchievements(4, 3, false, 0.75f, 1f));
            Assert.Equal(1, SandboxUtility.GetStarsFromAchievements(4, 1, false, 0.75f, 1f));
            // With goals set but none met, the time flag alone gives no stars.
            Assert.Equal(0, SandboxUtility.GetStarsFromAchievements(4, 0, true, 0.75f, 1f));
            // Without goals only staying long enough counts.
            Assert.Equal(3, SandboxUtility.GetStarsFromAchievements(0, 0, true, 0.75f, 1f));
            Assert.Equal(0, SandboxUtility.GetStarsFromAchievements(0, 0, false, 0.75f, 1f));
        }
        [Fact]
        public void QuizMultiplicationStringGivesItsFactors()
        {
            float first = 0, second = 0;
            TalreLin.School.Core.Utilities.EquationQuizUtility.DecodeStringMultiplication("3*4", false, ref first, ref second);
            Assert.Equal((3f, 4f), (first, second));
        }
    

        [Fact]
        public void QuizDivisionEquationGivesTheSolvedXAndItsDivisor()
        {
            float first = 0, second = 0;
            // For x/4=6, x is solved as 4 × 6 = 24. The second value is the divisor, 4.
            TalreLin.School.Core.Utilities.EquationQuizUtility.DecodeStringDivision("x/4=6", false, ref first, ref second);
            Assert.Equal((24f, 4f), (first, second));
        }

        [Fact]
        public void QuizArenaContentGivesASushiForADivision()
        {
            var prefab = new UnityEngine.GameObject("Sushi").AddComponent<TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Sushi>();
            // The spaces around the slash are accepted, and 10 / 5 gives one sushi with Multiplier
            // 10 and Multiplicand 5.
            var sushi = Assert.Single(TalreLin.School.Core.Utilities.EquationQuizUtility.GetSushiFromEquations("10 / 5", new DiContainer(), prefab));
            Assert.Equal((10, 5), (sushi.Multiplier, sushi.Multiplicand));
        }

        /// <summary>
        /// Records each config given to Configure, in order, so the test can see which config was
        /// shown at each step.
        /// </summary>
        class Questions : IConfigurable<ActivityQuizConfig>
        {
            public readonly List<ActivityQuizConfig> shown = new List<ActivityQuizConfig>();
            public void Configure(ActivityQuizConfig config) => shown.Add(config);
        }

        [Fact]
        public void QuizStepsThroughItsConfigsAndKeepsErrorsPerQuestion()
        {
            var questions = new Questions();
            var first = new ActivityQuizConfig { Step = 2 };
            var second = new ActivityQuizConfig { Step = 3 };
            var quiz = new ActivityQuizProgressionController<ActivityQuizConfig>(questions);
            quiz.SetConfigs(new List<ActivityQuizConfig> { first, second });
            quiz.ComputeStep();
            quiz.IncreaseCurrentStepErrorCount(2);
            quiz.NextStep();
            quiz.NextStep();
            // After two NextStep calls the controller is at config 1, step 0. That is question 2
            // overall, after questions 0 and 1 of the first config.
            Assert.Equal((1, 0, 2), (quiz.CurrentIndex, quiz.CurrentStep, quiz.GetCurrentQuestionStepIndex()));
            Assert.Equal(new[] { first, first, second }, questions.shown);
            quiz.IncreaseCurrentStepErrorCount(1);
            // Steps carry over the end of the last config only up to "full".
            quiz.AddStep(5);
            Assert.True(quiz.IsFull());
            Assert.Equal(1f, quiz.GetProgression());

            var saved = quiz.GetConfig();
            // Two errors were counted on question 0 and one on question 2. That makes two
            // questions with errors.
            Assert.Equal(new List<int> { 2, 0, 1, 0, 0 }, saved.errors);
            Assert.Equal(2, saved.GetAmountOfStepsWithError());
            saved.stars = 1;
            Assert.Equal(100, saved.ProgressionPercent);

            var resumed = new ActivityQuizProgressionController<ActivityQuizConfig>(questions);
            resumed.SetConfigs(new List<ActivityQuizConfig> { first, second });
            // Resuming at config 0, step 1 with the saved list, PreviousStep moves back to
            // question 0 and finds its two errors there.
            resumed.Configure(new ActivityQuizProgression { index = 0, step = 1, errors = saved.errors });
            resumed.PreviousStep();
            Assert.Equal(2, resumed.GetCurrentStepErrorCount());
        }

        [Theory]
        [InlineData("en-US", 15, 50, "ten minutes to four")]
        [InlineData("fr-FR", 15, 15, "quinze heures et quinze minutes")]
        [InlineData("nb-NO", 15, 30, "klokka er halv fire")]
        [InlineData("fi-FI", 15, 10, "kello on kymmenen minuuttia yli kolme")]
        public void ClockTimeIsSaidInWords(string culture, int hour, int minute, string words)
        {
            // The date is fixed and only the hour and minute change between cases.
            var sentence = new NumberTimeManager().GetTime(new DateTime(2020, 1, 1, hour, minute, 0), CultureInfo.GetCultureInfo(culture));
            Assert.Equal(words, string.Join(" ", sentence));
        }

        [Fact]
        public void TimeGoalTakesEachLaterTermAsADuration()
        {
            // The first term is a clock time and each later term is a duration. 10:00 minus 1:00
            // minus 1:00 gives 8:00.
            Assert.Equal(new TimeSpan(8, 0, 0), NumberTimeUtils.GetDateTime(NumberTimeUtils.ParseSignedDateTimes("10:00-1:00-1:00")).TimeOfDay);
        }

        [Fact]
        public void FrenchTimeCountedToTheComingHourIsSaidWithThatHour()
        {
            // At 14:50 the Remaining style counts toward 15:00. The sayable form writes its
            // numbers as digits, as in "15 heures moins 10 minutes".
            var sentence = new NumberTimeManager().GetTime(new DateTime(2020, 1, 1, 14, 50, 0), CultureInfo.GetCultureInfo("fr-FR"), NumberTimeManager.Style.Remaining);
            Assert.Equal("15 heures moins 10 minutes", string.Join(" ", sentence.GetSayableEquivalent()));
        }
    }
}
