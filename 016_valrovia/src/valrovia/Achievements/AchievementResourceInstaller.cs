using System.Collections.Generic;
using Zenject;

namespace VALROVIA.Achievements
{
    /// <summary>
    /// Installs the list of achievement resources for the achievement manager.
    /// </summary>
    public class AchievementResourceInstaller : Installer<IEnumerable<string>, AchievementResourceInstaller>
    {
        [Inject]
        readonly IEnumerable<string> achievementResources;
        public override void InstallBindings()
        {
            foreach(var resource in achievementResources)
            {
                // Every resource string is bound only for injection into IAchievementManager,
                // where it arrives in AchievementManager's injected List<string>.
                Container.BindInstance(resource).WhenInjectedInto<IAchievementManager>();
            }
        }
    }
}
