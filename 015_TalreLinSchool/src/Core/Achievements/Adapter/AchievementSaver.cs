/*
 * Keeps achievement state in step with an ActivitySandboxProgression record. The parameterless
 * Initialize does nothing, so a caller must pass a progression to Initialize(progression). That
 * call applies saved states to the loaded achievements, creating empty entries where none exist.
 * It then drops saved entries whose guid matches no loaded achievement, and only then subscribes
 * to the manager. Afterwards, added achievements load the same way and removed ones get a reset
 * state. Accomplishments write the achievement's current state back into the progression.
 */
using System.Linq;
using TalreLin.School.Core.Activities.Sandbox;
using UnityEngine;
using VALROVIA.Achievements;
using Zenject;

namespace TalreLin.School.Core.Achievements.Adapter
{
    public class AchievementSaver : IInitializable, System.IDisposable
    {
        [Inject] private IAchievementManager achievementManager;
        [Inject] private AchievementAdapterSettings settings;

        /// <summary>
        /// Null until Initialize(progression) runs; the handlers dereference it, which is why
        /// listeners are attached only at the end of that call.
        /// </summary>
        private ActivitySandboxProgression state;

        public void Initialize()
        {
        }

        public void Dispose()
        {
            RemoveListeners();
        }

        private void InitializeListeners()
        {
            achievementManager.onAchievementAdded += OnAchievementAdded;
            achievementManager.onAchievementRemoved += OnAchievementRemoved;
            achievementManager.onAchievementAccomplished += OnAchievementAccomplished;
        }

        private void RemoveListeners()
        {
            achievementManager.onAchievementAdded -= OnAchievementAdded;
            achievementManager.onAchievementRemoved -= OnAchievementRemoved;
            achievementManager.onAchievementAccomplished -= OnAchievementAccomplished;
        }

        private void OnAchievementAccomplished(IAchievement a)
        {
            state.Achievements[a.Guid] = a.GetState();
        }

        private void OnAchievementRemoved(IAchievement a)
        {
            // Removal resets the achievement object to unaccomplished and unseen; its entry in the
            // progression is left as it was.
            a.SetState(new AchievementData()
            {
                guid = a.Guid,
                accomplished = false,
                seen = false
            });
        }

        private void OnAchievementAdded(IAchievement a)
        {
            Load(a);
        }

        public void Initialize(ActivitySandboxProgression progression)
        {
            this.state = progression;
            foreach (var achievement in achievementManager.Achievements)
            {
                Load(achievement);
            }

            // Runs after loading, so entries just created for loaded achievements are kept; e.g.
            // saved keys A, B, C with loaded A, B removes only C.
            RemoveDeprecatedAchievements(progression);

            InitializeListeners();
        }

        void RemoveDeprecatedAchievements(ActivitySandboxProgression progression)
        {
            var existingGuids = TalreLin.School.Utilities.IEnumerableExtensions.ToHashSet(
                achievementManager.Achievements.Select(a => a.Guid));
            // ToList copies the matches first, because removing keys from the dictionary while
            // enumerating it would break the enumeration.
            var deprecated = progression.Achievements.Where(data => !existingGuids.Contains(data.Key)).ToList();
            foreach (var pair in deprecated)
            {
                progression.Achievements.Remove(pair.Key);
                Debug.Log($"Removing deprecated achievement {pair.Key} in {progression.name}");
            }
        }

        private void Load(IAchievement achievement)
        {
            // A saved entry is applied and the manager refreshed so it reflects the restored
            // state. Otherwise a new entry holding only the guid is recorded, and the
            // achievement's current state is left as it is.
            if (state.Achievements.TryGetValue(achievement.Guid, out var data))
            {
                achievement.SetState(data);
                achievementManager.Refresh(achievement);
            }
            else
            {
                state.Achievements[achievement.Guid] = new AchievementData()
                {
                    guid = achievement.Guid
                };
            }
        }
    }
}
