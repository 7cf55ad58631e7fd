/*
 * Registers the list item factory so that each created ProfileListItemView comes from a new prefab
 * instance with its own subcontainer. ProfileListItemViewInstaller sets up that subcontainer using
 * the IProfile passed to Create.
 */
using TalreLin.AccountServices.Profiles.Views;
using Ralvania.Profiles;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Synchronization.View
{
    public class ProfileListItemViewFactoryInstaller : MonoInstaller
    {
        [UnityEngine.SerializeField]        
        private ProfileListItemView profileListItemViewPrefab;
        
        
        public override void InstallBindings()
        {
            Container
                .BindFactory<IProfile, ProfileListItemView, ProfileListItemView.Factory>()
                .FromSubContainerResolve()
                .ByNewPrefabInstaller<ProfileListItemViewInstaller>(profileListItemViewPrefab);
        }
    }
}
