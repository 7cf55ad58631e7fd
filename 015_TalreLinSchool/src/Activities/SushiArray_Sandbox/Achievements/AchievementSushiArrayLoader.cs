/*
 * Turns resource names of the form SUSHIARRAY_AUDIO or SUSHIARRAY_TEXT followed by an expression
 * into Achievement ScriptableObjects. The expression is either integers joined by '*', '+' or '-'
 * or a single integer, which adds a solve-operation component, or a single "a/b", which adds a
 * solve-division component. Names that do not fit the pattern throw FormatException.
 */
namespace TalreLin.School.Activities.SushiArray_Sandbox.Achievements
{
    using System;
    using System.Text.RegularExpressions;
    using VALROVIA.Achievements;

    /// <summary>
    /// The expression is on the format 3+4-5+6+3-10
    /// </summary>
    public class AchievementSushiArrayLoader : IAchievementLoader
    {
        /// <summary>
        /// Both expression forms are anchored to the end but not to the start:
        /// "SUSHIARRAY_TEXT_3*4" matches the operation group, "SUSHIARRAY_TEXT_3/4" matches the
        /// division group, and "SUSHIARRAY_TEXT_3:4" does not match.
        /// </summary>
        private static readonly string pattern = @"(?<name>SUSHIARRAY)_(?<type>(AUDIO|TEXT))_(?<expression>(?<genericoperation>((\d+[*+-])+(\d+)$)|(\d+$))|(?<divisions>(\d+\/\d+$)))";

        public bool Supports(string achievementResource)
        {
            // Only the prefix is checked, ignoring case, so a supported name can still fail in
            // Load.
            return achievementResource.StartsWith("SUSHIARRAY", true, null);
        }

        public IAchievement Load(string achievementResource)
        {
            // IgnoreCase lets lowercase names such as "sushiarray_text_5" match as well.
            Match expressionMatch = Regex.Match(achievementResource, pattern, RegexOptions.IgnoreCase);
            if (!expressionMatch.Success)
            {
                throw new FormatException(string.Format("{0} is invalid", achievementResource));
            }

            Achievement achievement = UnityEngine.ScriptableObject.CreateInstance<Achievement>();
            achievement.name = achievementResource;
            achievement.ThumbnailType = AchievementThumbnailType.Image;

            // The component receives the full matched expression, not only the text of the group
            // that chose it.
            string expression = expressionMatch.Groups["expression"].Value;
            AchievementSushiArray arrayComponent = null;
            if (expressionMatch.Groups["genericoperation"].Success)
            {
                arrayComponent = achievement.AddComponent<AchievementArraySolveOperation>();
            }
            else if (expressionMatch.Groups["divisions"].Success)
            {
                arrayComponent = achievement.AddComponent<AchievementArraySolveDivision>();
            }
            else
            {
                throw new FormatException(string.Format("{0} is invalid, no sushiArray achievement match", achievementResource));
            }

            arrayComponent.Expression = expression;

            return achievement;
        }
    }
}
