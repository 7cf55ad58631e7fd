/*
 * Binds the controller multiplexer and the shared, student and teacher login access controllers as
 * singletons. ILoginAccessController is bound three times, each binding limited to one consumer.
 * All three bindings resolve to the single LoginAccessController instance, so the multiplexer,
 * student controller and teacher controller share one underlying controller.
 */
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Login.Controllers;
using Ralvania.Profiles;
using UnityEngine;
using VALROVIA.LoginAccess;
using Zenject;

namespace TalreLin.AccountServices.Installers
{
    [CreateAssetMenu(
        menuName = "TalreLin/Account Services/Create " + nameof(LoginAccessControllerScriptableInstaller),
        fileName = nameof(LoginAccessControllerScriptableInstaller)
    )]
    public class LoginAccessControllerScriptableInstaller : StandaloneScriptableInstaller<ILoginAccessController>
    {
        public override void InstallBindings()
        {
            Container
                .BindInterfacesAndSelfTo<LoginAccessControllerMultiplexer>()
                .AsSingle();
            
            Container
                .Bind<VALROVIA.LoginAccess.LoginAccessController>()
                .AsSingle();
            
            Container
                .Bind<StudentLoginAccessController>()
                .AsSingle();
             
            Container
                .Bind<TeacherLoginAccessController>()
                .AsSingle();

            // FromResolve reuses the singleton registered above instead of creating a new one. The
            // WhenInjectedInto conditions keep these three bindings from clashing, while other
            // consumers get no ILoginAccessController from this installer.
            Container
                .Bind<ILoginAccessController>()
                .To<VALROVIA.LoginAccess.LoginAccessController>()
                .FromResolve()
                .WhenInjectedInto<LoginAccessControllerMultiplexer>();
            ;
            
            Container
                .Bind<ILoginAccessController>()
                .To<VALROVIA.LoginAccess.LoginAccessController>()
                .FromResolve()
                .WhenInjectedInto<StudentLoginAccessController>()
                ;

            Container
                .Bind<ILoginAccessController>()
                .To<VALROVIA.LoginAccess.LoginAccessController>()
                .FromResolve()
                .WhenInjectedInto<TeacherLoginAccessController>()
                ;
        }
    }
}
