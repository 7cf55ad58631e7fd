/*
 * Registers one shared AppVersionManager for the whole container.
 */
using Zenject;

namespace TalreLin.AccountServices.AppVersion
{
    public class AppVersionInstaller : Installer<AppVersionInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<AppVersionManager>().AsSingle();
        }
    }
}
