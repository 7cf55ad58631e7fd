/*
 * Builds "Gym."-prefixed localization keys for activities, sessions, themes and chapters and
 * resolves them through LegacyLocalizationManager.
 */
using TalreLin.AccountServices.Localization;
using System;

namespace TalreLin.School.Hub
{
    public static class HubLocalizationUtility
    {
        public static string GetDefaultActivity(string toolName)
        {
            return GetActivity(toolName, "Default");
        }

        /// <summary>
        /// A result equal to its key is treated as untranslated. Only for config "All" is there a
        /// retry with "Default": tool "Maze", config "All" looks up "Gym.Activity.Maze.All" and, if
        /// that comes back unchanged, "Gym.Activity.Maze.Default".
        /// </summary>
        public static string GetActivity(string toolName, string config)
        {
            string key = "Gym.Activity." + toolName + "." + config;
            string result = LegacyLocalizationManager.Get(key);
            if (key.Equals(result) && config == "All")
            {
                key = "Gym.Activity." + toolName + "." + "Default";
                result = LegacyLocalizationManager.Get(key);
            }

            return result;
        }

        public static string GetSessionTitle(string sessionKey)
        {
            return LegacyLocalizationManager.Get("Gym.Session." + sessionKey + ".Title");
        }

        /// <summary>
        /// With onlyIfAssigned, an untranslated key yields "" instead of the key text.
        /// </summary>
        public static string GetSessionDescription(string sessionKey, bool onlyIfAssigned = false)
        {
            string key = "Gym.Session." + sessionKey + ".Desc";
            string result = LegacyLocalizationManager.Get(key);
            if (onlyIfAssigned && key.Equals(result))
            {
                result = ""; // then return no description
            }

            return result;
        }
        
        public static string GetTheme(this string themeKey)
        {
            return LegacyLocalizationManager.Get("Gym.Theme." + themeKey);
        }

        public static string GetChapter(int chapterId)
        {
            return LegacyLocalizationManager.Get(GetChapterKey(chapterId));
        }

        /// <summary>
        /// Chapter ids are zero-based while keys start at 1: id 0 maps to "Gym.Hub.Chapter.1".
        /// </summary>
        public static string GetChapterKey(int chapterId)
        {
            return "Gym.Hub.Chapter." + (chapterId + 1);
        }
    }
}
