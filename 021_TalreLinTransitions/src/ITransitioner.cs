/*
 * Contract for an awaitable two-step transition: Intro plays the entering step and Outro the
 * leaving one, and each can be cancelled.
 */
using System.Threading;
using Cysharp.Threading.Tasks;

namespace TalreLin.Transitions
{
    public interface ITransitioner
    {
        UniTask Intro(CancellationToken cancellationToken = default);
        UniTask Outro(CancellationToken cancellationToken = default);
    }
}
