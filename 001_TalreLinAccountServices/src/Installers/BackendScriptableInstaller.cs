/*
 * Registers the login and backend services in a Zenject container, choosing between serialized
 * stub objects and real network services. InstallBindings first sets useStubs from the access mode
 * asset's name. It then runs OverrideOAuthSettings, which may swap in a clone of the
 * BackendSettings and edit its OAuth fields. Only after that are the settings bound, so every
 * consumer sees the edited values. The common services are bound next, then one of the two service
 * sets. The real set also creates an OAuth manager from a prefab. The nested login access
 * installer runs last, on the same container.
 */
using TalreLin.AccountServices.Backend;
using TalreLin.Zenject.SceneContextHierarchy;
using UnityEngine;
using VALROVIA.Backend.OAuth;
using VALROVIA.Backend.UserBackend;
using VALROVIA.Backend.UserBackend.Stubs;
using VALROVIA.Backend.UserBackend.Testing;
using VALROVIA.Persistence;
using Zenject;
using BackendSettings = TalreLin.AccountServices.Backend.BackendSettings;
using ConnectionChecker = TalreLin.AccountServices.Backend.ConnectionChecker;
using CloudStorage = TalreLin.AccountServices.Profiles.Synchronization.CloudStorage;

namespace TalreLin.AccountServices.Installers
{
    [CreateAssetMenu(
        menuName = "TalreLin/Account Services/Create LoginBackendScriptableInstaller",
        fileName = "LoginBackendScriptableInstaller"
    )]
    public partial class BackendScriptableInstaller : StandaloneScriptableInstaller<VALROVIA.LoginAccess.ILoginAccessController>
    {
        /// <summary>
        /// Creates the OAuth manager prefab instance when real services are installed.
        /// </summary>
        [Inject] IInstantiator instantiator;

        /// <summary>
        /// Only the asset's name is read, by IsOffline, so this must be assigned before
        /// InstallBindings runs.
        /// </summary>
        [SerializeField] [InjectOptional] LoginAccessMode loginAccessMode;
        /// <summary>
        /// Its useStubs is overwritten on every InstallBindings call; isDev and useDevBackend steer
        /// OverrideOAuthSettings.
        /// </summary>
        [SerializeField] [InjectOptional] Settings installerSettings;
        [SerializeField] [InjectOptional] private ConnectionChecker.Settings connectionCheckerSettings;
        [SerializeField] [InjectOptional] private VALROVIA.LoginAccess.LoginAccessController.Settings loginAccessSettings;
        /// <summary>
        /// Installed into this same container at the end, so its bindings can resolve everything
        /// registered here.
        /// </summary>
        [SerializeField] [InjectOptional] StandaloneScriptableInstaller<VALROVIA.LoginAccess.ILoginAccessController> loginAccessControllerInstaller;
        [SerializeField] [InjectOptional] BackendSettings settings;
        [SerializeField] [InjectOptional] IOSBrowserOverrideSettings iosBrowserSettings;
        [SerializeField] [InjectOptional] AndroidBrowserOverrideSettings androidBrowserSettings;
        [SerializeField] [InjectOptional] OAuthOverrideSettings oAuthOverrideSettings;

        /// <summary>
        /// These serialized instances are bound only when useStubs is true.
        /// </summary>
        [Header("Stubs")]
        [SerializeField] BackendStub backendStub;
        [SerializeField] AuthenticatorStub authenticatorStub;
        [SerializeField] NetworkStub networkStub;
        [SerializeField] OAuthManagerStub oAuthManagerStub;

        bool IsOffline()
        {
            // The match ignores case, so an asset named "offline" or "OFFLINE" turns on the stub
            // services.
            return loginAccessMode.name.Equals("Offline", System.StringComparison.InvariantCultureIgnoreCase);
        }

        public enum IOSBrowserOverrideSettings
        {
            Default = -1,
            VisibleStatusBars = 0,
            Fullscreen = 1
        }

        public enum AndroidBrowserOverrideSettings
        {
            Default = -1,
            ExternalBrowserApp = 0,
            Fullscreen = 1
        }

