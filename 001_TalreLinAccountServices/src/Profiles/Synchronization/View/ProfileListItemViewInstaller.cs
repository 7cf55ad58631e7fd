/*
 * Fills a list item's subcontainer with its profile and with one ProfileViewRefresher bound to all
 * its interfaces and to itself.
 */
using TalreLin.AccountServices.Profiles.Controller;
using Ralvania.Profiles;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Synchronization.View
{
    public class ProfileListItemViewInstaller : Installer<ProfileListItemViewInstaller>
    {
        [Inject]
        private IProfile profile;
        
        
        public override void InstallBindings()
        {
            // Binding the injected profile again exposes it to bindings made in this container,
            // including the refresher.
            Container
                .BindInstance(profile);
            
            Container
                .BindInterfacesAndSelfTo<ProfileViewRefresher>()
                .AsSingle();
        }
    }
}
