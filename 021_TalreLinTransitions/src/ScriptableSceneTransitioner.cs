/*
 * Runs the same spawn, play and destroy cycle as SceneTransitioner, but held in an asset made from
 * the create menu, so it can be referenced as an asset. Intro must come before each Outro.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace TalreLin.Transitions
{
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create ScriptableSceneTransitioner",
        fileName = "ScriptableSceneTransitioner")]
    public class ScriptableSceneTransitioner : ScriptableObject, ITransitioner
    {
        [SerializeField] private SceneTransitioner.Settings settings;

        private MonoTransitioner sceneTransitioner;

        public UniTask Intro(CancellationToken cancellationToken = default)
        {
            sceneTransitioner = Instantiate(settings.prefab
                ? settings.prefab
                : Resources.Load<MonoTransitioner>(settings.resourcePath));
            DontDestroyOnLoad(sceneTransitioner.gameObject);

            return sceneTransitioner.Intro(cancellationToken);
        }

        public async UniTask Outro(CancellationToken cancellationToken = default)
        {
            await sceneTransitioner.Outro(cancellationToken);
            // Here the instance is destroyed before the optional asset unload. The field keeps the
            // destroyed reference until the next Intro.
            Destroy(sceneTransitioner.gameObject);
            if (settings.unloadAssets)
            {
                await Resources.UnloadUnusedAssets();
            }
        }
    }
}
