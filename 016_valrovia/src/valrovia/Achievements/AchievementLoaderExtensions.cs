using VALROVIA.Core;

namespace VALROVIA.Achievements
{
    public static class AchievementLoaderExtensions
    {
        /// <summary>
        /// Gets the priority of the loader. Loaders that are not prioritizable have a priority of 0.
        /// </summary>
        public static int GetPriority(this IAchievementLoader loader)
        {
            if(loader is IPrioritizable prioritizable)
            {
                return prioritizable.Priority;
            }
            return 0;
        }
    }
}
