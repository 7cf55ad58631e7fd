/*
 * Base for transitioners that live on scene objects. Subclasses supply Intro and Outro, and the
 * test methods start them fire-and-forget without a cancellation token.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace TalreLin.Transitions
{
    public abstract class MonoTransitioner : MonoBehaviour, ITransitioner
    {
        public abstract UniTask Intro(CancellationToken cancellationToken = default);
        public abstract UniTask Outro(CancellationToken cancellationToken = default);

        public void IntroTest()
        {
            Intro().Forget();
        }

        public void OutroTest()
        {
            Outro().Forget();
        }
    }
}
