/*
 * Binds UserPlaySessionManager's interfaces as a singleton and gives it its student and teacher
 * helpers. Both helper bindings apply only when injected into UserPlaySessionManager, so no other
 * class resolves them from this container. The teacher slot receives School's derived
 * UserTeacherPlaySessionManager in place of the account-services type.
 */
using TalreLin.AccountServices.Installers;
using TalreLin.AccountServices.UserSession;
using TalreLin.School.UserSession;
using UnityEngine;
using Zenject;

namespace TalreLin.School.App.Installers
{
    [CreateAssetMenu(
        menuName = "TalreLin/School/Create UserOnlinePlaySessionManagerInstaller",
        fileName = "UserOnlineSessionManagerInstaller",
        order = 0)]
    public class UserOnlinePlaySessionManagerInstaller : UserPlaySessionScriptableInstaller
    {

        public override void InstallBindings()
        {
            Container.Bind<TalreLin.AccountServices.UserSession.UserStudentPlaySessionManager>().ToSelf().AsSingle().WhenInjectedInto<UserPlaySessionManager>();
            Container.Bind<TalreLin.AccountServices.UserSession.UserTeacherPlaySessionManager>().To<TalreLin.School.UserSession.UserTeacherPlaySessionManager>().AsSingle().WhenInjectedInto<UserPlaySessionManager>();
            Container.BindInterfacesTo<UserPlaySessionManager>().AsSingle();
        }
    }
}
