/*
 * Three test classes for the activities from N to Z. ActivitiesNZTests checks rules without
 * scenes: the CSV columns of every config type by reflection, stat snapshots saved to a profile
 * file, the odd-one-out generator, rounding equations and checks, clock dials, the time sandbox,
 * miner sequencing, slices and sequence card pulses. ActivitiesHostTests resolves a valuable from
 * the host's container. ActivitiesNZFromHubTests registers a hand-built scene, launches it from a
 * hub card, drives it with keypad and mouse frames, and reads the stars saved in the profile's
 * StatusManager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TalreLin.AccountServices.TeacherAccess;
using TalreLin.NumericalInput;
using TalreLin.NumericalInput.Inputs;
using TalreLin.NumericalInput.Installer;
using TalreLin.School.Activities.NumberLineC_Quiz;
using TalreLin.School.Activities.NumberLineD_Quiz;
using TalreLin.School.Activities.Rounding_Quiz.Scripts;
using TalreLin.School.Activities.SliceNumbers_Quiz.SliceSystem;
using TalreLin.School.Activities.StatSandbox;
using TalreLin.School.Activities.StatSandbox.Storage;
using TalreLin.School.Activities.SushiBlitz_Quiz;
using TalreLin.School.Activities.Time_MiniGame.DateTime;
using TalreLin.School.Activities.Time_Sandbox;
using TalreLin.School.Activities._Quarantine.MinerGame;
using TalreLin.School.Activities.WhatIsUnique_Quiz;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz.Views;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Hub;
using TalreLin.School.Core.Progression;
using TalreLin.Zenject.SceneContextHierarchy;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Core.Tools.PersoShape;
using TalreLin.School.Core.Tools.NbrLineC;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VALROVIA.Persistence;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using VALROVIA.Achievements;
using TalreLin.SceneFieldUtility;
using TalreLin.School.Core.Achievements.Adapter;
using Xunit;
using Zenject;
using Date = System.DateTime;

namespace School.Tests
{
    /// <summary>015 Activities: every activity's config columns; N to Z and _Quarantine: the rules left untested by ActivitiesC/D.</summary>
    public class ActivitiesNZTests : EngineTest
    {
        /// <summary>
        /// These are the column types the round-trip test writes; enum members are accepted as
        /// well.
        /// </summary>
        static readonly Type[] Columns = { typeof(bool), typeof(int), typeof(uint), typeof(float), typeof(double), typeof(string) };

        /// <summary>
        /// Returns a value that differs from the current one. A bool is negated, a string swaps
        /// between "ab" and "cd", an enum takes its first other name, and a number becomes "7", or
        /// "8" if it is already 7. For example, an int left at 0 becomes "7", and a false bool
        /// becomes "False" negated to "True".
        /// </summary>
        static string Different(Type type, object value) =>
            type == typeof(bool) ? (!(bool)value).ToString()
            : type == typeof(string) ? value as string == "ab" ? "cd" : "ab"
            : type.IsEnum ? Enum.GetNames(type).First(n => !n.Equals(value.ToString())) : Convert.ToInt32(value) == 7 ? "8" : "7";

        [Fact]
        public void EveryActivityConfigReadsItsOwnColumnsFromACsvRow()
        {
            // Keeps concrete ActivityConfig types whose namespace has more than three segments
            // with "Activities" as the third, such as TalreLin.School.Activities.X.
            var types = typeof(ActivityConfig).Assembly.GetTypes().Where(t => typeof(ActivityConfig).IsAssignableFrom(t) && !t.IsAbstract
                && t.Namespace?.Split('.') is { Length: > 3 } ns && ns[2] == "Activities").ToList();
            // Needs at least 100 config types; the count is shown if there are fewer.
            Assert.True(types.Count >= 100, types.Count.ToString());
            var wrong = new List<string>();
            foreach (var type in types)
            {
                // A parameterless instance supplies the defaults that Different must move away
                // from.
                var config = Activator.CreateInstance(type);
                // Takes public instance members declared on the type itself, either writable
                // properties with public setters or non-readonly fields, whose type is in Columns
                // or is an enum. Inherited columns are left out.
                var members = type.GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .Where(m => m is PropertyInfo { CanWrite: true, SetMethod: { IsPublic: true } } p && (Columns.Contains(p.PropertyType) || p.PropertyType.IsEnum)
                        || m is FieldInfo { IsInitOnly: false } f && (Columns.Contains(f.FieldType) || f.FieldType.IsEnum)).ToList();
                object Get(object o, MemberInfo m) => m is PropertyInfo p ? p.GetValue(o) : ((FieldInfo)m).GetValue(o);
                Type TypeOf(MemberInfo m) => m is PropertyInfo p ? p.PropertyType : ((FieldInfo)m).FieldType;
                // Builds a one-row CSV whose header is the member names and whose row is the
                // changed values. The parsed result must hold exactly one config.
                var values = members.Select(m => Different(TypeOf(m), Get(config, m))).ToList();
                var csv = string.Join(";", members.Select(m => m.Name)) + "\n" + string.Join(";", values);
                var read = TalreLin.School.Core.Activities.ActivityUtility.CSVToConfig(type, AppUtils.CleanCSVFile(csv)).Single();
                // Values are compared as text, ignoring case, so a bool read back as "True"
                // matches. Every mismatch is collected, so one failure lists every wrong member.
                for (int i = 0; i < members.Count; i++)
                    if (!string.Equals(Get(read, members[i])?.ToString(), values[i], StringComparison.OrdinalIgnoreCase))
                        wrong.Add($"{type.Name}.{members[i].Name}: {Get(read, members[i])} for {values[i]}");
            }
            Assert.Empty(wrong);
        }

        [Fact]
        public void StatSnapshotsCountWithinBoundsAndAreKeptInTheProfileStorage()
        {
            // Each call makes a new file storage over profile.json, so the second one reads only
            // what the first one saved.
            FileBaseDataStorage Storage() => new(new ObjectFileStorer(new JsonSerializor(), Path.Combine(DataPath, "profile.json")));
            // The storage is bound under the id "Profile", and the manager is built through the
            // container so injection fills it.
            StatSaveMgr Manager(IFullDataStorage storage)
            {
                var container = new DiContainer();
                container.Bind<IFullDataStorage>().WithId("Profile").FromInstance(storage);
                return container.InstantiateComponent<StatSaveMgr>(new GameObject("stats"));
            }

            var storage = Storage();
            var stats = Manager(storage);
            // Starts snapshot 0 with slots of 2990 and 3.
            stats.AddSnapshot(0);
            stats.AddSlot(new StatLabel(), 2990);
            stats.AddSlot(new StatLabel(), 3);
            // Adding 20 would give 3010 and taking 5 from 3 would give -2. The assert expects 3000
            // and 0, so slot values are held within 0 to 3000.
            stats.IncrementSlot(0, 20);
            stats.DecrementSlot(1, 5);
            stats.AddSlot(new StatLabel(), 1000);
            // With the third slot of 1000 the sum is 3000 + 0 + 1000 = 4000.
            Assert.Equal((3000, 0, 4000), (stats.GetData(0), stats.GetData(1), stats.Sum));
            // Slot 2 is 1000 out of 4000, so its share is 0.25.
            Assert.Equal(0.25f, stats.GetPercentOf(2));
            stats.RenumberColors();
            Assert.Equal(2, stats.GetLabel(2).idxColor);
            // A new snapshot becomes the current one; it is empty, so its sum is null.
            stats.AddSnapshot(1);
            Assert.True(stats.IsSumNull);
            // Deleting snapshot 1 brings back the one that sums to 4000.
            stats.DeleteSave(1);
            Assert.Equal(4000, stats.Sum);
            storage.Save();

            // A new storage loads the file and a new manager loads from it. Its state must equal
            // the saved state, with three slots.
            var loaded = Storage();
            loaded.Load();
            var again = Manager(loaded);
            again.Load();
            Assert.Equal(stats.State, again.State);
            Assert.Equal(3, again.CurrentSnapshotSlotCount);
            // Deleting the only snapshot leaves no current one. Deleting index 0 again throws
            // ArgumentOutOfRangeException.
            again.DeleteSave(0);
            Assert.Null(again.State.Current);
            Assert.Throws<ArgumentOutOfRangeException>(() => again.DeleteSave(0));
        }

        [Fact]
        public void TheOddCharacterDiffersFromTheOthersInTheChosenTraitOnly()
        {
            // The quiz is given two colours, and its private ComputeLConfig2 builds the characters
            // for a config.
            var quiz = new GameObject("quiz").AddComponent<WhatIsUnique>();
            quiz.m_LColor = new List<Color> { Color.red, Color.blue };
            var compute = typeof(WhatIsUnique).GetMethod("ComputeLConfig2", BindingFlags.NonPublic | BindingFlags.Instance);
            List<PersoShapeConfig> Characters(WhatIsUniqueQuizConfig config) => (List<PersoShapeConfig>)compute.Invoke(quiz, new object[] { config });

            // Generation is random, so each case is checked over five rounds.
            for (int round = 0; round < 5; round++)
            {
                // Only the shape may differ, and all other traits are the same for everyone.
                var shapes = Characters(new WhatIsUniqueQuizConfig { NbrMin = 3, NbrMax = 6, Shape = true, AllSame = true });
                // With NbrMin 3 and NbrMax 6 the test expects 3 to 5 characters.
                Assert.InRange(shapes.Count, 3, 5);
                // The odd character is at index 0: all the others share one name and the first has
                // a different one.
                Assert.Single(shapes.Skip(1).Select(c => c.Name).Distinct());
                Assert.NotEqual(shapes[0].Name, shapes[1].Name);
                // Mode, colour and arms form one identical tuple for every character.
                Assert.Single(shapes.Select(c => (c.Mode, c.Col, c.Bras)).Distinct());

                // Arms without inversion: the others have them and the odd one lacks them.
                var arms = Characters(new WhatIsUniqueQuizConfig { NbrMin = 4, NbrMax = 4, Bras = true });
                // Exactly four are made when NbrMin equals NbrMax. Index 0 lacks arms and all the
                // rest have them.
                Assert.Equal(4, arms.Count);
                Assert.False(arms[0].Bras);
                Assert.All(arms.Skip(1), c => Assert.True(c.Bras));
            }
        }

        [Fact]
        public void RoundingSolvesWithRoundedOperandsAndAcceptsABandAroundARoundNumber()
        {
            // Private members are reached by reflection, and the round-to value of 10 is set
            // directly.
            var quiz = new GameObject("quiz").AddComponent<Rounding_Quiz>();
            object Call(string method, params object[] args) => typeof(Rounding_Quiz).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(quiz, args);
            typeof(Rounding_Quiz).GetField("currentRoundTo", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(quiz, 10f);

            // The operands are rounded before solving: 30 + 30 = 60, and the equation still shows
            // 34 and 27.
            Assert.Equal("34+27=60", Call("GetEquation", new RoundingQuizConfig { Expression = "34+27" }));
            // 25 rounds up to 30 and 14 down to 10, so the result is 20.
            Assert.Equal("25-14=20", Call("GetEquation", new RoundingQuizConfig { Expression = "25-14" }));
            // For a number that is not round, the returned check (answer, number) accepts only the
            // rounded value: 350 for 347, and not 340.
            var exact = (Func<float, float, bool>)Call("GetVerificationMtehod", new RoundingQuizConfig { Expression = "347" });
            Assert.True(exact(350, 347));
            Assert.False(exact(340, 347));
            // A number that is already round accepts every answer that rounds to it.
            var band = (Func<float, float, bool>)Call("GetVerificationMtehod", new RoundingQuizConfig { Expression = "300" });
            Assert.True(band(295, 300) && band(304, 300));
            Assert.False(band(305, 300));
        }

        [Fact]
        public void DraggingAClockHandMovesTheDateTheShortWayRoundItsDial()
        {
            // The hour hand sits at 345° at 11:30. Going to 15° the short way is +30°, one hour,
            // giving 12:30; 315° is -30°, giving 10:30.
            var monday = new Date(2024, 3, 4, 11, 30, 0);
            Assert.Equal(new Date(2024, 3, 4, 12, 30, 0), DateTimeUtil.ChangeDateTimeFromAngleHour(monday, 15));
            Assert.Equal(new Date(2024, 3, 4, 10, 30, 0), DateTimeUtil.ChangeDateTimeFromAngleHour(monday, 315));
            // The minute hand is at 180°. At 120° it is 60° back, which is 10 minutes, giving
            // 11:20.
            Assert.Equal(new Date(2024, 3, 4, 11, 20, 0), DateTimeUtil.ChangeDateTimeFromAngleMinute(monday, 120));
            // From 330° the short way to 30° is +60°, ten minutes. It crosses the hour, so 22:55
            // becomes 23:05.
            Assert.Equal(new Date(2024, 3, 4, 23, 5, 0), DateTimeUtil.ChangeDateTimeFromAngleMinute(new Date(2024, 3, 4, 22, 55, 0), 30));
            // The week dial steps one day at a time, either way; a farther day is ignored.
            Assert.Equal(5, DateTimeUtil.ChangeDateTimeFromAngleDayOfWeek(monday, 60).Day);
            Assert.Equal(3, DateTimeUtil.ChangeDateTimeFromAngleDayOfWeek(monday, 340).Day);
            Assert.Equal(4, DateTimeUtil.ChangeDateTimeFromAngleDayOfWeek(monday, 160).Day);
            // The month dial keeps the day within the new month.
            Assert.Equal(new Date(2024, 4, 30), DateTimeUtil.ChangeDateTimeFromAngleMonth(new Date(2024, 3, 31), 95));
        }

        [Fact]
        public void TimeSandboxHourDialReadsThirteenToTwentyFourOnceTheClockPassesNoonIn24HourMode()
        {
            // The object stays inactive while it is wired. The clock is read from the same object
            // the manager was added to.
            var sandbox = new GameObject("time sandbox");
            sandbox.SetActive(false);
            var manager = sandbox.AddComponent<TimeSandboxManager>();
            var clock = sandbox.GetComponent<TimeMgrWithEvent>();
            var dial = new GameObject("hour dial", typeof(RectTransform)).AddComponent<TimeDigitMapper>();
            Serialized(Serialized(Serialized(manager, "hourMapper", dial), "btn12_24", new GameObject("12/24").AddComponent<Switch12_24>()), "clock", clock);
            // The private LinkAllQuadrants connects the dials to the clock once the fields are
            // set.
            manager.GetType().GetMethod("LinkAllQuadrants", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, null);
            // Going from 9:00 to 14:00 passes noon, so the hour dial must relabel, with 13 among
            // its labels.
            clock.SetTime(new Date(2024, 3, 4, 9, 0, 0));
            clock.SetTime(new Date(2024, 3, 4, 14, 0, 0));
            Assert.Contains("13", dial.GetComponentsInChildren<Text>().Select(label => label.text));
        }

        [Fact]
        public void MinerValueAddedWhileTheCartMovesIsPlayedFromWhereThatMoveEnds()
        {
            // The cart stays inactive while the lever and miner fields are written, and is
            // activated only after that.
            var cart = new GameObject("cart");
            cart.SetActive(false);
            var lever = cart.AddComponent<TalreLin.School.Core.Tools.Levier.Levier>();
            Serialized(Serialized(Serialized(lever, "m_Tch", cart.AddComponent<Touchable>()), "m_Levier", cart.AddComponent<SpriteRenderer>()), "m_RootLevier", new GameObject("lever"));
            var miner = cart.AddComponent<Miner>();
            Serialized(Serialized(Serialized(Serialized(miner, "m_Levier", lever), "m_Root", new GameObject("body")), "m_TextM", cart.AddComponent<TextMesh>()), "m_VlbSpot", cart.AddComponent<ValuableSpot>());
            cart.SetActive(true);
            var value = new GameObject("value");
            // The value prefab is kept inactive, with its text and its "-" and "+" objects.
            value.SetActive(false);
            var prefab = Serialized(Serialized(Serialized(value.AddComponent<SequenceValue>(), "m_TextMesh", value.AddComponent<TextMesh>()), "m_Moins", new GameObject("-")), "m_Plus", new GameObject("+"));
            var line = new GameObject("line").AddComponent<MinerLine>();
            // The sequencer is made through a DiContainer so its injected members are filled.
            var sequencer = new DiContainer().InstantiateComponent<MinerSequencer>(new GameObject("sequencer"));
            Serialized(Serialized(Serialized(Serialized(Serialized(sequencer, "m_Miner", miner), "m_Line", line), "m_SqValuePrefab", prefab), "m_RootSqV", new GameObject("values")), "m_BTStart", new GameObject("start"));
            // One frame lets the components start before the first value is added.
            Player.Frame();

            // +3 from index 0; +2 comes while the cart is past index 1 on its way to 3.
            sequencer.AddValue(3);
            // Waits at most 120 frames for the cart to pass one unit beyond index 1.
            for (int frame = 0; frame < 120 && cart.transform.localPosition.x < line.GetPos(1).x + 1f; frame++) Player.Frame();
            sequencer.AddValue(2);
            Player.RunFrames(300);
            // The cart must end at index 5: the +2 is played on from 3, where the first move ends,
            // not from where the cart was when it arrived.
            Assert.Equal(5, line.GetIdx(cart.transform.localPosition));
        }

        [Fact]
        public void ASliceReportsEachStepForOneFrameAndItsRightPoint()
        {
            var rod = new GameObject("rod").AddComponent<Sliceable>();
            // The slice runs from (4,0,0) to the origin on a Sliceable rod.
            var slice = new Slice(rod, new Vector3(4, 0, 0), Vector3.zero);
            slice.Begin(true);
            Assert.True(slice.JustBegun && slice.GoodSlice);
            // An Update clears JustBegun, and CutSlice then sets JustCut.
            slice.Update();
            slice.CutSlice(0.1f);
            Assert.Equal((true, false, true), (slice.Begun, slice.JustBegun, slice.JustCut));
            // The next Update clears JustCut, and End sets JustEnded.
            slice.Update();
            slice.End();
            Assert.Equal((false, true), (slice.JustCut, slice.JustEnded));
            // The expected middle point is (0.5,0,0), not the halfway point (2,0,0) of the two
            // ends.
            Assert.Equal(new Vector3(0.5f, 0, 0), slice.GetMiddlePoint());
            // The right point is the one on the far side of the middle point in the rod's space.
            Assert.Equal(new Vector3(4, 0, 0), slice.GetRightPoint());
            // Mirroring the rod in x makes the origin the far side, so the right point flips.
            rod.transform.localScale = new Vector3(-1, 1, 1);
            Assert.Equal(Vector3.zero, slice.GetRightPoint());
        }

        /// <summary>A sequence card whose pulse has run the given frames.</summary>
        static TalreLin.School.Activities.Sequence_Quiz.TransformPulsion PulsingCard(int frames)
        {
            // One frame runs before Pulse so the component has started; the pulse then runs for
            // the given frames.
            var card = new GameObject("card").AddComponent<TalreLin.School.Activities.Sequence_Quiz.TransformPulsion>();
            UnityEngine.StandIn.Player.Frame();
            card.Pulse(true);
            UnityEngine.StandIn.Player.RunFrames(frames);
            return card;
        }

        [Fact]
        public void APulseTurnedOffAndOnAgainWithinACycleRunsOneChain()
        {
            var card = PulsingCard(5);
            card.Pulse(false);
            card.Pulse(true);
            UnityEngine.StandIn.Player.RunFrames(200);
            // After an off and on within a cycle, the private actionManager must hold one action,
            // not two chains.
            var actions = (ActionMgr)typeof(TalreLin.School.Activities.Sequence_Quiz.TransformPulsion).GetField("actionManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(card);
            Assert.Equal(1, actions.GetNbAction());
        }

        [Fact]
        public void ASequenceCardOfUpToThreeDigitsHasTheSameBacking()
        {
            var back = new GameObject("back").AddComponent<SpriteRenderer>();
            var card = Serialized(new GameObject("card").AddComponent<TalreLin.School.Activities.Sequence_Quiz.TriDsp>(), "m_SpriteRnd", back);
            // For two digits the backing's x scale is 0.75.
            card.ChangeSizeForBigDigit(2);
            Assert.Equal(0.75f, back.transform.localScale.x, 3);
        }

        [Fact]
        public void APulseStillOnGoesOnAfterTheObjectIsDisabledAndEnabledAgain()
        {
            // Disabling and re-enabling the object mid-pulse must not stop it: the scale still
            // changes between two frames.
            var card = PulsingCard(100);
            card.gameObject.SetActive(false);
            card.gameObject.SetActive(true);
            UnityEngine.StandIn.Player.RunFrames(10);
            var scale = card.transform.localScale;
            UnityEngine.StandIn.Player.Frame();
            Assert.NotEqual(scale, card.transform.localScale);
        }

        [Fact]
        public void APulseCutOffByADisableLeavesTheObjectAtItsOwnScale()
        {
            var card = PulsingCard(20);
            // The pulse is turned off before the disable, so after 100 frames the scale has
            // returned to one.
            card.Pulse(false);
            card.gameObject.SetActive(false);
            card.gameObject.SetActive(true);
            UnityEngine.StandIn.Player.RunFrames(100);
            Assert.Equal(Vector3.one, card.transform.localScale);
        }
    }

    /// <summary>015 Activities under the app's project context as the host installs it.</summary>
    public class ActivitiesHostTests : HostTest
    {
        [Fact]
        public void AValuableAskedByItsAliasIsTheShippedPrefabAndShowsTheCardsValue()
        {
            // As NbrLineCQuiz deals a card: the valuable named in its config fills the card's container.
            var valuables = app.Resolve<ValueableBk>();
            Assert.IsType<ValuableNums>(valuables.GetVlb("Vlb_Nums"));
            // The container is made through app so its injected members are filled. Its
            // BoxCollider is set before the prefab is created.
            var card = app.InstantiateComponent<ValuableContainer>(new GameObject("card"));
            card.m_BxCld = card.gameObject.AddComponent<BoxCollider>();
            // The element named "nums" is the prefab that the container instantiates as its
            // valuable.
            card.SetToCreatePrefab(valuables.GetElement("nums"));
            card.SetValue(7);
            // The value set on the container reaches the created valuable, which must be a
            // ValuableNums.
            Assert.Equal(7f, card.Vlb.Value);
            Assert.IsType<ValuableNums>(card.Vlb);
        }
    }

    /// <summary>015 activities N to Z launched from a hub card, each with a config row given as its scene's default.</summary>
    public class ActivitiesNZFromHubTests : HubActivityTest
    {
        /// <summary>Launches the activity from a card of the first session; its scene is built by <paramref name="build"/>.</summary>
        T Launch<T>(string scene, string name, ActivityToolType tool, Func<Transform, T> build) where T : Component
        {
            // activity is filled only when the registered scene builds, after StartHub and
            // LaunchAgain; Until waits for it.
            T activity = null;
            RegisterScene(scene, context =>
            {
                // The camera is tagged MainCamera so that Camera.main finds it.
                Child(context.transform, "Main Camera", typeof(Camera)).tag = "MainCamera";
                activity = build(context.transform);
                // The scene's home button goes back to the hub.
                var home = Make<SceneContextMonoLoader>(context.transform, "Home", h => Serialized(h, "settings", new SceneContextMonoLoader.Settings
                    { sceneToLoad = new SceneField("ScHubProgression"), parameters = new LoadSceneParameters(LoadSceneMode.Single), relationship = LoadSceneRelationship.Sibling }));
                // Searching with true also finds inactive star bars; scenes without one skip the
                // marks and the binding.
                var starBar = activity.GetComponentInChildren<ActivityQuizStarBarView>(true);
                // The star bar's three marks (at a quarter, half and three quarters).
                if (starBar) Serialized(starBar, "m_MarkSpot", new[] { 1, 2, 3 }.Select(i => Child(starBar.transform, "Mark" + i).gameObject).ToList());
                // The scene's error tint, bound by the scene for the quizzes.
                var error = Make<TalreLin.School.Core.Menus.ErrorFeedback.ErrorNotifier>(context.transform, "Error");
                // Binds the star bar, the home loader and the error notifier into the scene
                // container for the activity.
                SceneContext.ExtraBindingsInstallMethod = c => { if (starBar) c.BindInstance(starBar); c.BindInstance(home); c.BindInstance(error); };
                // Appends the numerical-input installer to the scene's installers so the keypad's
                // bindings exist.
                context.Installers = context.Installers.Append(Child(context.transform, "Input", typeof(NumericalInputInstaller)).GetComponent<NumericalInputInstaller>()).ToArray();
            });
            // Starts the hub with "scene:name" before launching the card.
            StartHub($"{scene}:{name}");
            LaunchAgain(name, tool);
            Until(() => activity);
            return activity;
        }

        /// <summary>The hub that is loaded launches the activity from its card in the first session.</summary>
        void LaunchAgain(string name, ActivityToolType tool)
        {
            // The card belongs to the first session of the profile's curriculum, which the launch
            // reads.
            var card = new ActivityInfo(name, "1", ActivityAdvancementType.Basic, tool, ActivityTrackingMode.Enabled) { Session = Profile<ICurriculum>().Chapters[0].Themes[0].Sessions[0] };
            // The hub's ActivityViewManager loads the activity's scene from the card, as the
            // started-session list would.
            UnityEngine.Object.FindObjectOfType<ActivityViewManager>().LaunchActivity(card, StatusInfo.FromPath.StartedSessionList);
        }

        /// <summary>The activity's controller as its scene holds it, its config row as the scene's default.</summary>
        static T Activity<T>(Transform scene, string name, string config, Action<T> set, ActivityType type = ActivityType.Quiz) where T : Component => Make<T>(scene, name, a =>
        {
            // Sets the name, a default config built from the given CSV text, and the activity
            // type. For quizzes the end animation is turned off.
            Serialized(Serialized(Serialized(a, "activityName", name), "m_DefaultConfig", new TextAsset(config)), "activityType", type);
            // The end popup's art and clip are the profile scene's; the result is the saved stars.
            if (type == ActivityType.Quiz) Serialized(a, "quizEndAnimationEnabled", false);
            set(a);
        });

        /// <summary>The scene's keypad (whole numbers), registered with the scene's multiplexer, hidden until asked for.</summary>
        static NumericalInputKeyController Keypad(Transform scene)
        {
            // The keypad object carries the key controller and the whole-number text input, and
            // writes to the Screen text.
            var keypad = Child(scene, "Keypad", typeof(RectTransform), typeof(NumericalInputKeyController), typeof(NumericalTextInputUInt)).GetComponent<NumericalTextInputUInt>();
            Serialized(Serialized(keypad, "KeyController", keypad.GetComponent<NumericalInputKeyController>()), "screenText", Child(scene, "Screen", typeof(Text)).GetComponent<Text>());
            // Values above 999 are capped. The keypad stays hidden until the quiz shows it.
            Serialized(Serialized(keypad, "maxValue", 999u), "invisibleOnStart", true);
            return keypad.GetComponent<NumericalInputKeyController>();
        }

        /// <summary>
        /// Presses each digit of value in turn (302 gives 3, 0, 2), then enter, then runs three
        /// frames.
        /// </summary>
        static void Type(NumericalInputKeyController keys, int value)
        {
            foreach (var digit in value.ToString()) keys.NumberKeyDown(digit - '0');
            keys.EnterKeyDown();
            UnityEngine.StandIn.Player.RunFrames(3);
        }

        /// <summary>A click of the mouse: pressed for one frame, then released.</summary>
        static void Click()
        {
            // The press and the release each get their own frame, so the input is seen as a click.
            Mouse.Press();
            UnityEngine.StandIn.Player.Frame();
            Mouse.Release();
            UnityEngine.StandIn.Player.Frame();
        }

        /// <summary>The end animation as the scene holds it: one animator.</summary>
        static FeedbackPlayer EndAnimation(Transform owner)
        {
            // The end prefab holds one Animator. One start sound and one start effect clip are
            // made through AudioClip's non-public constructor.
            var anims = Child(owner, "Anims");
            Child(anims, "Anim", typeof(Animator));
            return Make<FeedbackPlayer>(owner, "End", f => Serialized(Serialized(Serialized(f, "localizedSettings", new FeedbackPlayer.Settings { endAnimsPrefab = anims.gameObject }),
                "animationStartSound", new List<AudioClip> { Activator.CreateInstance(typeof(AudioClip), true) as AudioClip }), "animationStartFx", new List<AudioClip> { Activator.CreateInstance(typeof(AudioClip), true) as AudioClip }));
        }

        Rounding_Quiz LaunchRounding(string config, out NumericalInputKeyController keypad)
        {
            // keys is filled inside the scene builder; an out parameter can't be captured in a
            // lambda, so it is copied out after Launch.
            NumericalInputKeyController keys = null;
            var quiz = Launch("ScRounding", "Rounding_Quiz", ActivityToolType.Quiz, scene =>
            {
                keys = Keypad(scene);
                // The prefab root is inactive, so the sign, number and filler views inside it stay
                // templates.
                var prefabs = Child(null, "Prefabs");
                prefabs.gameObject.SetActive(false);
                var settings = ScriptableObject.CreateInstance<EquationViewSettings>();
                foreach (var sign in new[] { "signPlusPrefab", "signMinusPrefab", "signMultiplicationPrefab", "signDivisionPrefab", "signEqualPrefab" })
                    Serialized(settings, sign, Child(prefabs, sign).gameObject);
                Serialized(Serialized(settings, "numberViewPrefab", Make<NumberView>(prefabs, "Number")), "numberViewFillerPrefab", Make<NumberViewFiller>(prefabs, "Blank"));
                // Each template turns on one flag: template A puts the blank on the right, B and C
                // on the left.
                EquationViewTemplate Template(string side) => Serialized(ScriptableObject.CreateInstance<EquationViewTemplate>(), side, true);
                return Activity<Rounding_Quiz>(scene, "Rounding_Quiz", config, q =>
                {
                    Serialized(q, "equationViewBuilder", Make<EquationViewBuilder>(q.transform, "Equation", b => Serialized(b, "equationViewSettings", settings)));
                    Serialized(Serialized(Serialized(q, "equationViewTemplateA", Template("fillerOnRight")), "equationViewTemplateB", Template("fillerOnLeft")), "equationViewTemplateC", Template("fillerOnLeft"));
                    Serialized(q, "endAnim", EndAnimation(q.transform));
                });
            });
            keypad = keys;
            return quiz;
        }

        [Fact]
        public void RoundingTakes302For300AndFinishesATwoBlankSumCountingAWrongBlank()
        {
            // The first row is 300 to the tens and the second is 34+27 to the tens.
            var quiz = LaunchRounding("Expression;RoundTo\n300;10\n34+27;10", out var keys);
            Until(() => quiz.currentFiller);

            // 302 is 300 to the tens.
            Type(keys, 302);
            // The second question is ready once its equation shows two blanks.
            Until(() => quiz.GetComponentInChildren<EquationViewBuilder>().GetComponentsInChildren<NumberViewFiller>().Length == 2);
            Until(() => quiz.currentFiller && keys.GetComponent<NumericalTextInputUInt>().Visible);
            // 34 to the tens is 30, not 40: an error; then both blanks of the sum, one after the other.
            Type(keys, 40);
            // 40 is wrong for 34; the error count is recorded for question index 1.
            Assert.Equal(new[] { 0, 1 }, quiz.GetState().errors);
            // The keypad keeps the wrong value: the child clears it and types again.
            keys.DeleteKeyDown();
            // The first 30 fills the blank for 34 and the second fills the blank for 27.
            Type(keys, 30);
            Type(keys, 30);
            var status = Profile<StatusManager>();
            Until(() => status.GetActivityStars("Rounding_Quiz_Default") > 0);
            // Two stars with one error.
            Assert.Equal(2, status.GetActivityStars("Rounding_Quiz_Default"));
        }

        [Fact]
        public void SushiBlitzCountsAWrongTotalThenPassesItsStepsOnTheRightOnes()
        {
            NumericalInputKeyController keys = null;
            // The sushi prefab has one displayer, listed as the only available type.
            var quiz = Launch("ScSushiBlitz", "SushiBlitz_Quiz", ActivityToolType.Quiz, scene =>
            {
                keys = Keypad(scene);
                var prefabs = Child(null, "Prefabs");
                prefabs.gameObject.SetActive(false);
                // The sushi's prefab: its grid and the one drawing that the grid may take.
                var sushi = Make<Sushi>(prefabs, "Sushi");
                var drawing = Make<SushiDisplayer>(sushi.transform, "Drawing");
                Make<SushiDisplayerManager>(sushi.transform, "Displayers", m => Serialized(Serialized(Serialized(Serialized(m, "sushi", sushi),
                    "displayers", new List<SushiDisplayer> { drawing }), "m_Displayer", drawing), "availablesTypes", new List<SushiDisplayerType> { drawing.DisplayerType }));
                // The first row's grids are 2*3 and 1*4, a total of 10; the second row is 3*2, a
                // total of 6.
                return Activity<SushiBlitz_Quiz>(scene, "SushiBlitz_Quiz", "Representation;Value;TimeDisplay\nMULT;2*3|1*4;0.5\nMULT;3*2;0.5",
                    q => Serialized(Serialized(q, "sushiPrefab", sushi), "animEnd", EndAnimation(q.transform)));
            });
            var input = keys.GetComponent<NumericalTextInputUInt>();
            // The grids show once the child clicks the counter away; the keypad opens when the curtain has closed on them.
            void Answer(int total)
            {
                // Clicks once per Until check until the keypad shows.
                Until(() => { Click(); return input.Visible; });
                // The keypad keeps a wrong total: the child clears it first.
                while (input.Value > 0) keys.DeleteKeyDown();
                Type(keys, total);
            }

            // 2*3 and 1*4 are 10: 9 is an error, and the same grids come again.
            Answer(9);
            // The wrong total is recorded before the same grids are asked again.
            Until(() => quiz.GetState().errors.Sum() == 1);
            Answer(10);
            Answer(6);
            var status = Profile<StatusManager>();
            Until(() => status.GetActivityStars("SushiBlitz_Quiz_Default") > 0);
            // One error on the first question and none on the second give two stars.
            Assert.Equal(new[] { 1, 0 }, quiz.GetState().errors);
            Assert.Equal(2, status.GetActivityStars("SushiBlitz_Quiz_Default"));
        }

        [Fact]
        public void NumberLineCardDroppedOffItsValueIsAnErrorAndOnItPassesTheStep()
        {
            NbrLineC line = null;
            var quiz = Launch("ScNumberLineC", "NumberLineC_Quiz", ActivityToolType.Quiz, scene =>
            {
                // The camera at z = -10 sees the line, so WorldToScreenPoint gives usable mouse
                // positions.
                scene.Find("Main Camera").position = new Vector3(0, 0, -10);
                var prefabs = Child(null, "Prefabs");
                prefabs.gameObject.SetActive(false);
                // The card's prefab: the collider that the child touches holds the valuable it shows.
                var card = Child(prefabs, "Card", typeof(BoxCollider), typeof(Touchable), typeof(ValuableContainer), typeof(CardNbrLine)).GetComponent<CardNbrLine>();
                (card.m_Tch, card.m_BxCol, card.m_VlbCtn) = (card.GetComponent<Touchable>(), card.GetComponent<BoxCollider>(), card.GetComponent<ValuableContainer>());
                card.m_VlbCtn.m_BxCld = card.m_BxCol;
                Fill(card.m_VlbCtn, card.transform);
                Fill(card, card.transform);
                LineRenderer Segment(Transform owner, string name)
                {
                    var segment = Child(owner, name, typeof(LineRenderer)).GetComponent<LineRenderer>();
                    segment.positionCount = 2;
                    return segment;
                }
                // The line, a hundred units high on the screen's left, and the cards' flat area on its right.
                line = Make<NbrLineC>(scene, "Line", l =>
                {
                    // With scale 0.1 at (-5,-5), a line value v sits at world y = -5 + 0.1v.
                    l.transform.localPosition = new Vector3(-5, -5, 0);
                    l.transform.localScale = Vector3.one * 0.1f;
                    Serialized(l, "m_LineBody", Segment(l.transform, "Body"));
                });
                // The cards' area is 4 by 4, centred at x = 4.
                var area = Child(scene, "Area", typeof(BoxCollider)).GetComponent<BoxCollider>();
                (area.transform.localPosition, area.size) = (new Vector3(4, 0, 0), new Vector3(4, 4, 0.1f));
                // Both rows ask for one number in the range 1 to 10, shown as nums, in mode 2.
                return Activity<NbrLineCQuiz>(scene, "NumberLineC_Quiz", "RangeMin;RangeMax;NbrMin;NbrMax;LRep;Mode\n1;10;1;1;nums;2\n1;10;1;1;nums;2", q =>
                    Serialized(Serialized(Serialized(Serialized(Serialized(Serialized(q, "m_NbrLine", line), "m_CdLinePrefab", card), "m_BxCol", area),
                        "linkTargetTransform", Child(line.transform, "Link")), "linkLine", Segment(q.transform, "Link")), "m_StarPrefab", Child(prefabs, "Star", typeof(MeshRenderer)).gameObject));
            });
            // The card to play is the one whose collider field is set; a dropped card or a
            // template may lack it.
            CardNbrLine Card() => UnityEngine.Object.FindObjectsOfType<CardNbrLine>().SingleOrDefault(c => c.m_BxCol);
            // The child takes the card and lets it go beside the line's value (its drag brings it there).
            void Drop(int value)
            {
                var card = Card();
                // The mouse is pressed over the card, then the card and the mouse move to the line
                // at the value, then the mouse is released. Sixty frames let the check finish.
                Input.mousePosition = Camera.main.WorldToScreenPoint(card.transform.position);
                Mouse.Press();
                UnityEngine.StandIn.Player.Frame();
                card.transform.position = line.transform.TransformPoint(new Vector3(0, value, 0));
                Input.mousePosition = Camera.main.WorldToScreenPoint(card.transform.position);
                UnityEngine.StandIn.Player.Frame();
                Mouse.Release();
                UnityEngine.StandIn.Player.RunFrames(60);
            }

            Until(() => Card());
            // Dropping at 9 when the card is 10, or at 10 otherwise, always gives a wrong spot on
            // the line.
            Drop(Card().IntValue == 10 ? 9 : 10);
            Until(() => quiz.GetState().errors.Sum() == 1);
            Drop(Card().IntValue);
            // The second card comes after the step index moves to 1.
            Until(() => quiz.GetState().index == 1 && Card());
            Drop(Card().IntValue);
            var status = Profile<StatusManager>();
            Until(() => status.GetActivityStars("NumberLineC_Quiz_Default") > 0);
            Assert.Equal(new[] { 1, 0 }, quiz.GetState().errors);
            Assert.Equal(2, status.GetActivityStars("NumberLineC_Quiz_Default"));
        }

        [Fact]
        public void StatSheetsTheChildAddsAreThereAfterLeavingAndComingBack()
        {
            StatSaveViewMgr sheets = null;
            var sandbox = Launch("ScStatSandbox", "StatSandbox", ActivityToolType.Sandbox, scene =>
            {
                // The scene's achievements (none for this sandbox), their menu two levels down the canvas with its toggle, and their adapters.
                var prefabs = Child(null, "Prefabs");
                prefabs.gameObject.SetActive(false);
                // The achievement view prefab sits under the inactive prefab root.
                var settings = Serialized(new AchievementViewSettings(), "achievementViewPrefab", Make<AchievementView>(prefabs, "Achievement"));
                var menu = Make<AchievementMenuView>(Child(Child(scene, "Canvas"), "Answers"), "Menu", m =>
                {
                    var toggle = Child(m.transform, "Toggle", typeof(Button));
                    Serialized(Serialized(Serialized(m, "toggle", toggle.GetComponent<Button>()), "toggleText", Child(toggle, "Text", typeof(Text)).GetComponent<Text>()), "settings", settings);
                });
                var viewer = Make<AchievementViewer>(scene, "Viewer");
                // The menu and viewer are bound early, before the achievement installers run.
                SceneContext.ExtraBindingsEarlyInstallMethod = c => { c.BindInstance(menu); c.BindInstance(viewer); };
                // The achievement lists are empty, because this sandbox has none.
                var achievements = Make<AchievementManagerMonoInstaller>(scene, "Achievements", i => (i.Achievements, i.AchievementResources) = (new(), new()));
                scene.GetComponent<SceneContext>().Installers = new MonoInstaller[] { achievements,
                    Make<AchievementViewManagerMonoInstaller>(scene, "AchievementViews", i => Serialized(i, "settings", settings)), Make<AchievementAdapterInstaller>(scene, "Adapter") };
                // The sheets' page: its grid, the data it saves, and the panels and views that a sheet opens.
                var data = Make<StatSaveMgr>(scene, "Data");
                var views = Make<StatViewSelector>(scene, "Views", v =>
                {
                    var scroll = v.gameObject.AddComponent<ScrollRect>();
                    scroll.content = Child(v.transform, "Content", typeof(RectTransform)) as RectTransform;
                    Child(scroll.content, "Bars", typeof(CanvasGroup));
                    Serialized(v, "buttons", new[] { Child(v.transform, "BarsButton", typeof(Image), typeof(EventTrigger)).GetComponent<Image>() });
                    Serialized(Serialized(v, "buttonOffSprites", new Sprite[1]), "buttonOnSprites", new Sprite[1]);
                });
                var panels = Make<StatPanelSelector>(scene, "Panels", p => Serialized(p, "selector", views));
                // The sheet manager saves through data and opens sheets through panels, and builds
                // its buttons in Grid.
                sheets = Make<StatSaveViewMgr>(scene, "Sheets", m => Serialized(Serialized(Serialized(m, "data", data), "panelSelector", panels),
                    "gridLayout", Child(m.transform, "Grid", typeof(RectTransform), typeof(GridLayoutGroup)).GetComponent<GridLayoutGroup>()));
                // The sandbox's config is a single row with ControlTool false.
                return Activity<StatSbx>(scene, "StatSandbox", "ControlTool\nfalse", s => { }, ActivityType.Sandbox);
            });
            // The grid's AddNew button shows once the sheets are built; clicking it adds a
            // snapshot.
            Until(() => sheets.transform.Find("Grid/AddNew"));
            sheets.transform.Find("Grid/AddNew").GetComponent<Button>().onClick.Invoke();
            UnityEngine.StandIn.Player.Frame();

            // The child goes home to the hub and comes back.
            sandbox.transform.parent.Find("Home").GetComponent<SceneContextMonoLoader>().Load();
            // Waits until the activity is destroyed and the hub's view manager exists again.
            Until(() => !sandbox && UnityEngine.Object.FindObjectOfType<ActivityViewManager>());
            // The hub's manager (not played here) closes the activity on its return.
            Profile<StatusManager>().Status.CloseActivity();
            var first = sheets;
            LaunchAgain("StatSandbox", ActivityToolType.Sandbox);
            // A new sheet manager must appear in the relaunched scene.
            Until(() => sheets != first && sheets && sheets.transform.Find("Grid/AddNew"));
            // The added sheet is back as SnapShot0, in front of AddNew.
            Assert.Equal(new[] { "SnapShot0", "AddNew" }, sheets.transform.Find("Grid").Cast<Transform>().Select(t => t.name));
        }

        [Fact]
        public void RoundingAsksAgainForABlankValidatedEmpty()
        {
            // A single row: 347 to the tens.
            var quiz = LaunchRounding("Expression;RoundTo\n347;10", out var keys);
            Until(() => quiz.currentFiller && keys.GetComponent<NumericalTextInputUInt>().Visible);

            // The child presses enter before typing anything; the keypad comes back and takes the answer.
            keys.EnterKeyDown();
            UnityEngine.StandIn.Player.RunFrames(3);
            Type(keys, 350);
            var status = Profile<StatusManager>();
            Until(() => status.GetActivityStars("Rounding_Quiz_Default") > 0);
        }
    }
}
