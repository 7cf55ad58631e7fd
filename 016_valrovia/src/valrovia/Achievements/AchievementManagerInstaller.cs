using Zenject;

namespace VALROVIA.Achievements
{
    /// <summary>
    /// Installs the achievement manager singleton.
    /// </summary>
    public class AchievementManagerInstaller : Installer<AchievementManagerInstaller>
    {
        public override void InstallBindings()
        {
            // Bind the achievement manager
            Container.BindInterfacesTo<AchievementManager>().AsSingle();
        }
    }
}
