using Cysharp.Threading.Tasks;
using TalreLin.Core;
using VALROVIA.Diagnostics.Logs;
using VALROVIA.Zenject;
using Zenject;
using ILogger = VALROVIA.Diagnostics.Logs.ILogger;

namespace TalreLin.AccountServices.UserSession
{
    /// <summary>
    /// Starts and ends a user's play session asynchronously.
    /// </summary>
    public interface IUserPlaySessionManager
    {
        UniTask Start();
        UniTask Quit();
    }
}
