using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Zenject;

namespace TalreLin.School.Profiles
{
    /// <summary>
    /// Binds, in a profile context, the profile it plays (the current one of the profile manager) and that profile's
    /// session, so that the profile storage and services of the context act on them.
    /// </summary>
    public class ProfileSessionInstaller : Installer<ProfileSessionInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<IProfile>().FromMethod(context => context.Container.Resolve<IProfileManager>().Current).AsSingle();
            Container.Bind<IProfileSession>()
                .FromMethod(context => context.Container.Resolve<IProfileSessionManager>().GetOrCreate(context.Container.Resolve<IProfile>()))
                .AsSingle();
        }
    }
}
