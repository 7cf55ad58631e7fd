/*
 * Zenject placeholder factory that builds a ProfileListItemView from an ISynchronizer of IProfile.
 */
using Ralvania.Profiles;
using Ralvania.Synchronization;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Views
{
    public class ProfileWithSynchronizationFactory : PlaceholderFactory<ISynchronizer<IProfile>, ProfileListItemView>
    {
    }
}
