using VALROVIA.Attributes;
using TalreLin.AccountServices.Login.Controllers;
using VALROVIA.Diagnostics.Logs;
using VALROVIA.Models.Animation;
using VALROVIA.Shortcuts.Input;

namespace TalreLin.AccountServices.Login
{
    /// <summary>
    /// Callback raised with the user's role.
    /// </summary>
    public interface IUserTypeObserver
    {
        void OnUserType(UserType userType);
    }
}
