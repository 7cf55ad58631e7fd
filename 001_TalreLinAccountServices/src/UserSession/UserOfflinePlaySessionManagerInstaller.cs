/*
 * A scriptable installer, creatable from the asset menu, that binds the offline session manager as
 * one shared instance under each interface it implements. Consumers of IUserPlaySessionManager
 * then get the offline behaviour.
 */
using TalreLin.AccountServices.Installers;
using TalreLin.Transitions;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.UserSession
{
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create UserOfflinePlaySessionManagerInstaller" ,fileName = "UserOfflinePlaySessionManagerInstaller")]
    public class UserOfflinePlaySessionManagerInstaller : UserPlaySessionScriptableInstaller
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesTo<UserOfflinePlaySessionManager>().AsSingle();
        }
    }
}
