using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Login.Controllers;
using UnityEngine;

namespace TalreLin.AccountServices.Installers
{
    /// <summary>
    /// Start-scene installer of the teacher-only login modes: the flow skips the user type
    /// selection and offers the teacher login alone.
    /// </summary>
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create TeacherLoginAccessFlowController", fileName = "TeacherLoginAccessFlowController")]
    public class TeacherLoginAccessFlowController : LoginAccessFlowController
    {
        public override void InstallBindings()
        {
            // The selection this flow skips: whoever logs in here is a teacher (the user type manager keeps it and tells the OAuth sign-in).
            Container.Resolve<IUserTypeManager>().UserType = UserType.Teacher;
            Container.BindInterfacesTo<ScreenTeacherFlowController>().AsSingle();
        }
    }
}
