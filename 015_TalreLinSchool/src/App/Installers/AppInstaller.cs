/*
 * Builds the application-wide Zenject container, then starts the app's runtime services.
 * InstallBindings registers logging, scene-loading, storage, account, achievement, configuration,
 * entity and localization services, mostly as singletons, and runs nested installers along the
 * way. Child contexts get their own copies of the scene-loading bindings. Start then resolves
 * analytics and the touch manager from the finished container and sets the frame rate and logger
 * channels. Update ticks the touch and sound managers every frame, and it depends on Start having
 * assigned touchManager.
 */
using System.Diagnostics;
using TALRETRA.Utils;
using TalreLin.AccountServices.Installers;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.Transitions;
using TalreLin.AccountServices.Utilities;
using TalreLin.Analytics;
using TalreLin.ApplicationEvents;
using TalreLin.Diagnostics.Logs;
using TalreLin.MemoryInfoTool;
using TalreLin.School.Activities.NumberlineStrategy_Sandbox.Achievements;
using TalreLin.School.Activities.SushiArray_Sandbox.Achievements;
using TalreLin.School.Core;
using TalreLin.School.Core.Achievements.Loaders;
using TalreLin.School.Core.Achievements.Adapter;
using TalreLin.School.Core.Configs;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.TagIcons;
using TalreLin.School.Core.Tools.Pipes;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Diagnostics;
using TalreLin.School.Demo;
using TalreLin.School.Localization.Bridge;
using TalreLin.School.Products;
using TalreLin.School.Storage;
using TalreLin.School.Utilities;
using TalreLin.Entities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Consolation;
using TalreLin.AccountServices.Localization;
using TalreLin.AccountServices.Storage;
using TalreLin.Zenject.SceneContextHierarchy;
using TalreLin.Transitions;
using Ralvania.Profiles;
using UniRx;
using UnityEngine;
using VALROVIA.Achievements;
using VALROVIA.Glocalization.Plugin;
using VALROVIA.Persistence;
using VALROVIA.ScreenOrientationManagement;
using Zenject;
using Debug = UnityEngine.Debug;

namespace TalreLin.School.App.Installers
{
    /// <summary>
    /// Installer that initializes the project specific Installers
    /// Initializes the global scene context
    /// </summary>
    public class AppInstaller : MonoInstaller
    {
        /// <summary>
        /// Required from an enclosing context and injected before InstallBindings runs, because the
        /// product name builds the log path and is sent to analytics.
        /// </summary>
        [Inject] IProductInfo productInfo;
        [Inject] ProductEnvironmentSettings productEnvironmentSettings;

        /// <summary>
        /// Optional: it stays null when no backend settings are bound, which is why the isDev
        /// forwarding below is guarded.
        /// </summary>
        [InjectOptional] BackendScriptableInstaller.Settings backendSettings;
        [Inject(Optional = true)] [SerializeField] AccountServicesScriptableInstaller accountServicesInstaller;
        [SerializeField] DataStorageManager.Settings dataStorageManagerSettings;

        [SerializeField] SceneContextLoaderSynchronizerTransitioner.Settings sceneContextLoaderSettings;

        [SerializeField] ConsoleDisplay consoleDisplay;
        [SerializeField] ColorBundle colorBundle;
        [SerializeField] TalreLin.School.Core.TagIcons.TagIconBundle tagIconBundle;

        /// <summary>
        /// Assigned in Start by resolving it from the container, not by injection; Update relies on
        /// it being set.
        /// </summary>
        MultiTouchMgr touchManager;

