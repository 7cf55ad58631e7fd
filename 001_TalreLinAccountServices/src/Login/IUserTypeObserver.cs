/*
 * Observer contract that is called with a UserType value when notified.
 */
using TalreLin.AccountServices.Login.Controllers;

namespace TalreLin.AccountServices.Login
{
    public interface IUserTypeObserver
    {
        void OnUserType(UserType userType);
    }
}
