using System;
using Cysharp.Threading.Tasks;
using TalreLin.Transitions;
using TalreLin.Zenject.SceneContextHierarchy;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace TalreLin.AccountServices.Transitions
{
    /// <summary>
    /// The scene context loader the scenes are handed: it runs their loads one after another (a load asked for while
    /// another runs waits for it to end), and covers each load with a scene transition when the settings enable it.
    /// Unloads go straight to the loader it wraps.
    /// </summary>
    public class SceneContextLoaderSynchronizerTransitioner : ISceneContextLoader
    {
        // Shared by the copies that every sub container gets, so that loads asked from different scenes wait too.
        private static bool loading;

        private readonly ISceneContextLoader loader;
        private readonly Settings settings;

        public SceneContext Context => loader.Context;
        public SceneContextRegistry Registry => loader.Registry;

        public SceneContextLoaderSynchronizerTransitioner(ISceneContextLoader loader, Settings settings)
        {
            this.loader = loader;
            this.settings = settings;
        }

        public async UniTask<ISceneContextLoader> LoadSceneAsync(
            string sceneName,
            LoadSceneParameters parameters,
            LoadSceneRelationship relationship = LoadSceneRelationship.None,
            Action<DiContainer> extraBindings = null,
            Action<DiContainer> extraBindingsLate = null,
            Action<AsyncOperation> customOperation = null)
        {
            await UniTask.WaitWhile(() => loading);
            loading = true;
            try
            {
                var transitioner = settings.transitionEnabled ? new SceneTransitioner(settings.transition) : null;
                if (transitioner != null) await transitioner.Intro();
                var loaded = await loader.LoadSceneAsync(sceneName, parameters, relationship, extraBindings, extraBindingsLate, customOperation);
                if (transitioner != null) await transitioner.Outro();
                return loaded;
            }
            finally
            {
                loading = false;
            }
        }

        public UniTask UnloadSceneAsync(string sceneName)
        {
            return loader.UnloadSceneAsync(sceneName);
        }

        public UniTask UnloadSceneAsync(string sceneName, UnloadSceneOptions unloadSceneOptions)
        {
            return loader.UnloadSceneAsync(sceneName, unloadSceneOptions);
        }

        [Serializable]
        public class Settings
        {
            public bool transitionEnabled;
            public SceneTransitioner.Settings transition = new SceneTransitioner.Settings();
        }
    }
}
