/*
 * Fallback achievement loader that claims every resource string and loads it as an Achievement
 * asset from Resources, with priority -1.
 */
using System;
using UnityEngine;
using VALROVIA.Achievements;

namespace TalreLin.School.Core.Achievements.Adapter
{
    public class AchievementResourceLoader : IAchievementLoader, IPrioritizable
    {
        public int Priority => -1;

        public bool Supports(string achievementResource)
        {
            return true;
        }

        /// <summary>
        /// Normalizes the name to the form Achievements/Ach_&lt;name&gt;: "Star" and
        /// "Achievements/Star" both become "Achievements/Ach_Star", while "Ach_Star" keeps its
        /// prefix and only gains the folder.
        /// </summary>
        public IAchievement Load(string resource)
        {
            if (resource.StartsWith("Achievements/"))
            {
                resource = resource.Substring("Achievements/".Length);
            }

            if (!resource.StartsWith("Ach_"))
            {
                resource = "Ach_" + resource;
            }

            if (!resource.StartsWith("Achievements/"))
            {
                resource = "Achievements/" + resource;
            }

            Achievement achievement = Resources.Load<Achievement>(resource);

            // A missing asset throws ArgumentException naming the normalized path.
            if (achievement == null)
            {
                throw new ArgumentException("Achievement resource " + resource + " not found");
            }

            achievement.DontUnload = false;

            return achievement;
        }
    }
}
