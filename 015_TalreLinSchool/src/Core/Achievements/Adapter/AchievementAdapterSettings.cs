/*
 * Serializable set of assets that the achievement adapter reads: a default font, blocker prefabs,
 * particle and feedback prefabs, and a Resources path for the accomplished sound.
 */
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using UnityEngine;
using ParticleSystem = UnityEngine.ParticleSystem;

namespace TalreLin.School.Core.Achievements.Adapter
{
    [System.Serializable]
    public class AchievementAdapterSettings
    {
        public Font defaultFont;
        public RectTransform menuBlockerPrefab;
        public RectTransform viewerBlockerPrefab;
        public ParticleSystem accomplishedPrefab;
        public FeedbackPlayer allAccomplishedPrefab;
        public string accomplishedAudioClip;
    }
}
