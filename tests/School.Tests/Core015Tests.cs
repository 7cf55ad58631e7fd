using System;
using System.IO;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Progression;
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
            foreach (var initializable in container.ResolveAll<IInitializable>())
                initializable.Initialize();
            return container;
        }

        FileBaseDataStorage ProfileStorage(bool load)
        {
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

            var loaded = ProfileContext(ProfileStorage(true));
            Assert.Equal(new ActivityProgression { name = "Sushi_Quiz", stars = 2, time = 95.5f }, loaded.Resolve<ProgressionStatusManager>().GetProgression("Sushi_Quiz"));
            Assert.Equal(3, loaded.Resolve<StatusManager>().GetActivityStars("1.1.Sushi_Quiz"));
            Assert.False(loaded.Resolve<ProgressionStatusManager>().HasProgression("Nums_Sandbox"));
        }

        [Fact]
        public void PlaceValueNumberHoldsOneDigitPerPlaceWithoutCarrying()
        {
            var number = new PlaceValueNumber(32.5f);
            Assert.Equal("3|2|5", number.ToString());
            Assert.Equal(32.5, number.GetValue(), 6);

            // Twelve units stay twelve units: same total as one ten and two units, other digits.
            var units = new PlaceValueNumber();
            units.SetValue(0, 12);
            var tens = new PlaceValueNumber(12);
            Assert.Equal(0, units.CompareTo(tens));
            Assert.False(units.Equals(tens));
            Assert.Throws<ArgumentException>(() => units.AddValue(0, -13));
            Assert.Equal(12, units.GetValue(0));
        }

        [Fact]
        public void SandboxStarsComeFromTheShareOfGoalsMet()
        {
            Assert.Equal(3, SandboxUtility.GetStarsFromAchievements(4, 4, false, 0.75f, 1f));
            Assert.Equal(2, SandboxUtility.GetStarsFromAchievements(4, 3, false, 0.75f, 1f));
            Assert.Equal(1, SandboxUtility.GetStarsFromAchievements(4, 1, false, 0.75f, 1f));
            Assert.Equal(0, SandboxUtility.GetStarsFromAchievements(4, 0, true, 0.75f, 1f));
            // Without goals only staying long enough counts.
            Assert.Equal(3, SandboxUtility.GetStarsFromAchievements(0, 0, true, 0.75f, 1f));
            Assert.Equal(0, SandboxUtility.GetStarsFromAchievements(0, 0, false, 0.75f, 1f));
        }
        [Fact]
        public void ChaptersWithoutPedagogyGetTheDefaultRange()
        {
            var pedagogy = new TalreLin.School.Core.PedagogyManager().GetPedagogyForChapter(3);
            Assert.Equal((0, 100), (pedagogy.min, pedagogy.max));
        }

        [Fact]
        public void QuizMultiplicationStringGivesItsFactors()
        {
            float first = 0, second = 0;
            TalreLin.School.Core.Utilities.EquationQuizUtility.DecodeStringMultiplication("3*4", false, ref first, ref second);
            Assert.Equal((3f, 4f), (first, second));
        }
    }
}
