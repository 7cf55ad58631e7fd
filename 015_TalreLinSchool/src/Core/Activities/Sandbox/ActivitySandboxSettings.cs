using UnityEngine;

namespace TalreLin.School.Core.Activities.Sandbox
{
    [System.Serializable]
    public class ActivitySandboxSettings
    {
        /// <summary>
        /// Fractions from 0 to 1 of achievements accomplished, compared with &gt;= when stars are
        /// computed.
        /// </summary>
        public float threeStarsAchievementProgressionThreshold = 1f;
        public float twoStarsAchievementProgressionThreshold = 0.75f;
        
        /// <summary>
        /// Time to stay on a level when the sandbox has 0 achievements in order to get 3 stars
        /// </summary>
        public float threeStarZeroAchievementStayTime = 2;
    }
}
