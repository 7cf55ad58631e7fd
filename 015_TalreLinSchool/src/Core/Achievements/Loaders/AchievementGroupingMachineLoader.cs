/*
 * Turns resources of the form GroupingMachine_Audio|Text_Expression[_DisplayType] into Achievement
 * assets carrying an AchievementGroupingMachine component. The type word becomes the thumbnail
 * type. The expression becomes both the component's target status and its stored expression, and
 * an optional trailing display type is parsed into DisplayTypeEnum.
 */
using System;
using System.Text.RegularExpressions;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Models;
using Humanizer;
using VALROVIA.Achievements;
using Zenject;

namespace TalreLin.School.Core.Achievements.Loaders
{
    using Components;
    using UnityEngine;
    using VALROVIA.Entities;

    public class AchievementGroupingMachineLoader : IAchievementLoader
    {
        /// <summary>
        /// The trailing $ requires the string to end right after the expression or the display
        /// type. The display type alternatives come from DisplayTypeUtility.Pattern.
        /// </summary>
        static readonly string pattern = $@"(?<name>groupingmachine)_(?<type>(audio|text))_(?<expression>(\d+([+-/*:]\d)*)+)(_(?<displaytype>({DisplayTypeUtility.Pattern})))?$";
        static readonly string message = "{0} is invalid, correct syntax is GroupingMachine_Type_TargetExpression_[DisplayType] where Type=(Audio,Text), TargetExpression can be an expression and DisplayTypeEnum={{{1}}}";

        public bool Supports(string achievementResource)
        {
            return achievementResource.ToLower().StartsWith("groupingmachine");
        }

        public IAchievement Load(string resource)
        {
            var match = Regex.Match(resource, pattern, RegexOptions.IgnoreCase);

            if (!match.Success)
            {
                // A failed match is thrown here, outside the try, so it carries no inner
                // exception.
                throw new FormatException(string.Format(message, resource, DisplayTypeUtility.List));
            }

            var achievement = ScriptableObject.CreateInstance<Achievement>();
            try
            {
                achievement.name = resource;
                achievement.ThumbnailType = (AchievementThumbnailType)Enum.Parse(typeof(AchievementThumbnailType), match.Groups["type"].Value, true);
                var component = achievement.AddComponent<AchievementGroupingMachine>();
                // Colons are read as division, so 12:3 becomes 12/3 before it reaches
                // GroupingMachineSandboxStatus.
                var expression = match.Groups["expression"].Value.Replace(":","/");
                component.Target = new GroupingMachineSandboxStatus(expression);
                component.Expression = expression;
                // Without a display type suffix, the component's DisplayType is left untouched.
                if (match.Groups["displaytype"].Success)
                {
                    component.DisplayType = (DisplayTypeEnum)Enum.Parse(typeof(DisplayTypeEnum), match.Groups["displaytype"].Value, true);
                }
            }
            catch (Exception e)
            {
                // Any failure while building, such as a type word with no matching thumbnail enum
                // member, is rewrapped with the original exception as inner.
                throw new FormatException(string.Format(message, resource, DisplayTypeUtility.List), e);
            }
            return achievement;
        }
    }
}
