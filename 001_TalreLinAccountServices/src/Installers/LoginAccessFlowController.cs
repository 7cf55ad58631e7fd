/*
 * Binds TeacherStudentLoginFlowController as a singleton under every interface it implements.
 */
using TalreLin.AccountServices.Login.Controllers;

namespace TalreLin.AccountServices.Installers
{
    public class LoginAccessFlowController : StandaloneScriptableInstaller<IScreenFlowController>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesTo<TeacherStudentLoginFlowController>().AsSingle();
        }
    }
}
