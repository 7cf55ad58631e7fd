/*
 * Chooses which user view controller the container provides by comparing the injected access mode
 * with two serialized mode assets. Full login gets the synchronized controller, teacher-only gets
 * the plain one, and any other mode binds neither.
 */
using TalreLin.AccountServices.Installers;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Login.Views
{
    public class LoginAccessUserViewControllerInstaller : MonoInstaller
    {
        [SerializeField]
        private LoginAccessMode fullLogin;

        [SerializeField]
        private LoginAccessMode teacherOnly;
        
        [Inject]
        private LoginAccessMode loginAccessMode;
        
        public override void InstallBindings()
        {
            if (loginAccessMode == fullLogin)
            {
                Container.BindInterfacesTo<LoginAccessSynchronizedUserViewController>().AsSingle();
            }
            else if (loginAccessMode == teacherOnly)
            {
                Container.BindInterfacesTo<LoginAccessUserViewController>().AsSingle();
            }
        }
    }
}
