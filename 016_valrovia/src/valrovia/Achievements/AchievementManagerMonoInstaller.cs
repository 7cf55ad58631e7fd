using System.Collections.Generic;

using UnityEngine;

using Zenject;
using VALROVIA.Entities;

namespace VALROVIA.Achievements
{
    /// <summary>
    /// Installs achievement singleton and assigns the given set of achievements and achievement resources to it for initialization.
    /// </summary>
    public class AchievementManagerMonoInstaller : MonoInstaller
    {
        [SerializeField]
        private List<Achievement> achievements;
        [SerializeField]
        private List<string> achievementResources;

        /// <summary>
        /// The getters replace a null list with an empty one and store it. InstallBindings reads
        /// the fields directly, so those null guards do not apply there.
        /// </summary>
        public List<Achievement> Achievements { get => achievements = achievements ?? new List<Achievement>(); set => achievements = value; }
        public List<string> AchievementResources { get => achievementResources = achievementResources ?? new List<string>(); set => achievementResources = value; }

        /// <summary>
        /// Binds the manager singleton, the achievements with their components, and the resource
        /// names. Loaders come from a separate installer.
        /// </summary>
        public override void InstallBindings()
        {
            // Bind the achievement manager
            Installer<AchievementManagerInstaller>.Install(Container);

            // Bind the achievements
            Installer<IEnumerable<IAchievement>, AchievementInstaller>.Install(Container, achievements);

            // Bind the achievement resources
            Installer<IEnumerable<string>, AchievementResourceInstaller>.Install(Container, achievementResources);
        }
    }
}
