/*
 * Turns a multbox resource code into an achievement with an AchievementMultBox component. The left
 * value, number of boxes and right value come from the three '_'-separated fields, and an x is
 * stored as -1. AutomaticThumbnail leaves the thumbnail to the component.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using TalreLin.School.Core.Achievements.Components;
using UnityEngine;
using VALROVIA.Achievements;

namespace TalreLin.School.Core.Achievements.Loaders
{
	public class AchievementMultBoxLoader : IAchievementLoader, IPrioritizable
	{
        /// <summary>
        /// Above the catch-all AchievementResourceLoader (-1), which would otherwise take multbox
        /// codes first.
        /// </summary>
        public int Priority { get { return 2; } }

		/// <summary>
		/// Each named group matches exactly one character, a digit, '+', ',' or 'x', so
		/// multbox_2_4_2 parses to 2, 4 and 2, while a two-digit field makes the match fail.
		/// </summary>
		private const string pattern = @"(?<name>multbox)_(?<left>[\d+,x])_(?<center>[\d+,x])_(?<right>[\d+,x])";

		public bool Supports (string achievementResource)
		{
			// Unlike the regex, this prefix check is case-sensitive, so only lowercase multbox
			// codes reach Load.
			return achievementResource.StartsWith ("multbox", false, CultureInfo.InvariantCulture);
		}

		public IAchievement Load (string resource)
		{
			//multbox_2_4_2
			var m = Regex.Match (resource, pattern, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
			var achievement = ScriptableObject.CreateInstance<Achievement> ();
			var multboxAchiever = achievement.AddComponent<AchievementMultBox> ();
			try {
				string leftStr, centerStr, rightStr;
				// The match result is not checked; on a failed match every group is empty,
				// int.Parse throws, and the catch turns that into the syntax error.
				leftStr = m.Groups ["left"].Value;
				centerStr = m.Groups ["center"].Value;
				rightStr = m.Groups ["right"].Value;
				//deduct achievement name based on loaded data.
				achievement.name = resource;
				//deduce which level to use.
				multboxAchiever.LeftValue = leftStr == "x" ? -1 : int.Parse (leftStr);
				multboxAchiever.NumberOfBoxes = centerStr == "x" ? -1 : int.Parse (centerStr);
				multboxAchiever.RightValue = rightStr == "x" ? -1 : int.Parse (rightStr);
                multboxAchiever.AutomaticThumbnail = true;
			} catch (Exception e) {
				throw new FormatException (resource + " is invalid, correct syntax is multbox_[digit or x]_[digit or x]_[digit or x]", e);
			}

            return achievement;
		}
	}
}
