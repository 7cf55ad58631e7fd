/*
 * Installs the analytics bindings from a ScriptableObject asset, using its three serialized
 * settings blocks. If an outer container already provides IAnalytics, it installs nothing and only
 * logs which implementation is being reused.
 */
using UnityEngine;
using Zenject;

using TalreLin.Analytics;
using TalreLin.Analytics.AmplitudeWeb;

namespace TalreLin.AccountServices.Analytics
{
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create AnalyticsScriptableInstaller", fileName = "AnalyticsScriptableInstaller")]
    public class AnalyticsScriptableInstaller : Installers.StandaloneScriptableInstaller<IAnalytics>
    {
        /// <summary>
        /// This is optional so that it stays null when no parent container binds IAnalytics, and
        /// that null is what triggers the local install.
        /// </summary>
        [InjectOptional]
        private IAnalytics outerAnalytics;

        [SerializeField] private AnalyticsInstaller.Settings installerSettings;
        [SerializeField] private AnalyticsManager.Settings managerSettings;

        [SerializeField] private AmplitudeWebService.Settings amplitudeWebServiceSettings;

        public override void InstallBindings()
        {
            if (outerAnalytics != null)
            {
                Debug.Log("Using outer analytics " + outerAnalytics.GetType().FullName);
                return;
            }
            AnalyticsInstaller.Install(Container, installerSettings, managerSettings, amplitudeWebServiceSettings);
        }
    }
}
