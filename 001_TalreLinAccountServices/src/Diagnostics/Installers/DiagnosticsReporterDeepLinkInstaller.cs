/*
 * Registers one shared DiagnosticsReporterDeepLinker under its own type and each interface it
 * implements.
 */
using Zenject;

namespace TalreLin.AccountServices.Diagnostics.Installers
{
    public class DiagnosticsReporterDeepLinkInstaller : Installer<DiagnosticsReporterDeepLinkInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<DiagnosticsReporterDeepLinker>().AsSingle();
        }
    }
}
