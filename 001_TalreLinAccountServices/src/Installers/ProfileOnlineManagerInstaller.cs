using System;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.Profiles.Synchronization;
using TalreLin.AccountServices.Profiles.Synchronization.CloudStorage;
using TalreLin.AccountServices.Profiles.Synchronization.Triggers;
using Ralvania.Profiles;
using Ralvania.Profiles.Service;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization;
using Ralvania.Synchronization;
using UnityEngine;
using Zenject;

using ProfileSynchronizerManager = TalreLin.AccountServices.Profiles.Synchronization.ProfileSynchronizerManager;

namespace TalreLin.AccountServices.Installers
{
    /// <summary>
    /// Profile manager of the online modes: each profile is synchronized with its metadata and
    /// state blobs in the cloud storage (through a per-profile token) and with the user backend,
    /// on resume and on state commits; sessions run the profile session commands.
    /// </summary>
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create ProfileOnlineManagerInstaller", fileName = "ProfileOnlineManagerInstaller")]
    public class ProfileOnlineManagerInstaller : ProfileManagerScriptableInstaller
    {
        [SerializeField] private int capacity = 10;
        [SerializeField] private string cloudStorageUri;
        [SerializeField] private CloudStorageSynchronizer.Settings synchronizerSettings;
        [SerializeField] private SynchronizeOnResumeTrigger.Settings synchronizeOnResumeSettings;
        [SerializeField] private ProfileSyncStorageOnResume.Settings syncStorageOnResumeSettings;

        [InjectOptional] private DebugSettings debugSettings;

        protected override void InstallProfileManager()
        {
            if (debugSettings != null)
            {
                synchronizerSettings.debug = debugSettings.debug;
            }

            Container.Bind<IProfileService>().To<ProfileUserService>().AsSingle();
            // A product binds its own resource folder before the account services.
            if (!Container.HasBinding<IProfileCloudResourcePathProvider>())
            {
                Container.BindInterfacesTo<ApplicationBundleIdentifierCloudResourcePathProvider>().AsSingle();
            }

            // Each profile's storage gets its own front-end proxy, authenticated with that profile's token.
            Container.Bind<IAuthenticableCloudStorageService>().To<AuthenticableCloudStorageFrontEndProxyService>().AsTransient().WithArguments(cloudStorageUri);
            Container.BindIFactory<IProfile, ICloudStorageServiceWithRefreshableToken>().To<ProfileCloudStorageService>();
            Container.BindInstance(synchronizerSettings);
            Container.BindInstance(synchronizeOnResumeSettings);
            Container.BindInstance(syncStorageOnResumeSettings);

            Container.BindIFactory<IProfile, ISynchronizer<IProfile>>().To<ProfileMetadataCloudSynchronizer>().WhenInjectedInto<ProfileSynchronizer>();
            Container.BindIFactory<IProfile, ISynchronizer<IProfile>>().To<ProfileStateCloudSynchronizer>().WhenInjectedInto<ProfileSynchronizer>();
            Container.BindIFactory<IProfile, ISynchronizer<IProfile>>().To<ProfileUserBackendSynchronizer>().WhenInjectedInto<ProfileSynchronizer>();
            Container.BindIFactory<IProfile, ISynchronizer<IProfile>>().To<ProfileSynchronizer>().WhenInjectedInto<ProfileSynchronizerManager>();

            // The whole profile syncs on resume after a long sleep; its state also on each commit,
            // and on resume while it is played.
            Container.Bind<ISynchronizationTrigger>().To<SynchronizeOnResumeTrigger>().AsTransient().WhenInjectedInto<ProfileSynchronizer>();
            Container.Bind<ISynchronizationTrigger>().To<ProfileSyncStorageOnResume>().AsTransient().WhenInjectedInto<ProfileStateCloudSynchronizer>();
            Container.Bind<ISynchronizationTrigger>().To<ProfileSyncStorageOnStateChanged>().AsTransient().WhenInjectedInto<ProfileStateCloudSynchronizer>();

            Container.BindInterfacesAndSelfTo<ProfileSynchronizerManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<SyncProfileManager>().AsSingle().WithArguments((IProfileManager)new ProfileManager(capacity));
            Container.BindInterfacesTo<ProfileManagerStorer>().AsSingle();
        }

        protected override void InstallProfileSessionManager()
        {
            Container.BindIFactory<IProfile, IProfileSession>().To<ProfileSessionCommandManager.Session>().AsSingle();
            Container.BindInterfacesAndSelfTo<ProfileSessionCommandManager>().AsSingle();
        }

        /// <summary>
        /// Bound by the product menu: logs what the profile synchronizers do.
        /// </summary>
        [Serializable]
        public class DebugSettings
        {
            public bool debug;
        }
    }
}