        public override void InstallBindings()
        {
            // This must come first, because the branch below tests useStubs.
            installerSettings.useStubs = IsOffline();
            // This must run before the settings bindings below, because it may replace settings
            // with a clone.
            OverrideOAuthSettings();

            Container.BindInstance(loginAccessSettings);
            Container.BindInstance(connectionCheckerSettings);
            Container.BindInstance(settings.oauthSettings);
            // If BackendSettings is already bound, that binding is kept; OverrideOAuthSettings has
            // already rebound it to the clone when one was made.
            if (!Container.HasBinding<BackendSettings>())
            {
                Container.BindInstance(settings);
            }

            Container.BindInterfacesTo<ConnectionChecker>().AsSingle();
            Container.BindInterfacesAndSelfTo<Login.UserTypeManager>().AsSingle();

            Container.BindInterfacesAndSelfTo<OAuthUserTypeParameterBinder>().AsSingle();
            Container.BindInterfacesAndSelfTo<OAuthLocaleParameterBinder>().AsSingle();

            // Offline path: the serialized stub objects and stub services stand in for every
            // backend service.
            if (installerSettings.useStubs)
            {
                Container.BindInterfacesAndSelfTo<BackendStub>().FromInstance(backendStub);
                Container.BindInterfacesAndSelfTo<AuthenticatorStub>().FromInstance(authenticatorStub);
                Container.BindInterfacesAndSelfTo<NetworkStub>().FromInstance(networkStub);
                Container.BindInterfacesAndSelfTo<NetworkStubBinder>().AsSingle();

                Container.BindInterfacesAndSelfTo<ActivityReportServiceStub>().AsSingle();
                Container.BindInterfacesAndSelfTo<UserBackend.Users.UserStudentServiceStub>().AsSingle();
                Container.BindInterfacesAndSelfTo<UserTeacherServiceStub>().AsSingle();
                Container.BindInterfacesAndSelfTo<GroupServiceStub>().AsSingle();
                Container.BindInterfacesTo<ClaimServiceStub>().AsSingle();

                // AsTransient gives each injection target a new provider instance.
                Container
                    .BindInterfacesAndSelfTo<CloudStorage.ExternalAuthorizationProviderStub>()
                    .AsTransient();

                Container
                    .Bind<IOAuthManager>()
                    .FromInstance(oAuthManagerStub);
            }
            else
            {
                // The serializer and the host value are visible only to BackendService, so other
                // consumers cannot resolve them.
                Container
                    .BindInterfacesAndSelfTo<JsonSerializor>()
                    .AsSingle()
                    .WhenInjectedInto<BackendService>()
                ;
                Container
                    .BindInstance(settings.host)
                    .WhenInjectedInto<BackendService>()
                ;
                Container.BindInterfacesTo<OAuthenticator>().AsSingle();
                Container.BindInterfacesTo<ActivityReportService>().AsSingle();
                Container.BindInterfacesTo<VALROVIA.Backend.UserBackend.Stubs.UserStudentService>().AsSingle();
                Container.BindInterfacesTo<UserTeacherService>().AsSingle();
                Container.BindInterfacesTo<GroupService>().AsSingle();
                Container.BindInterfacesTo<ClaimService>().AsSingle();
                Container.BindInterfacesTo<ExternalAuthorizationProviderService>().AsTransient();

                OverrideBrowserSettings();
                // The manager is loaded from the "OAuthManager" resource and parented under
                // ProjectContext. It is kept across scene loads, so deep links can still arrive
                // after the scene changes.
                var oAuthManager = instantiator.InstantiatePrefabResourceForComponent<OAuthManager>("OAuthManager",
                    ProjectContext.Instance.transform);
                oAuthManager.gameObject.name = "DeepLinkReceiver";
                Object.DontDestroyOnLoad(oAuthManager.gameObject);

                Container
                    .BindInterfacesAndSelfTo<OAuthManager>()
                    .FromInstance(oAuthManager);

                // The listener is the component on the same GameObject as the OAuth manager.
                Container
                    .BindInterfacesAndSelfTo<DeepLinkListener>()
                    .FromInstance(oAuthManager.GetComponent<DeepLinkListener>())
                    .AsSingle();

                // Pushes the possibly edited OAuth settings into the new manager instance.
                oAuthManager.OverrideSettings(settings.oauthSettings);
            }

            // Bound in both modes, after whichever authenticator and service set was chosen.
            Container.BindInterfacesTo<AuthenticatorBinder>().AsSingle();
            // The adapter is supplied only to LoginAccessController; other requests for this
            // interface get no binding from here.
            Container
                .Bind<IUserService<IUserInfo>>()
                .To<Login.UserServiceAdapter>()
                .AsSingle()
                .WhenInjectedInto<VALROVIA.LoginAccess.LoginAccessController>();
            ;
            loginAccessControllerInstaller.Install(Container);

            Debug.Log($"===> {nameof(BackendScriptableInstaller)} redirectUri: {settings.oauthSettings.redirectUri}");
        }