        public override void InstallBindings()
        {
            // The log file sits at persistentDataPath/<product name>/debugger.log with a maxSize
            // of 1024 * 1024 = 1,048,576, and it is bound once so every FileLogger shares these
            // values.
            Container
                .Bind<FileLogger.Settings>()
                .FromInstance(new FileLogger.Settings
{
                    filePath = Path.GetFullPath(
                        Path.Combine(Application.persistentDataPath,
                            productInfo.Name,
                            "debugger.log")),
                    maxSize = 1024 * 1024,
                })
                .AsSingle();

            // Sets up UniRx's MainThreadDispatcher here, while installation is still running on
            // Unity's main thread.
            MainThreadDispatcher.Initialize();
            Container.BindInterfacesAndSelfTo<ApplicationEventManager>().AsSingle();
            Container.BindInterfacesTo<ApplicationQuitController>().AsSingle();

            // One SceneContextLoader per container: CopyIntoAllSubContainers gives each child
            // context its own copy of this binding instead of sharing the parent's instance.
            Container.Bind<SceneContextLoader>().ToSelf().AsSingle().CopyIntoAllSubContainers();

            // Exposes the loader as ISceneContextLoader only to the transitioner, resolving the
            // SceneContextLoader instance already bound in that container rather than creating
            // another.
            Container.Bind<ISceneContextLoader>()
                .To<SceneContextLoader>()
                .FromResolve()
                .WhenInjectedInto<SceneContextLoaderSynchronizerTransitioner>()
                .CopyIntoAllSubContainers();

            Container
                .BindInterfacesAndSelfTo<SceneContextLoaderSynchronizerTransitioner>()
                .AsSingle()
                .WithArguments(sceneContextLoaderSettings)
                .CopyIntoAllSubContainers();
            // Transient, so each consumer of its interfaces gets a fresh SceneTransitioner.
            Container
                .BindInterfacesTo<SceneTransitioner>()
                .AsTransient();

            Debug.Log("===> Start Application");
            Debug.Log($"===> Graphics: device: {SystemInfo.graphicsDeviceName}, vendor: {SystemInfo.graphicsDeviceVendor}, version: {SystemInfo.graphicsDeviceVersion}, type: {SystemInfo.graphicsDeviceType}");

            // Clears the default parent, so GameObjects this container instantiates are not placed
            // under a parent transform.
            Container.DefaultParent = null;
            Container.Bind<MonoBehaviour>().FromInstance(this); // For coroutines

            Container.Bind<ExternalResources>().ToSelf().AsSingle();
            Container.Bind<ExternalApplicationLauncher>().ToSelf().AsSingle();
            Container.Bind<ConsoleDisplay>().FromInstance(consoleDisplay);

            Container.BindInterfacesTo<UnobservedTaskExceptionHandler>().AsSingle();

            Container.BindInterfacesTo<SceneLoadingLogger>().AsSingle();

            // Changes the injected backend settings object in place so the backend follows the
            // product's dev flag.
            if (backendSettings != null)
            {
                Debug.Log($"===> AppInstaller: forward productEnvironmentSettings.isDev {productEnvironmentSettings.isDev} to backendSettings.isDev {backendSettings.isDev}");
                backendSettings.isDev = productEnvironmentSettings.isDev;
            }

            Installer<ScreenOrientationManagerInstaller>.Install(Container);

            Container.BindInterfacesAndSelfTo<JsonUtilitySerializer>().AsSingle();

            // The storage manager settings come from the inspector and are passed to their
            // installer as its install argument.
            Installer<DataStorageManager.Settings, DataStorageManagerInstaller>.Install(Container, dataStorageManagerSettings);
            Installer<AppDataStorageInstaller>.Install(Container);

            Installer<MemoryMonitorInstaller>.Install(Container);

            Container.BindInterfacesTo<ProductProfileCloudResourcePathProvider>().AsSingle();
            // The scriptable account-services installer adds its bindings to this same container.
            accountServicesInstaller.Install(Container);

            // The loader types are passed as the installer's argument, and a loader type left out
            // of this list is not given to that installer.
            Installer<IEnumerable<Type>, AchievementLoaderInstaller>.Install(Container,
                new List<Type>
                    {
                        typeof(AchievementSushiArrayLoader),
                        typeof(AchievementNumberLineStrategySolveLoader),
                        typeof(AchievementNumberLineStrategyReproduceLoader),
                        typeof(AchievementTextBasedLoader),
                        typeof(AchievementMultBoxLoader),
                        typeof(AchievementPlaceValueLoader),
                        typeof(AchievementSushiLoader),
                        typeof(AchievementLongAdditionLoader),
                        typeof(AchievementNoomFenceLoader),
                        typeof(AchievementGroupingMachineLoader),
                        typeof(AchievementGeometryBoardLoader),
                        typeof(AchievementGeometryBoardShapeLoader),
                        typeof(AchievementGeometryBoardMoveDataLoader),
                        typeof(AchievementResourceLoader),
                    }
            );

            Container.BindInterfacesAndSelfTo<ConfigManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<SessionCodeManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<EntityManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<EntitySystemManager>().AsSingle();
            Container.Bind<MultiTouchMgr>().AsSingle();
            Container.BindInterfacesAndSelfTo<ColorBundle>().FromInstance(colorBundle);
            Container.Bind<TagIconBundle>().FromInstance(tagIconBundle);
            // Queues the inspector-assigned bundle so the container injects its members during
            // initialization, since the container did not create it.
            Container.QueueForInject(tagIconBundle);

            Container.Bind<ValueableBk>().AsSingle();
            Container.Bind<PipeVlbBk>().AsSingle();
            Container.Bind<ConfigBypasser>().AsSingle();
            Container.Bind<DemoManager>().AsSingle();
            Container.Bind<PedagogyManager>().AsSingle();
            // Built by the container as a plain singleton rather than supplied from the inspector.
            Container.Bind<PedagogyManager.Settings>().AsSingle();

            Container.BindInterfacesAndSelfTo<ProductLocalizationLoader>().AsSingle();
            Container.BindInterfacesTo<ThreadLocaleHandler>().AsSingle();
            Container.BindInterfacesTo<SoundLocaleHandler>().AsSingle();
            Container.BindInterfacesTo<ProfileLocaleManager>().AsSingle();

            Installer<TalreLin.School.Demo.DemoManagerInstaller>.Install(Container);
        }

        public override void Start()
        {
            // Reports launch time as seconds since startup, formatted by TimeSpan: 4.5 seconds
            // becomes "00:00:04.5000000".
            Container.Resolve<IAnalytics>().LogEvent(
                "Calculate Launch Time",
                new Dictionary<string, object> { { "time", TimeSpan.FromSeconds(Time.realtimeSinceStartup).ToString() } }
            );

            Container.Resolve<IAnalytics>().SetUserProperty("product", productInfo.Name);

            // Mutes these two channels of the static logger for the whole app.
            TALRETRA.Utils.Logger.ActiveChannel("Solver", false);
            TALRETRA.Utils.Logger.ActiveChannel("Simplification", false);

            // Requests 30 frames per second for the whole app.
            Application.targetFrameRate = 30;

            touchManager = Container.Resolve<MultiTouchMgr>();
            // Registers these named layers with the touch manager as ignored for touch.
            touchManager.RegisterIgnoredLayer("IgnoreTouch", "Packer", "Avoidance", "Nums", "Born",  "SushiMerger", "Sushi");
        }

        void Update()
        {
            // Both managers are ticked once per frame from this installer's Update.
            touchManager.Tick();
            NbrSoundMgr.Update();

            // The Space key toggles full-screen mode through AppUtils.CrthTouchDown.
            if (AppUtils.CrthTouchDown(KeyCode.Space))
            {
                Screen.fullScreen = !Screen.fullScreen;
            }
        }
    }
}
