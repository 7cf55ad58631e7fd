/*
 * Holds the current user type, which can be read and written.
 */
using TalreLin.AccountServices.Login.Controllers;
using VALROVIA.Diagnostics;

namespace TalreLin.AccountServices.Login
{
    public interface IUserTypeManager
    {
        UserType UserType { get; set; }
    }
}
