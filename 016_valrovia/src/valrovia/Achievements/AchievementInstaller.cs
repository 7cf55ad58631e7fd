/*
 * Zenject installer that binds each given achievement, and each of its components, to every
 * interface their concrete types implement, using the existing instances.
 */
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Entities;
using Zenject;

namespace VALROVIA.Achievements
{
    /// <summary>
    /// Installs multiple achievements individually from an array and the component of the each achievement.
    /// </summary>
    public class AchievementInstaller : Installer<IEnumerable<IAchievement>, AchievementInstaller>
    {
        [Inject]
        readonly IEnumerable<IAchievement> achievements;
        public override void InstallBindings()
        {
            foreach(var achievement in achievements)
            {
                Container.BindInterfacesTo(achievement.GetType()).FromInstance(achievement);
                foreach(var component in achievement.GetComponents())
                {
                    Container.BindInterfacesTo(component.GetType()).FromInstance(component);
                    // Queued so that the container fills the component's [Inject] members, such as
                    // the IStateable<T> source of AchievementComponent<T>, once installation
                    // completes.
                    Container.QueueForInject(component);
                }
            }
        }
    }
}