        /// <summary>
        /// Edits settings.oauthSettings for dev and desktop runs, cloning first whenever any edit
        /// will happen. The desktop case takes precedence: when both apply, only the redirect URI
        /// changes and the client credentials stay as they were.
        /// </summary>
        void OverrideOAuthSettings()
        {
            var isDesktopPlayerOrEditor = IsDesktopPlayerOrEditor();
            // Dev builds and desktop or editor runs both need a different redirect URI from the
            // default one.
            var authenticatorWouldThrowDevError = installerSettings.isDev || isDesktopPlayerOrEditor;
            var useDevBackend = installerSettings.useDevBackend;
            var clientIdOrUriOverrideIsNeeded = authenticatorWouldThrowDevError || useDevBackend;
            
            if (clientIdOrUriOverrideIsNeeded)
            {
                // The clone is swapped in before any field is edited, and an existing container
                // binding is pointed at it.
                settings = BackendSettings.Clone(settings);
                if (Container.HasBinding<BackendSettings>())
                {
                    Container
                        .Rebind<BackendSettings>()
                        .FromInstance(settings);
                }
            }

            if (authenticatorWouldThrowDevError)
            {
                if (isDesktopPlayerOrEditor)
                {
                    settings.oauthSettings.redirectUri = oAuthOverrideSettings.desktopRedirectUri;
                    Debug.Log($"===> {nameof(BackendScriptableInstaller)} redirect uri {nameof(isDesktopPlayerOrEditor)} override {settings.oauthSettings.redirectUri}");
                }
                else if (installerSettings.isDev)
                {
                    try
                    {
#pragma warning disable 0618
                        var uriScheme = BuildEnv.instance.GetPref("BUILD_CUSTOM_URI_SCHEME");
                        settings.oauthSettings.redirectUri = $"{uriScheme}://oauth/callback";
                        settings.oauthSettings.clientId = oAuthOverrideSettings.devMobileClientId;
                        settings.oauthSettings.clientSecret = oAuthOverrideSettings.devMobileClientSecret;

                        Debug.Log($"===> {nameof(BackendScriptableInstaller)} redirect uri installerSettings.{nameof(installerSettings.isDev)} override {settings.oauthSettings.redirectUri}");
#pragma warning restore 0618
                    }
                    catch (System.Exception e)
                    {
                        // The failure is logged and installation continues with the unedited
                        // values.
                        Debug.LogException(new System.InvalidOperationException($"Cannot override uri scheme: {e.Message}"));
                    }
                }
            }

            // This is independent of useStubs. It rewrites the production host name to the dev one
            // in three endpoints, and any endpoint without that host stays unchanged.
            if (useDevBackend)
            {
                settings.oauthSettings.authorizationEndpoint =
                    settings.oauthSettings.authorizationEndpoint.Replace("accounts-prod.example", "accounts-dev.example");
                settings.oauthSettings.tokenEndpoint =
                    settings.oauthSettings.tokenEndpoint.Replace("accounts-prod.example", "accounts-dev.example");
                settings.oauthSettings.sessionDestructionEndpoint =
                    settings.oauthSettings.sessionDestructionEndpoint.Replace("accounts-prod.example", "accounts-dev.example");
            }
        }

        private static bool IsDesktopPlayerOrEditor()
        {
            // Application.isEditor is true in the editor on any OS, and mobile players give false.
            return Application.platform == RuntimePlatform.WindowsPlayer
                || Application.platform == RuntimePlatform.OSXPlayer
                || Application.platform == RuntimePlatform.LinuxPlayer
                || Application.isEditor;
        }

        /// <summary>
        /// Holds the desktop redirect URI used on desktop and in the editor, and the client
        /// credentials used in dev mobile builds.
        /// </summary>
        [System.Serializable]
        public class OAuthOverrideSettings
        {
            [SerializeField]
            public string desktopRedirectUri = "http://localhost:12345";
            [SerializeField]
            public string devMobileClientId = "YOUR_DEV_MOBILE_CLIENT_ID";
            [SerializeField]
            public string devMobileClientSecret = "YOUR_DEV_MOBILE_CLIENT_SECRET";
        }

        [System.Serializable]
        public class Settings
        {
            /// <summary>
            ///     Use stubs for all backend services.
            /// </summary>
            public bool useStubs;

            public bool useDevBackend;

            public bool isDev;
        }
    }
}
