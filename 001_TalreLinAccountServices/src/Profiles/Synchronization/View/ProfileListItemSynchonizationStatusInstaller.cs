/*
 * Adds a synchronization status controller to a profile list item when a synchronizer is
 * available, and hides the status view otherwise.
 */
using Ralvania.Profiles;
using Ralvania.Synchronization;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Synchronization.View
{
    public class ProfileListItemSynchonizationStatusInstaller : Installer<ProfileListItemSynchonizationStatusInstaller>
    {
        [InjectOptional]
        private ISynchronizationStatusView statusView;

        [InjectOptional]
        private ISynchronizer<IProfile> synchronizer;


        public override void InstallBindings()
        {
            if (synchronizer != null)
            {
                // The profile synchronizer is bound again as the non-generic ISynchronizer, so
                // bindings such as the controller below can resolve it.
                Container
                    .Bind<ISynchronizer>()
                    .FromInstance(synchronizer);
                Container
                    .BindInterfacesTo<SynchronizationStatusViewController>()
                    .AsSingle();
            }
            else
            {
                // With no synchronizer there is no status to show; a missing view is tolerated.
                statusView?.SetVisible(false);
            }
        }
    }
}
