/*
 * Cancellable asynchronous refresh of exploration claims that reports a boolean result.
 */
using System.Threading;
using Cysharp.Threading.Tasks;

namespace TalreLin.AccountServices.ExplorationMode
{
    public interface IExplorationClaimController
    {
        UniTask<bool> Refresh(CancellationToken cancellationToken = default);
    }
}
