using Ralvania.Profiles.Synchronization.State;
using UnityEngine;

namespace TalreLin.AccountServices.Installers
{
    /// <summary>
    /// Profile state managers of the offline mode: the in-memory stub, one per profile session.
    /// </summary>
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create ProfileStateManagerStubScriptableInstaller", fileName = "ProfileStateManagerStubScriptableInstaller")]
    public class ProfileStateManagerStubScriptableInstaller : ProfileStateManagerScriptableInstaller<ProfileStateManagerStub>
    {
    }
}
