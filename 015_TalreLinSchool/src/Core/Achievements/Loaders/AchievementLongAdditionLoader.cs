/*
 * Builds a long addition or subtraction achievement from a resource code such as the one in the
 * comment below. The regex supplies the thumbnail type, the two operands and the operator. These
 * fill a LongAdditionState that becomes the target of an AchievementLongAddition component, and
 * the description is rebuilt from them.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using TalreLin.School.Core.Achievements.Components;
using TalreLin.School.Activities.LongAddition_Sandbox.Scripts;
using UnityEngine;
using VALROVIA.Achievements;

namespace TalreLin.School.Core.Achievements.Loaders
{
    public class AchievementLongAdditionLoader : IAchievementLoader
    {
        /// <summary>
        /// Operands allow digits only, so negative or decimal values cannot match; the match is not
        /// anchored and may start anywhere in the resource.
        /// </summary>
        const string pattern = @"LongAddition_(?<type>(audio|text))_(?<left>\d+)(?<operand>[+\-])(?<right>\d+)";
        const string message = "{0} is invalid, syntax is LongAddition_Type_NUMBER( + or - )NUMBER where Type=(Audio or Text)";

        public bool Supports(string achievementResource)
        {
            // The prefix test ignores case, so both longaddition_ and LONGADDITION_ codes are
            // accepted.
            return achievementResource
                .ToLower()
                .StartsWith("LongAddition", true, CultureInfo.InvariantCulture);
        }

        public IAchievement Load(string resource)
        {

            Achievement achievement = null;
            try
            {
                //LongAddition_audio_51+69
                var m = Regex.Match(resource, pattern,
                    RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
                if (!m.Success)
                {
                    throw new FormatException(String.Format(message, resource));
                }
                achievement = ScriptableObject.CreateInstance<Achievement>();
                achievement.name = resource;
                var longAddition = achievement.AddComponent<AchievementLongAddition>();
                LongAdditionState state = new LongAdditionState();
                // Example: for LongAddition_audio_51+69, isAddition is true, the values are 51 and
                // 69, the thumbnail is parsed case-insensitively from "audio", and the description
                // becomes "51 + 69".
                state.isAddition = m.Groups["operand"].Value.Contains("+");
                state.value1 = int.Parse(m.Groups["left"].Value);
                state.value2 = int.Parse(m.Groups["right"].Value);
                longAddition.Target = state;
                achievement.ThumbnailType =
                    (AchievementThumbnailType) Enum.Parse(typeof(AchievementThumbnailType), m.Groups["type"].Value, true);
                achievement.Description = state.value1 + (state.isAddition ? " + " : " - ") + state.value2;
            }
            catch (Exception e)
            {
                // Every failure is rethrown as one FormatException with the syntax message and the
                // original exception. This includes the no-match exception above and an int.Parse
                // overflow on a very long operand.
                throw new FormatException(String.Format(message, resource), e);
            }
            return achievement;
        }
    }
}
