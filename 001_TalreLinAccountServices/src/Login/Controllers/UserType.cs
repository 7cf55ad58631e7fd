using TalreLin.Backend;
using VALROVIA.Backend.LoginAccess;
using VALROVIA.View;
using valrovia.ViewSystem;
using uniumlib.Optional;
using Zenject;
using VALROVIA.Diagnostics;
using VALROVIA.Diagnostics.Logs;

namespace TalreLin.AccountServices.Login.Controllers
{
    /// <summary>
    /// Account role chosen at login.
    /// </summary>
    public enum UserType
    {
        Student,
        Teacher,
        Parent,
    }
}
