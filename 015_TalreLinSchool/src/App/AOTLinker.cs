/*
 * Keeps concrete service, stub, controller, analytics and logging types from being removed by
 * Unity's managed code stripping. The single method marked Preserve writes a constructor call for
 * each type, often nesting further constructors as arguments, so the linker sees a static
 * reference to every one of them. The objects built are discarded at once: the references matter,
 * not the instances. This helps with types that may only ever be created through reflection by the
 * Zenject container.
 */
using TalreLin.AccountServices.AppVersion.Releases;
using TalreLin.AccountServices.Backend;
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Login.Controllers;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.Profiles.Synchronization;
using TalreLin.AccountServices.Profiles.Synchronization.CloudStorage;
using TalreLin.AccountServices.Profiles.Synchronization.Triggers;
using TalreLin.AccountServices.Storage;
using TalreLin.AccountServices.UserSession;
using TalreLin.Analytics;
using TalreLin.ApplicationEvents;
using TalreLin.Diagnostics.Logs.Zenject;
using TalreLin.Diagnostics.Reports;
using TalreLin.School.Products;
using TalreLin.School.Profiles;
using TalreLin.Zenject.SceneContextHierarchy;
using UniRx;
using UnityEngine.Scripting;
using Zenject;
using VALROVIA.Backend.UserBackend;
using VALROVIA.Backend.UserBackend.Stubs;
using VALROVIA.LoginAccess;
using BackendTesting = VALROVIA.Backend.UserBackend.Testing;
using VALROVIA.Backend.OAuth;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using VALROVIA.Persistence;
using Ralvania.Profiles.Synchronization;
using Ralvania.CloudStorage.SasProvider;
using Ralvania.CloudStorage.Stubs;
using ProfileSessionManager = TalreLin.School.Profiles.ProfileSessionManager;
using ProfileSynchronizerManager = Ralvania.Profiles.Synchronization.ProfileSynchronizerManager;

namespace TalreLin.School.App
{
    public static class AOTLinker
    {
        /// <summary>
        /// Preserve keeps this method from being stripped; without it, the method and every
        /// reference inside it could be removed together.
        /// </summary>
        [Preserve]
        static void AOTPatch()
        {
            // Interface casts and nested calls let one expression reference SyncProfileManager,
            // ProfileManager, ProfileUserService, UserStudentService and the stub synchronizer
            // factory at once.
            new SyncProfileManager(
                (IProfileManager) new ProfileManager(10),
                (Ralvania.Profiles.Service.IProfileService) new ProfileUserService(new UserStudentService("", null)),
                new ProfileSynchronizerManager(new ProfileSynchronizerFactoryStub()));

            // Real services and their testing stubs are listed in pairs so that both kinds keep
            // their constructors.
            new ActivityReportService("", null);
            new BackendTesting.ActivityReportServiceStub(new BackendTesting.BackendStub(), new BackendTesting.AuthenticatorStub(true), new BackendTesting.NetworkStub());

            // Nesting reaches UserServiceAdapter, UserTypeManager and both the student and teacher
            // user services through the login controller.
            new LoginAccessController(null, new UserServiceAdapter(new UserTypeManager(null, null, UserType.Student), new UserStudentService("", null), new UserTeacherService("", null)), null, new LoginAccessController.Settings());

            new GroupService("", null);
            new GroupServiceStub(
                new BackendTesting.BackendStub(), 
                new BackendTesting.AuthenticatorStub(true), 
                new BackendTesting.NetworkStub());

            new ExternalAuthorizationProviderService("", null);

            new ExternalAuthorizationProviderStub();

            new ProfileUserService(new UserStudentService("", null));

            new AppReleaseService();
            new AppReleaseServiceStub();


            // Covers the SAS-based cloud storage chain: the service, its token-based SAS provider
            // and the blob storage service.
            new CloudStorageSasService(
                new SasProviderWithAuthTokenService("", "", 20),
                new BlobStorageService(20));

            new AuthenticableCloudStorageServiceStub("", new NetworkStub(0.05f), new CloudStorageStub());
            new ProfileCloudStorageService(new Profile(), null, new OAuthenticator(null), new ExternalAuthorizationProviderService(null, null));
            new AuthenticableCloudStorageFrontEndProxyService(null, 20);


            // The alias at the top resolves this to the Ralvania synchronizer manager, here built
            // with its real factory instead of the stub factory used above.
            new ProfileSynchronizerManager(new ProfileSynchronizerFactory(null, null));

            new SynchronizeOnResumeTrigger(new ApplicationEventManager(null), new SynchronizeOnResumeTrigger.Settings());
            // ProfileSessionManager is the School.Profiles type named by the alias, so its nested
            // Session class is kept as well.
            new ProfileSessionManager.Session(new SceneContextLoader(null, new SceneContextRegistry(), null), new Profile(), null, null);
            new ProfileSyncStorageOnStateChanged(new ProfileSessionManager(new ProfileManager(), null));
            new ProfileUserBackendSynchronizer(null, null, null, null, null, null, null);
            new ProfileStateCloudSynchronizer(new ProductProfileCloudResourcePathProvider(null), new Profile(), null, null, null, null, null);
            new ProfileStateManager(new ProfileSessionManager.Session(null, null, null, null), new DataStorageManager(null, null), new ProductInfo(), null);
            new ProfileSyncStorageOnResume(null, null, null, null, null);


            new ConnectionChecker(null);
            new JsonSerializor();
            new AuthenticatorBinder(null, null);
            new UserPlaySessionManager(null,  new UserStudentPlaySessionManager(null, null, null), new UserTeacherPlaySessionManager(null));
            // One expression covers the multiplexer, the student, teacher and base login
            // controllers, file-based storage and the connection checker.
            new LoginAccessControllerMultiplexer(new FileBaseDataStorage(new ObjectFileStorer(null, null, false)), null, null, new ConnectionChecker(new ConnectionChecker.Settings()), new StudentLoginAccessController(null, null, null, null, null, null), new TeacherLoginAccessController(null, null, null, null, null), new LoginAccessController(null, null, null, null), null, null);
            new ObservableWebRequestHandler();
            new DebugLogAnalytics();
            new AmplitudeAnalytics();


            new ClaimService(null, null);
            new ClaimServiceStub(new BackendTesting.BackendStub(), new BackendTesting.AuthenticatorStub(true), new BackendTesting.NetworkStub());

            new DiagnosticsReporter(new DiagnosticsReporter.Settings(), new DiagnosticsFolderReportBuilder(new DiagnosticsFolderReportBuilder.Settings()));
            // Fully qualified to reach the AccountServices diagnostics builder, which is a
            // different type from the DiagnosticsFolderReportBuilder reached through the imports
            // on the line above.
            new TalreLin.AccountServices.Diagnostics.DiagnosticsFolderReportBuilder(new DiagnosticsFolderReportBuilder.Settings(), null, new UserTypeManager(null, null, UserType.NA), new ProfileSessionManagerStub(null));


            // Both loggers and both of their installers are kept here.
            new FileLogger(null);
            new FileLoggerInstaller(null);
            new ApplicationLogger(null, null);
            new ApplicationLoggerInstaller(null);
        }
    }
}
