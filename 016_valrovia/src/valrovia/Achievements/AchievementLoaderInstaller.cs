using System;
using System.Collections.Generic;
using System.Linq;
using Zenject;

namespace VALROVIA.Achievements
{
    /// <summary>
    /// Installs the achievement loaders.
    /// If no loader-implementing types are given, a loader that matches any resource type will be used.
    /// </summary>
    public class AchievementLoaderInstaller : Installer<IEnumerable<Type>, AchievementLoaderInstaller>
    {
        [Inject]
        readonly IEnumerable<Type> loaderTypes;
        public override void InstallBindings()
        {
            // With no explicit loader types, every non-abstract class implementing
            // IAchievementLoader is bound, each as a single instance.
            if(!loaderTypes.Any())
            {
                Container.Bind<IAchievementLoader>().To(x => x.AllNonAbstractClasses()).AsSingle();
            }
            else
            {
                Container.Bind<IAchievementLoader>().To(loaderTypes).AsSingle();
            }
        }
    }

    /// <summary>
    /// <see cref="AchievementLoaderInstaller"/>
    /// </summary>
    public class AchievementLoaderMonoInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            // Always passes an empty list, so this installer always takes the bind-all-loaders
            // path.
            Installer<IEnumerable<Type>, AchievementLoaderInstaller>.Install(Container, Enumerable.Empty<Type>());
        }
    }
}
