/*
 * Installs one ApplicationLogger singleton with its settings, unless a Logs.ApplicationLogger can
 * already be injected, in which case it only logs that type's name.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.Diagnostics.Logs.Zenject
{
    public class ApplicationLoggerInstaller : Installer<ApplicationLogger.Settings, ApplicationLoggerInstaller>
    {
        [InjectOptional] private Logs.ApplicationLogger applicationLogger;

        private readonly ApplicationLogger.Settings settings;

        public ApplicationLoggerInstaller(ApplicationLogger.Settings settings)
        {
            this.settings = settings;
        }

        public override void InstallBindings()
        {
            if (this.applicationLogger != null)
            {
                Debug.Log("Using outer applicationLogger " + applicationLogger.GetType().FullName);
                return;
            }
            
            // WhenInjectedInto limits this settings instance to ApplicationLogger, keeping it from
            // any other consumer of the same type.
            Container.BindInstance(settings).WhenInjectedInto<ApplicationLogger>();
            Container.BindInterfacesAndSelfTo<ApplicationLogger>().AsSingle().NonLazy();
           
            // Resolving now creates the singleton during installation.
            Container.Resolve<IApplicationLogger>();
        }
    }
}
