/*
 * Asset-based installer that binds the diagnostics reporter, folder report builder and view
 * controller as singles from serialized settings. The report builder settings serve only as a
 * fallback when the container already has some, and the reporter settings reach
 * DiagnosticsReporter alone.
 */
using TalreLin.AccountServices.Installers;
using TalreLin.Diagnostics.Reports;
using UnityEngine;
using Zenject;
namespace TalreLin.AccountServices.Diagnostics.Installers
{

    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create DiagnosticsScriptableInstaller", fileName = "DiagnosticsScriptableInstaller")]
    public class DiagnosticsScriptableInstaller : StandaloneScriptableInstaller<IDiagnosticsReporter>
    {
        [SerializeField]
        [InjectOptional]
        protected DiagnosticsFolderReportBuilder.Settings reportBuilderSettings;
        
        [SerializeField]
        private DiagnosticsReporter.Settings reporterSettings;

        public override void InstallBindings()
        {
            // A settings instance already bound in the container wins over the serialized one,
            // which is bound only when none exists.
            if (!Container.HasBinding<DiagnosticsFolderReportBuilder.Settings>())
            {
                Container.BindInstance(reportBuilderSettings);
            }
            
            // Scoped to DiagnosticsReporter so no other consumer of this settings type receives
            // it.
            Container.BindInstance(reporterSettings).WhenInjectedInto<DiagnosticsReporter>();
            Container.BindInterfacesAndSelfTo<DiagnosticsReporter>().AsSingle();
            Container.BindInterfacesAndSelfTo<DiagnosticsFolderReportBuilder>().AsSingle();
            Container.BindInterfacesAndSelfTo<DiagnosticsReporterViewController>().AsSingle();
        }
    }
}
