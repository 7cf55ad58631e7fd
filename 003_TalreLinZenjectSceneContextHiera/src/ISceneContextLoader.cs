/*
 * Declares how scenes are loaded and unloaded against a Zenject scene context. It exposes that
 * context and its registry alongside asynchronous UniTask load and unload operations.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine.SceneManagement;
using Zenject;

namespace TalreLin.Zenject.SceneContextHierarchy
{
    public interface ISceneContextLoader
    {
        public SceneContext Context { get; }
        public SceneContextRegistry Registry { get; }
        /// <summary>
        /// Completes with an ISceneContextLoader. The relationship defaults to None, and the
        /// binding and operation callbacks are optional, defaulting to null.
        /// </summary>
        public UniTask<ISceneContextLoader> LoadSceneAsync(
            string sceneName,
            LoadSceneParameters parameters,
            LoadSceneRelationship relationship = LoadSceneRelationship.None,
            Action<DiContainer> extraBindings = null,
            Action<DiContainer> extraBindingsLate = null,
            Action<UnityEngine.AsyncOperation> customOperation = null
        );
        public UniTask UnloadSceneAsync(string sceneName);
        public UniTask UnloadSceneAsync(string sceneName, UnloadSceneOptions unloadSceneOptions);
    }
}
