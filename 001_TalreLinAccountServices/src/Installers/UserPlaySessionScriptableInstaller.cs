/*
 * Installer asset type for the IUserPlaySessionManager component; it adds no members to the
 * generic base.
 */
using TalreLin.AccountServices.UserSession;

namespace TalreLin.AccountServices.Installers
{
    public class UserPlaySessionScriptableInstaller : StandaloneScriptableInstaller<IUserPlaySessionManager>
    {
    }
}
