/*
 * Creates a place-value achievement from a resource code and stores a PlaceValueNumber target on
 * an AchievementPlaceValue component. The expression is evaluated once to choose the path. The
 * integer path gets its target by solving the expression, and the decimal path scales the value by
 * 1000. The thumbnail type, expression text and optional display type come from the match, and
 * equivalence is set to Equatable.
 */
using System;
using System.Text.RegularExpressions;
using TalreLin.School.Core.Achievements.Components;
using TalreLin.School.Core.Tools.PlaceValueCube.Model;
using TalreLin.School.Core.Utilities;
using Humanizer;
using UnityEngine;
using VALROVIA.Achievements;
using valrovia.Expressions;

namespace TalreLin.School.Core.Achievements.Loaders
{
    public class AchievementPlaceValueLoader : IAchievementLoader
    {
        const string message = "{0} is invalid, correct syntax is Placevalue_Type_TargetExpression_[DisplayType] where Type=(Audio,Text), TargetExpression can be an expression and DisplayTypeEnum={{{1}}}";
        /// <summary>
        /// The second alternative is the only one that allows '.', and it is tried only when the
        /// first cannot reach the end of the string. So the decimal group succeeds exactly when the
        /// expression contains a dot.
        /// </summary>
        static readonly string pattern = @"(?<name>placevalue)_(?<type>(Audio|Text))_(?<expression>" +
            @"(([\dx+\-/*=()])+)|" + @"(?<decimal>(([\dx+\-/*=().])+)))" + @"(_(?<displaytype>(" +
                (DisplayTypeUtility.Pattern) + "))" + ")?$";

        public bool Supports(string achievementResource)
        {
            // A null culture here means the current culture, with case ignored.
            return achievementResource.StartsWith("placevalue", true, null);
        }

        public IAchievement Load(string resource)
        {
            var match = Regex.Match(resource, pattern, RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                throw new FormatException(string.Format(message, resource, DisplayTypeUtility.List));
            }
            Achievement ach = ScriptableObject.CreateInstance<Achievement>();

            try
            {
                ach.name = resource;
                //In order to show audio type thumbnails
                ach.ThumbnailType = string.Equals(match.Groups["type"].Value, "audio", StringComparison.OrdinalIgnoreCase) ? AchievementThumbnailType.Audio : AchievementThumbnailType.Text;

                var placeValueAchiever = ach.AddComponent<AchievementPlaceValue>();
                string expressionString = match.Groups["expression"].Value;
                var value = new Expression(expressionString).Evaluate();
                // isDecimal also catches expressions without a dot whose evaluated value is a
                // double with a fractional part.
                bool isDecimal = value.GetType().Equals(typeof(double)) && (int)(double)value != (double)value;
                if ((match.Groups["decimal"].Success | isDecimal))
                {
                    // Decimal targets must lie between 0.001 and 10; the exception thrown here is
                    // replaced by the syntax message below.
                    if ((double)value > 10 || (double)value < 0.001f) { throw new FormatException(""); }
                    // Example: 2.5 becomes 2500 and 0.125 becomes 125. The multiplication is done
                    // in decimal, so the truncating int cast acts on decimal digits rather than on
                    // the binary approximation held in the double.
                    placeValueAchiever.Target = new PlaceValueNumber((float)(int)((decimal)(double)value * 1000));
                    placeValueAchiever.IsDecimal = true;
                }
                else
                {
                    placeValueAchiever.Target = new PlaceValueNumber(EquationQuizUtility.SolveEquation(expressionString));
                }
                placeValueAchiever.EquivalenceMode = AchievementEquivalenceMode.Equatable;
                placeValueAchiever.Expression = expressionString;
                if (match.Groups["displaytype"].Success)
                {
                    placeValueAchiever.DisplayType = (DisplayTypeEnum)Enum.Parse(typeof(DisplayTypeEnum), match.Groups["displaytype"].Value, true);
                }
            }
            catch (Exception)
            {
                throw new FormatException(string.Format(message, resource, DisplayTypeUtility.List));
            }

            return ach;
        }
    }
}
