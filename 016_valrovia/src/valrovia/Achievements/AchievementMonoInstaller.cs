/*
 * Scene installer that binds the serialized achievements with their components and registers the
 * resource names for injection into the achievement manager, without binding the manager itself.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace VALROVIA.Achievements
{
    public class AchievementMonoInstaller : MonoInstaller
    {
        [SerializeField]
        List<Achievement> achievements;
        [SerializeField]
        List<string> achievementResources;
        public override void InstallBindings()
        {
            // Bind the achievements
            Installer<IEnumerable<IAchievement>, AchievementInstaller>.Install(Container, achievements);

            // Bind the achievement resources
            Installer<IEnumerable<string>, AchievementResourceInstaller>.Install(Container, achievementResources);
        }
    }
}
