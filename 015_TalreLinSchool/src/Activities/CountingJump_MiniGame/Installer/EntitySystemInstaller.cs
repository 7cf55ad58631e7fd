/*
 * Binds one shared EntityManager and one shared EntitySystemManager, each under its own type and
 * every interface it implements.
 */
using TalreLin.Entities;
using Zenject;

namespace TalreLin.School.Activities.CountingJump_MiniGame.Installer
{
    public class EntitySystemInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<EntityManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<EntitySystemManager>().AsSingle();
        }
    }
}
