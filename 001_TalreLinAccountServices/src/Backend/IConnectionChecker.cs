/*
 * Exposes an endpoint and checks it asynchronously with a cancellable ping that returns success.
 */
using System.Threading;
using Cysharp.Threading.Tasks;

namespace TalreLin.AccountServices.Backend
{
    public interface IConnectionChecker
    {
        string Endpoint { get; }
        UniTask<bool> Ping(CancellationToken cancellationToken);
    }
}
