/*
 * Puts a SceneTransitioner on a scene object. Awake builds it from the serialized settings, and
 * Intro and Outro forward to it, so neither may run before Awake.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace TalreLin.Transitions
{
    public class SceneMonoTransitioner : MonoTransitioner
    {
        [SerializeField]
        private SceneTransitioner.Settings settings;

        private SceneTransitioner sceneTransitioner;

        private void Awake()
        {
            sceneTransitioner = new SceneTransitioner(settings);
        }

        public override UniTask Intro(CancellationToken cancellationToken = default)
        {
            return sceneTransitioner.Intro(cancellationToken);
        }

        public override UniTask Outro(CancellationToken cancellationToken = default)
        {
            return sceneTransitioner.Outro(cancellationToken);
        }
    }
}
