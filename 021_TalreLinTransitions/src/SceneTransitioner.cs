/*
 * Spawns a transitioner prefab that survives scene loads. Intro instantiates and plays it; Outro
 * plays its outro, optionally unloads unused assets and then destroys the instance. Each Outro
 * therefore needs an Intro before it.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace TalreLin.Transitions
{
    public class SceneTransitioner : ITransitioner
    {
        private readonly Settings settings;
        
        private MonoTransitioner transitioner;

        public SceneTransitioner(Settings settings)
        {
            this.settings = settings;
        }

        public UniTask Intro(CancellationToken cancellationToken = default)
        {
            // An assigned prefab wins; otherwise the component is loaded from resourcePath under
            // Resources.
            transitioner = UnityEngine.Object.Instantiate(settings.prefab
                ? settings.prefab
                : Resources.Load<MonoTransitioner>(settings.resourcePath));
            // Keeps the instance alive if a scene loads between Intro and Outro.
            UnityEngine.Object.DontDestroyOnLoad(transitioner);

            return transitioner.Intro(cancellationToken);
        }

        public async UniTask Outro(CancellationToken cancellationToken = default)
        {
            await transitioner.Outro(cancellationToken);
            if (settings.unloadAssets)
            {
                await Resources.UnloadUnusedAssets();
            }
            UnityEngine.Object.Destroy(transitioner.gameObject);
            // Clearing the field means a second Outro without a new Intro has no instance to work
            // on.
            transitioner = null;
        }

        [Serializable]
        public class Settings
        {
            public string resourcePath;
            public MonoTransitioner prefab;
            public bool unloadAssets;
        }
    }
}
