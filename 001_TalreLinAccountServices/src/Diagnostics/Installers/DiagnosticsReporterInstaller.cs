/*
 * Installs the diagnostics reporter with an endpoint string passed in as the installer argument,
 * together with a folder report builder.
 */
namespace TalreLin.AccountServices.Diagnostics.Installers
{
    using TalreLin.Diagnostics.Reports;
    using VALROVIA.Backend.OAuth;
    using global::Zenject;

    public class DiagnosticsReporterInstaller : Installer<string, DiagnosticsReporterInstaller>
    {
        [Inject]
        private string endpoint;

        public override void InstallBindings()
        {
            // Scoped to DiagnosticsReporter so other classes that inject a plain string do not
            // receive the endpoint.
            Container.BindInstance(endpoint).WhenInjectedInto<DiagnosticsReporter>();
            Container.BindInterfacesTo<DiagnosticsFolderReportBuilder>().AsSingle();
            Container.BindInterfacesAndSelfTo<DiagnosticsReporter>().AsSingle();
        }
    }
}
