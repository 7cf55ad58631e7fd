/*
 * Runs the activity logic that needs no scene: slice-rod gradations, spoken equations, clock
 * ranges, photo-memory spans, and sushi-array achievements. Each test builds a config or helper,
 * calls it directly, and checks the result. The one exception reaches a quiz's private
 * GetAchievement through reflection. Times are passed in as fixed System.DateTime values, so no
 * result depends on the current clock.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TalreLin.School.Activities.SliceNumbers_Quiz.Quiz;
using TalreLin.School.Activities.SoundBlitz_Quiz;
using TalreLin.School.Activities.SushiArray_Quiz;
using TalreLin.School.Activities.SushiArray_Sandbox.Achievements;
using TalreLin.School.Activities.Time_MiniGame.DateTime;
using TalreLin.School.Activities.Time_MiniGame.PhotoMemory;
using UnityEngine;
using VALROVIA.Achievements;
using Xunit;

namespace School.Tests
{
    /// <summary>015 Activities Pancake to WordProblem: the parts of the activities that run without their scenes.</summary>
    public class ActivitiesDTests : EngineTest
    {
        [Fact]
        public void SliceRodGradationFollowsItsType()
        {
            // "3:4" is read as a ratio, 3 divided by 4, which gives 0.75. EachThree over 0 to 10
            // marks every multiple of three and then the end point: 0, 3, 6, 9, 10.
            var config = new SliceNumbersQuizConfig { GradationType = "EachThree", ValueExpression = "3:4" };
            Assert.Equal(0.75f, config.GetValueFromExpression());
            Assert.Equal(new[] { 0, 3, 6, 9, 10 }, config.GetGradation(0, 10));
            // Extremes keeps only the two ends of the range that is passed in, here 2 and 8.
            config.GradationType = "Extremes";
            Assert.Equal(new[] { 2, 8 }, config.GetGradation(2, 8));
            // The test expects a gradation type that the config does not know to mark nothing at
            // all.
            config.GradationType = "Spiral";
            Assert.Empty(config.GetGradation(0, 10));
        }

        [Fact]
        public void SoundBlitzSaysAnEquationWordByWordAndComputesIt()
        {
            // A multi-digit number stays one word ("42"), and the operator becomes its name
            // (PLUS).
            var words = SoundEclair_EquationUtil.TransformEquationToWords("3+4");
            Assert.Equal(new[] { "3", "PLUS", "4" }, words);
            Assert.Equal(new[] { "42" }, SoundEclair_EquationUtil.TransformEquationToWords("42"));
            // Adding EQUAL and the result lets the words be joined back, and EQUAL comes out as
            // "=".
            words.AddRange(new[] { "EQUAL", "7" });
            Assert.Equal("3+4=7", SoundEclair_EquationUtil.TransformWordsToEquation(words, 5));
            Assert.Equal(7, SoundEclair_EquationUtil.ComputeEquationResult("3+4"));
            Assert.Equal(5, SoundEclair_EquationUtil.ComputeEquationResult("9-4"));
            // The colon is the division sign here, as it is in the sushi-array and slice-rod
            // values.
            Assert.Equal("DIVIDED", SoundEclair_EquationUtil.GetOperatorName(":"));
        }

        [Fact]
        public void ClockTimeRangesMayRunOverMidnight()
        {
            // The range starts at 22:00 and ends at 06:00, so it crosses midnight. A time counts
            // when it falls after the start or before the end.
            var night = (start: new TimeSpan(22, 0, 0), end: new TimeSpan(6, 0, 0));
            // 23:30 falls after the start on the first day, and 02:00 on the next day falls before
            // the end. Both are inside the range.
            Assert.True(new System.DateTime(2024, 3, 1, 23, 30, 0).TimeBetween(night.start, night.end));
            Assert.True(new System.DateTime(2024, 3, 2, 2, 0, 0).TimeBetween(night.start, night.end));
            // Noon is after 06:00 and before 22:00, so it is outside the range.
            Assert.False(new System.DateTime(2024, 3, 2, 12, 0, 0).TimeBetween(night.start, night.end));
            // The expected 90 degrees for 03:00 matches 30 degrees per hour on a twelve-hour dial:
            // 3 × 30 = 90.
            Assert.Equal(90f, new System.DateTime(2024, 3, 2, 3, 0, 0).GetHourAngle(false));
        }

        [Fact]
        public void APhotoMemoryHappensInItsAcceptedSpansButNotInExcludedOnes()
        {
            // In these Vector3 times, x, y and z are hour, minute and second, and -1 leaves that
            // part free. The morning span is 8 to 11 o'clock at any minute.
            var morning = new DateTimeSpan { startTime = new Vector3(8, -1, -1), endTime = new Vector3(11, -1, -1) };
            // The excluded span covers the whole day, but its OnlyWeekEnd mask limits it to
            // weekends.
            var weekend = new DateTimeSpan { constraint = DateTimeUtil.DayMask.OnlyWeekEnd, startTime = new Vector3(0, 0, 0), endTime = new Vector3(23, 59, 59) };
            var memory = new PhotoMemory { acceptedIntervals = new List<DateTimeSpan> { morning }, excludedIntervals = new List<DateTimeSpan> { weekend } };

            Assert.True(memory.DateTimeAccepted(new System.DateTime(2024, 3, 4, 9, 30, 0)));   // Monday morning
            Assert.False(memory.DateTimeAccepted(new System.DateTime(2024, 3, 4, 15, 0, 0)));  // Monday afternoon
            // The time is inside the morning span, but the weekend exclusion removes it, so the
            // exclusion wins over the acceptance.
            Assert.False(memory.DateTimeAccepted(new System.DateTime(2024, 3, 2, 9, 30, 0)));  // Saturday morning
        }

        [Fact]
        public void ASpanWhoseEndLeavesTheHourFreeComparesTheMinutesAlone()
        {
            // The span starts at 8:15, and its end has a free hour and minute 45.
            var quarter = new DateTimeSpan { startTime = new Vector3(8, 15, -1), endTime = new Vector3(-1, 45, -1) };
            // Only the minutes are compared with the end: 30 ≤ 45 is inside, while 9:50 gives 50 >
            // 45 and falls outside.
            Assert.True(quarter.DateTimeInSpan(new System.DateTime(2024, 3, 4, 9, 30, 0)));
            Assert.False(quarter.DateTimeInSpan(new System.DateTime(2024, 3, 4, 9, 50, 0)));
        }

        [Fact]
        public void SushiArrayAchievementsAreLoadedFromTheirNames()
        {
            var loader = new AchievementSushiArrayLoader();
            // Supports accepts a lower-case name, so the prefix check ignores case.
            Assert.True(loader.Supports("sushiarray_text_3*4"));
            // The text after the mode part is kept as the expression. For a multiplication
            // expression the component added is AchievementArraySolveOperation, which is also an
            // AchievementSushiArray.
            var solve = (Achievement)loader.Load("SUSHIARRAY_TEXT_3*4+2");
            Assert.Equal("3*4+2", ((AchievementSushiArray)solve.GetComponent(typeof(AchievementArraySolveOperation))).Expression);
            // An expression with "/" yields the division achievement component instead.
            var division = (Achievement)loader.Load("SUSHIARRAY_AUDIO_12/3");
            Assert.NotNull(division.GetComponent(typeof(AchievementArraySolveDivision)));
            // An expression that ends on an operator cannot be parsed and throws FormatException.
            Assert.Throws<FormatException>(() => loader.Load("SUSHIARRAY_TEXT_3*"));
        }

        [Fact]
        public void ASushiArrayQuizValueWrittenWithAColonIsADivision()
        {
            var quiz = new GameObject("quiz").AddComponent<SushiArray_Quiz>();
            // GetAchievement is non-public, so it is reached by reflection and called on a live
            // quiz component with a fresh config.
            var achievement = (Achievement)typeof(SushiArray_Quiz).GetMethod("GetAchievement", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(quiz, new object[] { new SushiArrayQuizConfig { QuizValue = "12:3" } });
            // A quiz value written with ":" gives the same division component that "/" gives in an
            // achievement name.
            Assert.NotNull(achievement.GetComponent(typeof(AchievementArraySolveDivision)));
        }
    }
}
