/*
 * Binds the offline profile stack. A fixed-capacity ProfileManager is wrapped by
 * SyncProfileManager, the profile service is a stub, and every profile's synchronizer comes from
 * the ProfileSynchronizerStub factory. Sessions are bound exactly as in
 * ProfileOnlineManagerInstaller.
 */
using Ralvania.Profiles;
using Ralvania.Profiles.Service;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Storage;
using Ralvania.Profiles.Synchronization;
using Ralvania.Synchronization;
using TalreLin.AccountServices.Installers;
using UnityEngine;
using VALROVIA.Core;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Synchronization
{
    /// <summary>
    /// Profile manager of the offline mode: profiles are kept in the local storage, the profile
    /// service and the synchronizers are the stubs, and sessions run the profile session commands.
    /// </summary>
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create OfflineProfileManagerScriptableInstaller", fileName = "OfflineProfileManagerScriptableInstaller")]
    public class OfflineProfileManagerScriptableInstaller : ProfileManagerScriptableInstaller
    {
        /// <summary>
        /// Passed to the ProfileManager built below; it has the same default as the online
        /// installer's capacity.
        /// </summary>
        [SerializeField] private int capacity = 10;

        protected override void InstallProfileManager()
        {
            var manager = new ProfileManager(capacity);
            Container.Bind<IProfileService>().FromInstance(new ProfileServiceStub(0f));
            Container.BindIFactory<IProfile, ISynchronizer<IProfile>>().To<ProfileSynchronizerStub>().AsSingle();
            Container.BindInterfacesAndSelfTo<ProfileSynchronizerManager>().AsSingle();
            // The cast to IProfileManager makes WithArguments match the constructor parameter of
            // that interface type rather than the concrete ProfileManager.
            Container.BindInterfacesAndSelfTo<SyncProfileManager>().AsSingle().WithArguments((IProfileManager)manager);
            // Bound by interfaces only, so ProfileManagerStorer itself cannot be resolved by its
            // class.
            Container.BindInterfacesTo<ProfileManagerStorer>().AsSingle();
        }

        protected override void InstallProfileSessionManager()
        {
            // This is identical to the online installer; only the profile manager side differs
            // between the two modes.
            Container.BindIFactory<IProfile, IProfileSession>().To<ProfileSessionCommandManager.Session>().AsSingle();
            Container.BindInterfacesAndSelfTo<ProfileSessionCommandManager>().AsSingle();
        }
    }
}
