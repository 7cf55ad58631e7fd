using System;

namespace VALROVIA.Achievements
{
    /// <summary>
    /// Exception thrown when a resource could not be loaded as an achievement.
    /// </summary>
    public class AchievementLoaderException : Exception
    {
        public AchievementLoaderException(string resource, Exception inner) 
            : base($"{resource} was not found", inner)
        { }
        
        public AchievementLoaderException(string resource, string message) 
            : base($"{resource} was not found: {message}")
        { }
    }
}
