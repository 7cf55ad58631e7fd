/*
 * Installs the bindings for a profile list item that shows sync status. The injected synchronizer
 * and its profile are bound as instances, one ProfileViewRefresher is added, and the status
 * installer then runs on the same container.
 */
using TalreLin.AccountServices.Profiles.Controller;
using Ralvania.Profiles;
using Ralvania.Synchronization;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Synchronization.View
{
    public class ProfileListItemViewWithSynchronizationInstaller : Installer<ProfileListItemViewWithSynchronizationInstaller>
    {
        [Inject]
        private ISynchronizer<IProfile> profileSynchronizer;

        public override void InstallBindings()
        {
            // Binds the synchronizer's profile so that item components can receive the IProfile
            // directly.
            Container.BindInstance(profileSynchronizer.Entity);
            Container.BindInstance(profileSynchronizer);
            
            Container.BindInterfacesAndSelfTo<ProfileViewRefresher>().AsSingle();
            
            ProfileListItemSynchonizationStatusInstaller.Install(Container);
        }
    }
}
