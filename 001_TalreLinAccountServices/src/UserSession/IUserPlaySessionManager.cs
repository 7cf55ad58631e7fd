/*
 * Starts and quits a user play session, both asynchronously.
 */
using Cysharp.Threading.Tasks;
using Zenject;

namespace TalreLin.AccountServices.UserSession
{
    public interface IUserPlaySessionManager
    {
        UniTask Start();
        UniTask Quit();
    }
}
