/*
 * Scene installer that wires up diagnostics reporting with a serialized endpoint and the view
 * controller. On mobile or in the editor it also tells the OAuth deep link listener to ignore the
 * diagnostics URL and installs the deep link handler. An editor toggle can simulate a deep link
 * from a debug URL.
 */
using VALROVIA.Backend.OAuth;
using Zenject;
using UnityEngine;
namespace TalreLin.AccountServices.Diagnostics.Installers
{
    public class DiagnosticsReporterMonoInstaller : MonoInstaller
    {
        [SerializeField]
        private string endpoint;

        [Inject]
        private DeepLinkListener oauthDeepLinkListener;

        [Header("Debug")]
        [Tooltip("Check the debug field to simulate a deeplink")]
        [SerializeField]
        private string debugUrl;
        [SerializeField]
        private bool debug;
        
        public override void InstallBindings()
        {
            Installer<string, DiagnosticsReporterInstaller>.Install(Container, endpoint);
#pragma warning disable
            Installer<DiagnosticsReporterViewControllerInstaller>.Install(Container);
#pragma warning restore
            // Deep link handling is installed only on mobile devices or in the editor.
            if (Application.isMobilePlatform || Application.isEditor)
            {
                oauthDeepLinkListener.IgnoreUrl(BuildEnv.instance.GetPref("BUILD_CUSTOM_URI_SCHEME") + "://diagnostics");
                Installer<DiagnosticsReporterDeepLinkInstaller>.Install(Container);
            }
        }

        void OnValidate()
        {
            // The debug flag works as an inspector button: it resets itself and simulates debugUrl
            // through the DeepLinkManager resolved from this container.
            if (Application.isEditor && debug)
            {
                debug = false;
                Container.Resolve<DeepLinkManager>().SimulateDeepLink(debugUrl);
            }
        }
    }
}
