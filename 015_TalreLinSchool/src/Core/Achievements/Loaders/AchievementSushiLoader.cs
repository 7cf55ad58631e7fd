/*
 * Creates a sushi achievement from a resource code, recording the expression text and which of
 * five expression shapes it has. The pattern's named alternatives classify the expression. The
 * type field picks an audio or text thumbnail, and an optional suffix sets the display type.
 */
using System;
using System.Text.RegularExpressions;
using TalreLin.School.Core.Achievements.Components;
using Humanizer;
using UnityEngine;
using VALROVIA.Achievements;

namespace TalreLin.School.Core.Achievements.Loaders
{
    public class AchievementSushiLoader : IAchievementLoader
    {
        const string message = "{0} is invalid, correct syntax is Sushi_Type_TargetExpression_[DisplayType] where Type=(Audio,Text), TargetExpression where expression = [a*b, a/b, a*b*c, a, a+b*c, a*b+c, a*b+c*d, a+b] and DisplayTypeEnum=[{1}]";
        /// <summary>
        /// The trailing $ forces backtracking through the alternatives in order. So 2*3*4 is a
        /// three-factor multiplication, 2*3 a simple one and 12/3 a division, 2*3+4 or 2+3 is a
        /// multiplication-addition, and a lone number falls through to the last alternative.
        /// Upper-case AUDIO and TEXT still match lower-case input because Load passes IgnoreCase.
        /// </summary>
        static readonly string pattern = @"(?<name>sushi)_(?<type>(AUDIO|TEXT))_(?<expression>"
            + @"(?<threefactormultiplication>(\d+\*\d+\*\d+))|"
            + @"(?<simplemultiplication>(\d+\*\d+))|"
            + @"(?<simpledivision>(\d+/\d+))|"
            + @"(?<simplemultiplicationaddition>((\d+\*\d+)|(\d+))\+((\d+\*\d+)|(\d+)))|"
            + @"(?<singlenumber>\d+)" +
            ")" + "(_(?<displaytype>(" + (DisplayTypeUtility.Pattern) + ")" + "))?$";

        public bool Supports(string achievementResource)
        {
            // The underscore is part of the required prefix, and case is ignored.
            return achievementResource.StartsWith("sushi_", true, null);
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

                var sushiAchiever = ach.AddComponent<AchievementSushi>();
                sushiAchiever.Expression = match.Groups["expression"].Value;
                // The checks follow the same order as the regex alternatives, and SingleNumber is
                // the fallback when no named group succeeded.
                sushiAchiever.SushiExpressionType = match.Groups["threefactormultiplication"].Success ? SushiExpressionType.ThreeFactorMultiplication :
                    match.Groups["simplemultiplication"].Success ? SushiExpressionType.SimpleMultiplication :
                    match.Groups["simpledivision"].Success ? SushiExpressionType.SimpleDivision :
                    match.Groups["simplemultiplicationaddition"].Success ? SushiExpressionType.SimpleMultiplicationAddition :
                    SushiExpressionType.SingleNumber;
                if (match.Groups["displaytype"].Success)
                {
                    sushiAchiever.DisplayType = (DisplayTypeEnum)Enum.Parse(typeof(DisplayTypeEnum), match.Groups["displaytype"].Value, true);
                }
            }
            catch (Exception)
            {
                // Errors from AddComponent or Enum.Parse surface as the same syntax message,
                // without the original exception.
                throw new FormatException(string.Format(message, resource, DisplayTypeUtility.List));
            }

            return ach;
        }
    }
}
