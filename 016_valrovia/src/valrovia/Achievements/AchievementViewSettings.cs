/*
 * Serializable holder for an AchievementView prefab reference, set in the inspector and exposed
 * read-only.
 */
using UnityEngine;

namespace VALROVIA.Achievements
{
    [System.Serializable]
    public class AchievementViewSettings
    {
        [SerializeField]
        private AchievementView achievementViewPrefab = null;

        public AchievementView AchievementViewPrefab { get => achievementViewPrefab; }
    }
}
