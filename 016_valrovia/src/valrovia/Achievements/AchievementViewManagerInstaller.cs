/*
 * Registers the achievement menu view manager with Zenject as one shared instance bound to itself
 * and its interfaces, so its Initialize and Dispose follow the container's lifecycle. The settings
 * are bound too unless the container already has a binding, and the mono installer passes its
 * serialized settings to the plain installer.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.Achievements
{
    public class AchievemenViewManagerInstaller : Installer<AchievementViewSettings, AchievemenViewManagerInstaller>
    {
        [Inject]
        private AchievementViewSettings settings = null;

        public override void InstallBindings()
        {
            if (!Container.HasBinding<AchievementViewSettings>())
            {
                Container.BindInstance(settings);
            }
            Container.BindInterfacesAndSelfTo<AchievementMenuViewManager>().AsSingle();
        }
    }
    //MonoInstaller
    public class AchievementViewManagerMonoInstaller : MonoInstaller
    {
        /// <summary>
        /// Marked optional, so injecting this installer does not fail when no settings are bound.
        /// </summary>
        [Inject(Optional = true)]
        [SerializeField]
        private AchievementViewSettings settings = null;

        public override void InstallBindings()
        {
            AchievemenViewManagerInstaller.Install(Container, settings);
        }
    }
}
