/*
 * Contract for one step of the login screen flow, run by awaiting Play.
 */
using System.Threading;
using Cysharp.Threading.Tasks;

namespace TalreLin.AccountServices.Login.Controllers
{
    public interface IScreenFlowController
    {
        UniTask Play(CancellationToken cancellationToken = default);
    }
}
