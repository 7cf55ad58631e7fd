/*
 * Forces a logout asynchronously and returns the resulting user info.
 */
using Zenject;
using Cysharp.Threading.Tasks;
using UnityEngine;
using VALROVIA.Backend.UserBackend;

namespace TalreLin.AccountServices.Login.Utilities
{
    public interface ILoginAccessForceLogoutController
    {
        UniTask<IUserInfo> ForceLogout();
    }
}
