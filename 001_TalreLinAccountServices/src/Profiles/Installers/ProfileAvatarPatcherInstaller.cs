/*
 * Registers ProfileSettingsPatcher in the Zenject container as one shared instance, bound under
 * each interface it implements.
 */
using Zenject;

namespace TalreLin.AccountServices.Profiles.Installers
{
    public class ProfileAvatarPatcherInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesTo<ProfileSettingsPatcher>().AsSingle();
        }
    }
}
