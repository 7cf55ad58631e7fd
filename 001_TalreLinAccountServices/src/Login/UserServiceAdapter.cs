/*
 * Routes user-info calls to the student or the teacher user service. It reads the user type
 * manager at every call, so a change of user type takes effect on the next call without rebinding.
 * The authenticator is written to both services.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Login.Controllers;
using VALROVIA.Backend.Authenticator;
using VALROVIA.Backend.UserBackend;

namespace TalreLin.AccountServices.Login
{
    /// <summary>
    /// One user service for the login: the student service for students, the teacher service for
    /// every other user type.
    /// </summary>
    public class UserServiceAdapter : IUserService<IUserInfo>
    {
        private readonly IUserTypeManager userTypeManager;
        private readonly IUserService<UserStudentInfo> studentService;
        private readonly IUserService<UserTeacherInfo> teacherService;

        public UserServiceAdapter(IUserTypeManager userTypeManager, IUserService<UserStudentInfo> studentService, IUserService<UserTeacherInfo> teacherService)
        {
            this.userTypeManager = userTypeManager;
            this.studentService = studentService;
            this.teacherService = teacherService;
        }

        /// <summary>
        /// Both Student and StudentTokenFirstAccess count as student. NA, Teacher and any other
        /// value go to the teacher service.
        /// </summary>
        private bool IsStudent => userTypeManager.UserType == UserType.Student || userTypeManager.UserType == UserType.StudentTokenFirstAccess;

        public IAuthenticator Authenticator
        {
            get => IsStudent ? studentService.Authenticator : teacherService.Authenticator;
            set
            {
                // Setting the authenticator on both services means a later change of user type
                // finds it already in place on the service then chosen.
                studentService.Authenticator = value;
                teacherService.Authenticator = value;
            }
        }

        /// <summary>
        /// The cancellation token is passed through unchanged, and the concrete student or teacher
        /// info is returned as IUserInfo.
        /// </summary>
        public async UniTask<IUserInfo> GetUserInfo(CancellationToken cancellationToken = default)
        {
            if (IsStudent)
                return await studentService.GetUserInfo(cancellationToken);
            return await teacherService.GetUserInfo(cancellationToken);
        }
    }
}
