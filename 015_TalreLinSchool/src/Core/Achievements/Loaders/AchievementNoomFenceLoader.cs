/*
 * Creates a NoomFence achievement from a resource code in the form given by the syntax message.
 * The match fixes the thumbnail type, the expression and an optional display type. The expression
 * is stored as written and is also reduced to the integer Result, either by solving it for x or by
 * evaluating it directly.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using TalreLin.School.Core.Achievements.Components;
using TalreLin.School.Core.Utilities;
using Humanizer;
using UnityEngine;
using VALROVIA.Achievements;
using valrovia.Expressions;

namespace TalreLin.School.Core.Achievements.Loaders
{
    public class AchievementNoomFenceLoader : IAchievementLoader
    {
        /// <summary>
        /// Doubled braces are literal braces in string.Format, and {1} receives
        /// DisplayTypeUtility.List.
        /// </summary>
        private const string message = "{0} is invalid, correct syntax is NoomFence_Type_TargetExpression_[DisplayType] where Type={{Audio,Text}}, expression contains no variables and optional DisplayType={{{1}}}";
        /// <summary>
        /// The pattern is anchored only at the end. The expression class allows digits, x, the four
        /// operators, '=', parentheses and ','.
        /// </summary>
        static readonly string pattern = @"(?<name>noomfence)_(?<type>(audio|text))_(?<expression>([\d+,x,+,\-,/,*,=,(,)])+)(_(?<displaytype>(" + DisplayTypeUtility.Pattern + ")))?$";

        public bool Supports(string achievementResource)
        {
            return achievementResource.StartsWith("noomfence", true, CultureInfo.InvariantCulture);
        }

        public IAchievement Load(string resource)
        {
            var match = Regex.Match(resource, pattern, RegexOptions.IgnoreCase);

            // A code that does not match fails before any Achievement instance is created.
            if (!match.Success)
            {
                throw new FormatException(string.Format(message, resource, DisplayTypeUtility.List));
            }

            var achievement = ScriptableObject.CreateInstance<Achievement>();

            try
            {
                var noomFence = achievement.AddComponent<AchievementNoomFence>();
                achievement.name = resource;
                //In order to show audio type thumbnails
                achievement.ThumbnailType = string.Equals(match.Groups["type"].Value, "audio", StringComparison.OrdinalIgnoreCase) ? AchievementThumbnailType.Audio : AchievementThumbnailType.Text;

                string expressionString = match.Groups["expression"].Value;

                // The x test runs on a lowercased copy, so an upper-case X also goes to
                // SolveEquation; either result is cast to int.
                noomFence.Result = expressionString.ToLower().Contains('x') ? (int)EquationQuizUtility.SolveEquation(expressionString) : (int)new Expression(expressionString).Evaluate();
                noomFence.Expression = expressionString;
                // Without a display-type suffix, DisplayType keeps the component's default.
                if (match.Groups["displaytype"].Success)
                {
                    noomFence.DisplayType = (DisplayTypeEnum)Enum.Parse(typeof(DisplayTypeEnum), match.Groups["displaytype"].Value, true);
                }

            }
            catch (Exception)
            {
                // Any parsing or evaluation error is reported with the same syntax message, and
                // the original exception is not attached.
                throw new FormatException(string.Format(message, resource, DisplayTypeUtility.List));
            }

            return achievement;
        }
    }
}
