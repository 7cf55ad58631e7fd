/*
 * Registers one shared DiagnosticsReporterViewController under its own type and every interface it
 * implements, including IDisposable.
 */
using Zenject;

namespace TalreLin.AccountServices.Diagnostics.Installers
{
    public class DiagnosticsReporterViewControllerInstaller : Installer<DiagnosticsReporterViewControllerInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<DiagnosticsReporterViewController>().AsSingle();
        }
    }
}
