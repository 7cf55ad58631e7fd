/*
 * Reads activity name lists stored as text assets in a Resources folder, and sorts an activity
 * name into a tool type by matching fixed keywords in it.
 */
namespace TalreLin.School.Core.Curriculum
{
    using System;
    using System.Collections.Generic;

    using Books;

    using UnityEngine;

    public static class ActivityUtility
    {
        public static List<string> GetSandBoxes()
        {
            // Resources.Load returns null when no asset of that name exists, and reading text then
            // throws. Splitting on both CR and LF covers either line-ending style.
            TextAsset asset = Resources.Load<TextAsset>("SandBoxes");
            return AppUtils.SplitText(asset.text, new[] { '\n', '\r' });
        }

        public static List<string> GetMiniGames()
        {
            var textAsset = Resources.Load<TextAsset>("MiniGames");
            return AppUtils.SplitText(textAsset.text, new[] { '\n', '\r' });
        }

        public static List<string> GetExternGames()
        {
            var textAsset = Resources.Load<TextAsset>("ExternGames");
            return AppUtils.SplitText(textAsset.text, new[] { '\n', '\r' });
        }

        public static ActivityToolType GetToolType(string activity)
        {
            // Checks run in order and the first match wins, so "quiz_sandbox" counts as Quiz. The
            // keyword checks ignore case, but the "material_" prefix check below does not.
            string lower = activity.ToLower();
            if (lower.Contains("quiz"))
            {
                return ActivityToolType.Quiz;
            }
            if (lower.Contains("sandbox"))
            {
                return ActivityToolType.Sandbox;
            }
            if (lower.Contains("externgame"))
            {
                return ActivityToolType.ExternGame;
            }
            if (lower.Contains("minigame"))
            {
                return ActivityToolType.MiniGame;
            }
            if (BookHelper.GetBookType(activity) != BookName.Unknown)
            {
                return ActivityToolType.Book;
            }
            if (activity.StartsWith("material_"))
            {
                return ActivityToolType.Material;
            }
            throw new ArgumentException($"activity {activity} does not match any type");
        }
    }
}
