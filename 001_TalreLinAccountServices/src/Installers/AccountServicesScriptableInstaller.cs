/*
 * Binds the account services into a Zenject container from one configurable asset. The order is
 * fixed: storage, localization, login, profiles, diagnostics, customization, then ancillary
 * services. Several steps bind their serialized value only when nothing of that type is bound yet,
 * so earlier or outer bindings take precedence. Install runs the same bindings against a container
 * passed in directly. In the editor, OnEnable adds a default start-scene installer from the login
 * access mode when none is configured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.AccountServices.AppVersion;
using TalreLin.AccountServices.AppVersion.Releases;
using TalreLin.AccountServices.Commands;
using TalreLin.AccountServices.ExplorationMode;
using TalreLin.AccountServices.Legal;
using TalreLin.AccountServices.Localization;
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.MainMenu;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.Profiles.Synchronization;
using TalreLin.AccountServices.TeacherAccess;
using TalreLin.AccountServices.Utilities;
using TalreLin.Accessibility;
using TalreLin.ApplicationEvents;
using TalreLin.Diagnostics.Logs.Zenject;
using TalreLin.SceneFieldUtility;
using TalreLin.Transitions;
using UnityEngine.Serialization;
using VALROVIA.Glocalization;

using ProfileManagerScriptableInstaller = TalreLin.AccountServices.Profiles.Synchronization.ProfileManagerScriptableInstaller;

namespace TalreLin.AccountServices.Installers
{
    using TalreLin.AccountServices.Diagnostics.Installers;
    using TalreLin.Commands;
    using TalreLin.AccountServices.Analytics;
    using TalreLin.Analytics;
    using static TalreLin.AccountServices.Profiles.ProfileSessionCommandManager;
    using static TalreLin.AccountServices.Profiles.ProfileSessionCommandManager.Session;
    using UnityEngine;
    using UnityEngine.Serialization;
    using global::Zenject;

    [CreateAssetMenu(
        menuName = "TalreLin/Account Services/Create AccountServicesScriptableInstaller",
        fileName = "AccountServicesScriptableInstaller"
    )]
    public class AccountServicesScriptableInstaller : ScriptableObjectInstaller
    {
        [Header("Storage")]
        [SerializeField, Tooltip("You can either install it yourself, or use a scriptable installer here")] 
        internal StorageScriptableInstaller storageScriptableInstaller;
        
        [Header("User Login Service")]
        [SerializeField, FormerlySerializedAs("mode"), InjectOptional] internal LoginAccessMode loginAccessMode;
        [SerializeField] internal LoginRefreshController.Settings loginRefreshControllerSettings;
        [SerializeField] internal BackendScriptableInstaller backendScriptableInstaller;
        [SerializeField] internal UserPlaySessionScriptableInstaller userSessionManagerInstaller;
        [SerializeField] internal List<SceneInstaller> sceneInstallers;
        
        [Header("Profile Synchronization Service")]
        [SerializeField] internal CommandScriptableObject startProfileCommand;
        [SerializeField] internal CommandScriptableObject reloadProfileCommand;
        [SerializeField] internal CommandScriptableObject quitProfileCommand;
        [SerializeField] internal ProfileManagerScriptableInstaller profileManagerInstaller;
        [SerializeField] internal ProfileStateManagerScriptableInstaller profileStateManagerInstaller;
        [SerializeField] internal ResetProgressionCommand resetProgressionCommand;
        
        [Header("Localization Service")]
        [SerializeField] internal LocaleSettings localeSettings;
        [SerializeField] internal GlocalizationScriptableInstaller glocalizationInstaller;
        [SerializeField] internal bool autoDetectDefaultLocale;
        
        [Header("Diagnostics Services")]
        [SerializeField] internal AnalyticsScriptableInstaller analyticsInstaller;
        [SerializeField] internal DiagnosticsScriptableInstaller diagnosticsInstaller;
        [SerializeField] internal FileLoggerScriptableInstaller fileLoggerInstaller;
        
        [Header("Ancillary Services")]
        [SerializeField] internal AppReleaseServiceSettings appReleaseServiceSettings;
        [SerializeField, InjectOptional] internal TalreLin.Accessibility.AccessibilityInstaller.Settings accessibilityInstallerSettings;
        [SerializeField] internal TeacherAccessScriptableInstaller teacherAccessInstaller;
        [SerializeField] internal ExplorationModeScriptableInstaller explorationModeInstaller;
        
        
        [Header("Customization"), SerializeField, InjectOptional] internal MainMenuController.Settings mainMenuSettings;
        [SerializeField] internal SceneTransitioner.Settings inGameTransitioner;
        [SerializeField] internal ScriptableSceneTransitioner defaultTransitioner;

        #region Public Properties
        public bool IsPro => loginAccessMode.IsPro;
        public LoginAccessMode LoginAccessMode => loginAccessMode;
        public SceneField StartScene => loginAccessMode.DefaultStartScene;
        public IEnumerable<SceneInstaller> SceneInstallers => sceneInstallers;
        public ProfileManagerScriptableInstaller ProfileManagerInstaller => profileManagerInstaller;
        public UserPlaySessionScriptableInstaller UserSessionManagerInstaller => userSessionManagerInstaller;
        #endregion
        
        #region Install
        /// <summary>
        /// Injecting the asset first sets its Container and optional fields, which every
        /// InstallBindings step reads.
        /// </summary>
        public void Install(DiContainer container)
        {
            container.Inject(this);
            InstallBindings();
        }
        
        /// <summary>
        /// The order matters: each HasBinding check only sees what earlier steps or outer
        /// installers have bound.
        /// </summary>
        public override void InstallBindings()
        {
            InstallStorageIfNecessary();
            InstallGlocalizationService();
            InstallLoginService();
            InstallProfileService();
            InstallDiagnosticsServices();
            InstallCustomization();
            InstallAncillaryServices();
        }
        
        private void InstallStorageIfNecessary()
        {
            // Storage is optional here; when this is unassigned, storage must be bound by other
            // means.
            storageScriptableInstaller?.Install(Container);
        }
        
        private void InstallLoginService()
        {
            this.Container.BindInstance(LoginAccessMode);
            global::Zenject.Installer<LoginRefreshController.Settings, LoginRefreshControllerInstaller>.Install(Container, loginRefreshControllerSettings);
            // Unity's Instantiate clones the backend installer, so anything it sets on itself
            // during Install lands on the clone, not the project asset.
            var instance = Instantiate(backendScriptableInstaller);
            instance.Install(Container);
            userSessionManagerInstaller.Install(Container);
        }
        
        private void InstallProfileService()
        {
            // QueueForInject defers injecting the command assets until the container processes its
            // queue, by which time this installer's bindings exist.
            Container.QueueForInject(startProfileCommand);
            Container.QueueForInject(reloadProfileCommand);
            Container.QueueForInject(quitProfileCommand);
            // The three commands are also bound together as one Settings instance, the type
            // brought in by the static usings.
            Container.BindInstance(new Settings
            {
                start = startProfileCommand,
                reload = reloadProfileCommand,
                quit = quitProfileCommand,               
            });
            profileManagerInstaller.Install(Container);
            profileStateManagerInstaller.Install(Container);
            
            // The reset command is optional; when assigned, it is bound as one shared instance
            // under its own type and all its interfaces.
            if(resetProgressionCommand != null)
            {
                Container.BindInterfacesAndSelfTo<ResetProgressionCommand>().FromInstance(resetProgressionCommand).AsSingle();
            }
        }

        private void InstallGlocalizationService()
        {
            // A second LocaleSettings binding would give two candidates for one type, so the
            // serialized value only serves as a default.
            if(!Container.HasBinding<LocaleSettings>())
            {
                this.Container.BindInstance(localeSettings);
            }

            if (autoDetectDefaultLocale)
            {
                global::Zenject.Installer<DefaultLocaleAutoDetectorInstaller>.Install(Container);
            }
            glocalizationInstaller.Install(Container);
            
            
            global::Zenject.Installer<LegacyLocalizationManagerInstaller>.Install(Container);
        }
        
        private void InstallDiagnosticsServices()
        {
            // analyticsInstaller is called directly and must be assigned; the diagnostics and file
            // logger installers are skipped when unassigned.
            analyticsInstaller.Install(Container);
            diagnosticsInstaller?.Install(Container);
            fileLoggerInstaller?.Install(Container);

            Container.BindInterfacesTo<CrashReportMetadataUpdater>().AsSingle();
        }
        
        private void InstallAncillaryServices()
        {
            // An event manager bound elsewhere is kept; otherwise a single ApplicationEventManager
            // is bound through its interfaces.
            if(!Container.HasBinding<IApplicationEventManager>())
            {
                Container.BindInterfacesTo<ApplicationEventManager>().AsSingle();
            }

            global::Zenject.Installer<AppVersionInstaller>.Install(Container);
            global::Zenject.Installer<AppReleaseServiceSettings, AppReleaseServiceInstaller>.Install(Container, appReleaseServiceSettings);
            teacherAccessInstaller.Install(Container);
            explorationModeInstaller.Install(Container);
            // The manager is built during installation, so UAP_AccessibilityManager must already
            // be bound by then. accessibilityInstallerSettings, which an injected binding may
            // replace, must be non-null.
            Container.BindInstance(new AccessibilityManager(
                Container.Resolve<UAP_AccessibilityManager>(),
                accessibilityInstallerSettings.useStub,
                accessibilityInstallerSettings.isEnabled,
                accessibilityInstallerSettings.isReaderEnabled,
                accessibilityInstallerSettings.isTouchBlockerEnabled,
                accessibilityInstallerSettings.saveEnabledState));
        }

        private void InstallCustomization()
        {
            // As with LocaleSettings, an existing MainMenuController.Settings binding wins over
            // the serialized one.
            if(!Container.HasBinding<MainMenuController.Settings>())
            {
                Container.BindInstance(mainMenuSettings);
            }

            Container.BindInstance(this.sceneInstallers.AsEnumerable());
            InstallTransition();
        }
        
        /// <summary>
        /// Overridable. The default transitioner is always bound, but SceneTransitioner is bound
        /// only when no ITransitioner exists. Being transient, each resolve builds a new one with
        /// the inGameTransitioner settings.
        /// </summary>
        protected virtual void InstallTransition()
        {
            Container.BindInstance(defaultTransitioner);

            if (Container.HasBinding<ITransitioner>())
                return;

            Container
                .BindInterfacesTo<SceneTransitioner>()
                .AsTransient()
                .WithArguments(inGameTransitioner);
        }
        #endregion
        
        private void OnEnable()
        {
            FallbackToDefaultsIfNecessary();
        }

        /// <summary>
        /// Every default comes from LoginAccessMode, so nothing happens without one; Unity's bool
        /// check also treats a destroyed asset as missing.
        /// </summary>
        private void FallbackToDefaultsIfNecessary()
        {
            // Only fallback in editor so we keep intended behaviors for production code
            if (!LoginAccessMode)
                return;
            
            if (!Application.isEditor)
                return;
            
            // A null list becomes empty so the Any() check below cannot throw.
            sceneInstallers = sceneInstallers ?? new List<SceneInstaller>();

            // Fallback to a scene installation if none is specified yet
            if (!sceneInstallers.Any() && LoginAccessMode.DefaultStartSceneController)
            {
                this.FallbackToDefaultStartSceneController();
            }
        }

        /// <summary>
        /// Overwrites the current profile manager installer with the access mode's default, so
        /// LoginAccessMode must be assigned.
        /// </summary>
        public void FallbackToDefaultProfileManager()
        {
            profileManagerInstaller = LoginAccessMode.DefaultProfileManagerInstaller;
        }

        /// <summary>
        /// Each call appends one entry pairing the access mode's start scene with its start-scene
        /// controller. FallbackToDefaultsIfNecessary calls it only on an empty list, so that path
        /// adds exactly one entry.
        /// </summary>
        public void FallbackToDefaultStartSceneController()
        {
            sceneInstallers = sceneInstallers ?? new List<SceneInstaller>();
            
            sceneInstallers.Add(new SceneInstaller
            {
                sceneField = LoginAccessMode.DefaultStartScene,
                installers = new List<ScriptableObjectInstaller>(new []
                {
                    LoginAccessMode.DefaultStartSceneController
                }),
            });
        }
        
        /// <summary>
        /// Pairs one scene with the scriptable installers listed for it; serializable so the list
        /// can be edited on the asset.
        /// </summary>
        [Serializable]
        public class SceneInstaller
        {
            public SceneField sceneField;
            public List<ScriptableObjectInstaller> installers;
        }
    }
}
