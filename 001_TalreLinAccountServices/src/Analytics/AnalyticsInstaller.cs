/*
 * Chooses which analytics backend the Zenject container binds, then binds AnalyticsManager on top
 * of it in every case. Two things pick the branch: the debug flag, and the platform at install
 * time. Outside debug, iOS and Android get AmplitudeAnalytics, and every other platform gets the
 * Amplitude web service with an unsent-event storer. In debug mode a logging implementation is
 * bound instead.
 */
using Zenject;

using TalreLin.Analytics;
using TalreLin.Analytics.AmplitudeWeb;

namespace TalreLin.AccountServices.Analytics
{
    public class AnalyticsInstaller : Installer<AnalyticsInstaller.Settings, AnalyticsManager.Settings, AmplitudeWebService.Settings, AnalyticsInstaller>
    {
        private readonly Settings settings;
        private readonly AnalyticsManager.Settings managerSettings;
        private readonly AmplitudeWebService.Settings amplitudeWebSettings;

        /// <summary>
        /// The web settings default to null because only the non-debug, non-mobile branch reads
        /// them.
        /// </summary>
        public AnalyticsInstaller(Settings settings, AnalyticsManager.Settings managerSettings, AmplitudeWebService.Settings amplitudeWebSettings = null) 
        {
            this.settings = settings;
            this.managerSettings = managerSettings;
            this.amplitudeWebSettings = amplitudeWebSettings;
        }

        public override void InstallBindings() 
        {
            // The Editor and desktop players fail this check, so outside debug they fall into the
            // web branch.
            if(!settings.debug && (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)) 
            {
                Container.BindInterfacesTo<TalreLin.Analytics.AmplitudeAnalytics>().AsSingle();
            }
            else if (!settings.debug) 
            {
                Container.Bind<AmplitudeWebService>().AsSingle().WithArguments(amplitudeWebSettings);
                Container.BindInterfacesAndSelfTo<AmplitudeWebUnsentEventStorer>().AsSingle();
                Container.BindInterfacesTo<AmplitudeWebAnalytics>().AsSingle();

            }
            else 
            {
                Container.BindInterfacesTo<DebugLogAnalytics>().AsSingle();
            }
            // This binding is outside the branches, so one of the branches above must always
            // supply the analytics interfaces the manager injects.
            Container.BindInterfacesAndSelfTo<AnalyticsManager>().AsSingle().WithArguments(managerSettings);
        }

        [System.Serializable]
        public class Settings 
        {
            public bool debug;
        }
    }
}
