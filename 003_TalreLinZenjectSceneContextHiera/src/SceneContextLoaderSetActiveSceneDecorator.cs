/*
 * Wraps another ISceneContextLoader so that every completed load also makes the loaded scene
 * Unity's active scene. Unloads, Context and Registry pass straight through to the wrapped loader.
 */
namespace TalreLin.Zenject.SceneContextHierarchy
{
    using System;
    using Cysharp.Threading.Tasks;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using global::Zenject;

    public class SceneContextLoaderSetActiveSceneDecorator : ISceneContextLoader
    {
        private readonly ISceneContextLoader inner;

        public SceneContext Context => this.inner.Context;
        public SceneContextRegistry Registry => this.inner.Registry;

        public SceneContextLoaderSetActiveSceneDecorator(ISceneContextLoader inner)
        {
            this.inner = inner;
        }

        public async UniTask<ISceneContextLoader> LoadSceneAsync(
            string sceneName,
            LoadSceneParameters parameters,
            LoadSceneRelationship relationship = LoadSceneRelationship.None,
            Action<DiContainer> extraBindings = null,
            Action<DiContainer> extraBindingsLate = null,
            Action<AsyncOperation> customOperation = null)
        {
            // Activation runs only after the inner load completes, so the scene can be found by
            // name.
            var result = await this.inner.LoadSceneAsync(sceneName, parameters, relationship, extraBindings, extraBindingsLate, customOperation);

            SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));
            // Two scene names also trigger an awaited release of unused assets before the method
            // returns.
            switch (sceneName)
            {
                case "ScHub":
                case "StagePlayer":
                    await Resources.UnloadUnusedAssets();
                    break;
            }

            // The inner result is returned unwrapped, so loads chained from it skip this
            // decorator's activation step.
            return result;
        }

        public UniTask UnloadSceneAsync(string sceneName)
        {
            return this.inner.UnloadSceneAsync(sceneName);
        }

        public UniTask UnloadSceneAsync(string sceneName, UnloadSceneOptions unloadSceneOptions)
        {
            return this.inner.UnloadSceneAsync(sceneName, unloadSceneOptions);
        }
    }
}
