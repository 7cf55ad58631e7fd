/*
 * Binds IAppReleaseService to the stub or to the HTTP service according to useStub.
 */
using Zenject;

namespace TalreLin.AccountServices.AppVersion.Releases
{
    public class AppReleaseServiceInstaller : Installer<AppReleaseServiceSettings, AppReleaseServiceInstaller>
    {
        [Inject] private AppReleaseServiceSettings settings;

        public override void InstallBindings()
        {
            // This binding is restricted to AppReleaseService, so the settings object is not
            // offered to other types through this binding.
            Container.BindInstance(settings).WhenInjectedInto<AppReleaseService>();
            if (settings.useStub)
                Container.Bind<IAppReleaseService>().To<AppReleaseServiceStub>().AsSingle();
            else
                Container.Bind<IAppReleaseService>().To<AppReleaseService>().AsSingle();
        }
    }
}
