/*
 * Registers the login access controllers in the Zenject container as singletons: the multiplexer,
 * the base LoginAccessController, the profile storage retriever, and the student and teacher
 * controllers, with TeacherLoginAccessController supplied by SchoolTeacherLoginAccessController.
 * Conditional ILoginAccessController bindings then give the multiplexer and both role controllers
 * the one shared LoginAccessController.
 */
using TalreLin.AccountServices.Installers;
using TalreLin.AccountServices.Login;
using TalreLin.School.LoginAccess;
using TalreLin.School.Profiles;
using UnityEngine;
using VALROVIA.LoginAccess;
using Zenject;

namespace TalreLin.School.Installers
{
    [CreateAssetMenu(menuName="TalreLin/Account Services/Create SchoolLoginAccessControllerScriptableInstaller", fileName="SchoolLoginAccessControllerScriptableInstaller")]
    public class SchoolLoginAccessControllerScriptableInstaller : StandaloneScriptableInstaller<ILoginAccessController>
    {
        public override void InstallBindings()
        {
            // BindInterfacesAndSelfTo also exposes the multiplexer under each interface it
            // implements, all resolving to this single instance.
            Container.BindInterfacesAndSelfTo<LoginAccessControllerMultiplexer>().AsSingle();

            Container.Bind<LoginAccessController>().AsSingle();
            Container.BindInterfacesAndSelfTo<ProfileStorageRetriever>().AsSingle();
            Container.Bind<StudentLoginAccessController>().AsSingle();
            Container.Bind<TeacherLoginAccessController>().To<SchoolTeacherLoginAccessController>().AsSingle();

            //When I get the ILoginAccessController I want to get the LoginAccessController instance
            Container.Bind<ILoginAccessController>().To<LoginAccessController>().FromResolve().WhenInjectedInto<LoginAccessControllerMultiplexer>();
            // FromResolve reuses the AsSingle LoginAccessController bound above instead of
            // building another one.
            Container.Bind<ILoginAccessController>().To<LoginAccessController>().FromResolve().WhenInjectedInto<StudentLoginAccessController>();
            Container.Bind<ILoginAccessController>().To<LoginAccessController>().FromResolve().WhenInjectedInto<TeacherLoginAccessController>();
        }
    }
}
